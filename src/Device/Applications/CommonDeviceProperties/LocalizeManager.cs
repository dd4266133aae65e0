using System.Globalization;
using System.Resources;

namespace Fenvevo.Device.Applications.CommonDeviceProperties
{
    /// <summary>
    /// The localized texts of the device and accounting lists: column headers, values and messages.
    /// </summary>
    public static class LocalizeManager
    {
        /// <summary>
        /// The texts, looked up whatever the case of their keys (the counter summary asks for lower-case column ids).
        /// </summary>
        internal static readonly ResourceManager Resources = new ResourceManager(
            "Fenvevo.Device.Applications.CommonDeviceProperties.Resources.LocalizedStrings", typeof(LocalizeManager).Assembly)
        {
            IgnoreCase = true,
        };

        /// <summary>
        /// The text under the key, or null where there is none.
        /// </summary>
        public static string GetLocalized(string key)
        {
            return Resources.GetString(key);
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
