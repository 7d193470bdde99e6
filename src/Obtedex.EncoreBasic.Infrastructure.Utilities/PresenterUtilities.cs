using System;
using EncorePro.DAL.Interface.DataContainers;

namespace Obtedex.EncoreBasic.Infrastructure.Utilities
{
    public static class PresenterUtilities
    {
        /// <summary>
        /// An address is valid when it is wholly empty or has a street, a city and a postal code.
        /// </summary>
        public static bool IsValidAddress(AddressData address)
        {
            bool hasStreet = !string.IsNullOrWhiteSpace(address.Street);
            bool hasCity = !string.IsNullOrWhiteSpace(address.City);
            bool hasPostalCode = !string.IsNullOrWhiteSpace(address.PostalCode);
            bool isEmpty = !hasStreet && !hasCity && !hasPostalCode && string.IsNullOrWhiteSpace(address.State);
            return isEmpty || (hasStreet && hasCity && hasPostalCode);
        }

        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
