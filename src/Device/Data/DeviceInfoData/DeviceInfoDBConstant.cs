using System.Globalization;

namespace Fenvevo.Device.Data.DeviceInfoData
{
    /// <summary>
    /// The columns of the device data, and the names of the device properties that they hold.
    /// </summary>
    public static class DeviceInfoDBConstant
    {
        public const string DEVICE_ID = "DEVICE_ID";
        public const string DISPLAY_NAME = "DISPLAY_NAME";
        public const string DEVICE_STATUS = "DEVICE_STATUS";
        public const string MANAGE = "MANAGE";
        public const string IP_ADDRESS = "IP_ADDRESS";
        public const string IP_ADDRESS_FOR_SORTING = "IP_ADDRESS_FOR_SORTING";
        public const string HOST_NAME = "HOST_NAME";
        public const string MODEL_NAME = "MODEL_NAME";
        public const string BASE_MODEL_NAME = "BASE_MODEL_NAME";
        public const string COLOR_MONO = "COLOR_MONO";
        public const string SUPPORT_FAX = "SUPPORT_FAX";
        public const string PRINTED_PAGE_TOTAL = "PRINTED_PAGE_TOTAL";
        public const string SCANNED_PAGE_TOTAL = "SCANNED_PAGE_TOTAL";
        public const string SCAN_FAX = "SCAN_FAX";

        /// <summary>
        /// The property that a column holds: IP_ADDRESS_FOR_SORTING is IpAddressForSorting.
        /// </summary>
        public static string GetPropertyName(string column)
        {
            TextInfo text = CultureInfo.InvariantCulture.TextInfo;
            return text.ToTitleCase(text.ToLower(column)).Replace("_", string.Empty);
        }
    }

    /// <summary>
    /// A device and the properties of it that changed, with their new values.
    /// </summary>
    public class ObjectEntry
    {
        public ObjectEntry(string id, System.Collections.Hashtable properties)
        {
            ID = id;
            Properties = properties;
        }

        public string ID { get; private set; }

        public System.Collections.Hashtable Properties { get; private set; }
    }
}
