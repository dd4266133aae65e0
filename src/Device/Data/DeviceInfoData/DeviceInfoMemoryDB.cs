/*
 * Keeps the known devices in one static DataTable keyed by DEVICE_ID, which Load replaces whole on
 * each report. Load builds the new table and swaps it in. It then diffs every previous row against
 * the new table and raises a delete or an update event through the event manager; a device found
 * only in the new data raises neither. GetDevices hands out a copy and GetPropertyByColumnName
 * reads single values, both from whichever table is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fenvevo.Core.Services.Messaging;

namespace Fenvevo.Device.Data.DeviceInfoData
{
    /// <summary>
    /// The devices in memory with their properties, as the printers last reported them.
    /// </summary>
    public static class DeviceInfoMemoryDB
    {
        /// <summary>
        /// Event names that Load raises through the global event manager.
        /// </summary>
        public const string EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE = "EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE";
        public const string EVENT_DEVICE_INFO_DATA_DELETE_DEVICE = "EVENT_DEVICE_INFO_DATA_DELETE_DEVICE";

        /// <summary>
        /// Starts empty, so the first Load has no previous rows and raises no events.
        /// </summary>
        private static DataTable devices = CreateTable();

        /// <summary>
        /// Takes the devices, each as its columns' values, then raises EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE for each
        /// device whose properties changed (an ObjectEntry of the changed ones under "DeviceInfoDataNewValue") and
        /// EVENT_DEVICE_INFO_DATA_DELETE_DEVICE for each device that is gone.
        /// </summary>
        public static void Load(IEnumerable<IDictionary<string, string>> newDevices)
        {
            DataTable table = CreateTable();
            foreach (IDictionary<string, string> device in newDevices)
            {
                DataRow row = table.NewRow();
                foreach (KeyValuePair<string, string> column in device)
                {
                    // A key that names no column of CreateTable's table throws.
                    row[column.Key] = column.Value;
                }
                row[DeviceInfoDBConstant.IP_ADDRESS_FOR_SORTING] = string.Join(".",
                    Convert.ToString(row[DeviceInfoDBConstant.IP_ADDRESS]).Split('.').Select(part => part.PadLeft(3, '0')));
                // A duplicate DEVICE_ID throws here, before the swap, leaving the current devices
                // unchanged.
                table.Rows.Add(row);
            }

            DataTable previous = devices;
            // The swap comes before the events, so handlers that query this class already see the
            // new values.
            devices = table;

            IEventManager eventManager = EventManagerFactory.GetEventManager();
            foreach (DataRow oldRow in previous.Rows)
            {
                DataRow newRow = table.Rows.Find(oldRow[DeviceInfoDBConstant.DEVICE_ID]);
                if (newRow == null)
                {
                    Hashtable properties = new Hashtable();
                    // A removed device's entry carries only its id, with no properties.
                    properties["DeviceInfoDataOldValue"] = new ObjectEntry((string)oldRow[DeviceInfoDBConstant.DEVICE_ID], null);
                    eventManager.RaiseEvent(null, new GlobalEventArgs(EVENT_DEVICE_INFO_DATA_DELETE_DEVICE, properties));
                    continue;
                }

                Hashtable changed = new Hashtable();
                // Every column is compared, the sorting address included, and changes are keyed by
                // property name, e.g. "IpAddressForSorting"; two DBNull values count as equal.
                foreach (DataColumn column in table.Columns)
                {
                    if (!Equals(oldRow[column.ColumnName], newRow[column]))
                    {
                        changed[DeviceInfoDBConstant.GetPropertyName(column.ColumnName)] = newRow[column];
                    }
                }

                // Unchanged devices raise nothing.
                if (changed.Count > 0)
                {
                    Hashtable properties = new Hashtable();
                    properties["DeviceInfoDataNewValue"] = new ObjectEntry((string)newRow[DeviceInfoDBConstant.DEVICE_ID], changed);
                    eventManager.RaiseEvent(null, new GlobalEventArgs(EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE, properties));
                }
            }
        }

        /// <summary>
        /// A copy of the devices table, a row per device.
        /// </summary>
        public static DataTable GetDevices()
        {
            // The copy keeps callers from changing the stored rows.
            return devices.Copy();
        }

        /// <summary>
        /// The value of the device's column, or null where the device or the value is not known.
        /// </summary>
        public static object GetPropertyByColumnName(string deviceId, string column)
        {
            DataRow row = devices.Rows.Find(deviceId);
            // An unknown device or a DBNull value yields null; an unknown column name throws.
            return row == null || row.IsNull(column) ? null : row[column];
        }

        private static DataTable CreateTable()
        {
            DataTable table = new DataTable("DEVICES");
            table.Columns.Add(DeviceInfoDBConstant.DEVICE_ID, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.DISPLAY_NAME, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.DEVICE_STATUS, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.MANAGE, typeof(int));
            table.Columns.Add(DeviceInfoDBConstant.IP_ADDRESS, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.IP_ADDRESS_FOR_SORTING, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.HOST_NAME, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.MODEL_NAME, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.BASE_MODEL_NAME, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.COLOR_MONO, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.SUPPORT_FAX, typeof(string));
            table.Columns.Add(DeviceInfoDBConstant.PRINTED_PAGE_TOTAL, typeof(decimal));
            table.Columns.Add(DeviceInfoDBConstant.SCANNED_PAGE_TOTAL, typeof(decimal));
            // The key makes Rows.Find work and rejects duplicate or null device ids.
            table.PrimaryKey = new[] { table.Columns[DeviceInfoDBConstant.DEVICE_ID] };
            return table;
        }
    }
}
