namespace Obtedex.EncoreBasic.InfrastructureViewInterface
{
    /// <summary>
    /// What became of a print.
    /// </summary>
    public enum PrintAction
    {
        print,
        cancel
    }
}
