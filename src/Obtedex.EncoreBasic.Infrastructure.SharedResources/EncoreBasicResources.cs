using System.Resources;

namespace Obtedex.EncoreBasic.Infrastructure.SharedResources
{
    /// <summary>
    /// The strings of EncoreBasicResources.resx, shared by the presenters and views.
    /// </summary>
    public static class EncoreBasicResources
    {
        private static readonly ResourceManager Manager = new ResourceManager(typeof(EncoreBasicResources));

        public static string GetStringResource(string key)
        {
            return Manager.GetString(key);
        }
    }
}
