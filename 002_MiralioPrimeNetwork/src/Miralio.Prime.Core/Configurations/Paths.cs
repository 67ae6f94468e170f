using System;
using System.IO;

namespace Miralio.Prime.Core.Configurations
{
    /// <summary>
    /// Paths of the data files
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Name of the connection data zip to download
        /// </summary>
        public const string ConnectionDataZipFile = "ConnectionData.zip";

        /// <summary>
        /// Get/Set the connection app settings file, beside the program
        /// </summary>
        public static string ConnectionAppSettingsXmlFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "ConnectionAppSettings.xml");
    }
}
