namespace Fenvevo.Core.Services.Configuration
{
    /// <summary>
    /// The product's settings, from the program's .config file.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// True in the OEM edition (appSettings key "Oem"), which is named Network Print Monitor.
        /// </summary>
        public static bool Oem
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["Oem"] == "true"; }
        }

        public static string ProductLabel
        {
            get { return Oem ? "Network Print Monitor" : "JALROVIK Net Viewer"; }
        }
    }
}
