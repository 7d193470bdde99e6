using System;
using System.Collections.Generic;
using System.IO;
using EncoreLite.DataContainers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EncoreLite.DAL
{
    /// <summary>
    /// The JSON data file: the physicians and the patients with their interactions.
    /// </summary>
    internal class DataFile
    {
        /// <summary>
        /// Enums by name; each interaction carries its class in "$type".
        /// </summary>
        internal static readonly JsonSerializerSettings Format = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        public IDictionary<Guid, PhysicianData> Physicians { get; set; } = new Dictionary<Guid, PhysicianData>();

        public IList<PatientData> Patients { get; set; } = new List<PatientData>();

        public static DataFile Load(string path)
        {
            return JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path), Format);
        }

        public void Save(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Format));
        }
    }
}
