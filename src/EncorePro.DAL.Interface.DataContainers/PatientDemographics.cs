/*
 * Holds a patient's identity, address and physician as the data file and the editor store them.
 * The patient's physician is kept as a Guid into the physician list, and the country is kept as a
 * Country member.
 */
using System;

namespace EncorePro.DAL.Interface.DataContainers
{
    /// <summary>
    /// Who the patient is.
    /// </summary>
    public class PatientDemographics
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string PatientId { get; set; }

        public Guid PhysicianGuid { get; set; }

        /// <summary>
        /// Starts as an empty address, so the editor can read its fields on new demographics
        /// without a null check.
        /// </summary>
        public AddressData Address { get; set; } = new AddressData();
    }

    /// <summary>
    /// A postal address.
    /// </summary>
    public class AddressData
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public Country Country { get; set; }
    }

    /// <summary>
    /// The editor falls back to default(Country), the first member, when no country is chosen.
    /// </summary>
    public enum Country
    {
        USA,
        Canada,
        Mexico,
        UK,
        France,
        Germany
    }
}
