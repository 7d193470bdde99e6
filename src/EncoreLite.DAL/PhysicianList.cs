using System;
using System.Collections.Generic;
using EncoreLite.DataContainers;

namespace EncoreLite.DAL
{
    /// <summary>
    /// The physicians of the data file that the settings name.
    /// </summary>
    public class PhysicianList
    {
        private static PhysicianList _shared;

        private readonly string _path;

        private PhysicianList(string path)
        {
            _path = path;
            Physicians = DataFile.Load(path).Physicians;
        }

        public static PhysicianList Factory()
        {
            string path = Settings.Factory().Data.DataFilePath;
            if (_shared == null || _shared._path != path)
            {
                _shared = new PhysicianList(path);
            }

            return _shared;
        }

        public IDictionary<Guid, PhysicianData> Physicians { get; }
    }
}
