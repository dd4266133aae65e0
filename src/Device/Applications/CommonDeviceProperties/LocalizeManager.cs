using System.Globalization;
using System.Resources;

namespace Fenvevo.Device.Applications.CommonDeviceProperties
{
    /// <summary>
    /// The localized texts of the device and accounting lists: column headers, values and messages.
    /// </summary>
    public static class LocalizeManager
    {
        internal const string ResourcesName = "Fenvevo.Device.Applications.CommonDeviceProperties.Resources.LocalizedStrings";

        private static readonly ResourceManager resources = new ResourceManager(ResourcesName, typeof(LocalizeManager).Assembly);

        /// <summary>
        /// The text under the key, or null where there is none.
        /// </summary>
        public static string GetLocalized(string key)
        {
            return resources.GetString(key);
        }
    }

    public static class LocaleChecker
    {
        /// <summary>
        /// True where the user interface is Japanese, Chinese or Korean, whose account names have a sub name.
        /// </summary>
        public static bool IsJapanChineseKorean
        {
            get
            {
                string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return language == "ja" || language == "zh" || language == "ko";
            }
        }
    }

    public static class DeviceContent
    {
        /// <summary>
        /// The value of one column of the device data.
        /// </summary>
        public static object GetDeviceProperty(string deviceId, string column)
        {
            return Data.DeviceInfoData.DeviceInfoMemoryDB.GetPropertyByColumnName(deviceId, column);
        }
    }
}
