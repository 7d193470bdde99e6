using System;
using System.Configuration;
using System.IO;
using EncoreLite.DataContainers;

namespace EncoreLite.DAL
{
    /// <summary>
    /// The settings of the program's App.config, with paths relative to the program's folder.
    /// </summary>
    public class Settings
    {
        private static Settings _shared;

        private Settings()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Data = new SettingsData
            {
                DataFilePath = Path.Combine(folder, ConfigurationManager.AppSettings["DataFile"]),
                ExportFolder = Path.Combine(folder, ConfigurationManager.AppSettings["ExportFolder"])
            };
        }

        public static Settings Factory()
        {
            return _shared ?? (_shared = new Settings());
        }

        public SettingsData Data { get; }
    }

    /// <summary>
    /// The interaction being reported on.
    /// </summary>
    public static class CurrentIdentifier
    {
        public static Guid InteractionGuid { get; set; }
    }
}
