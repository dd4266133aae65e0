/*
 * Holds the last loaded accounting data set and the per-device account lists in two static fields,
 * and Load swaps both as a whole. Readers either filter the counter rows by account or device id,
 * or add the counter columns to a copy of the accounts table or to the device table. They then sum
 * every counter over the matching ACC_COUNTERS rows. Load raises a program-wide event so that open
 * views can rebuild from the new data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Fenvevo.Core.Services.Messaging;
using Fenvevo.Device.Data.DeviceInfoData;

namespace Fenvevo.Account.Data.AccountInfoData
{
    /// <summary>
    /// The accounting data in memory, as the printers last reported it. Every getter returns a copy.
    /// </summary>
    public static class AccountInfoMemoryDB
    {
        public const string EVENT_ACCOUNTING_DATA_ALL_OPERATIONS = "EVENT_ACCOUNTING_DATA_ALL_OPERATIONS";
        public const string EVENT_ACCOUNTING_SETTINGS_DATA_NEW_ACCOUNT = "EVENT_ACCOUNTING_SETTINGS_DATA_NEW_ACCOUNT";
        public const string EVENT_ACCOUNTING_SETTINGS_DATA_DELETE_ACCOUNT = "EVENT_ACCOUNTING_SETTINGS_DATA_DELETE_ACCOUNT";
        public const string EVENT_ACCOUNTING_SETTINGS_DATA_UPDATE_ACCOUNT = "EVENT_ACCOUNTING_SETTINGS_DATA_UPDATE_ACCOUNT";

        private static AccountInfoDataSet data = new AccountInfoDataSet();
        private static Dictionary<string, DeviceAccountObject> deviceAccounts = new Dictionary<string, DeviceAccountObject>();

        /// <summary>
        /// Takes the accounts, their counters and the accounts set on each device, then raises
        /// EVENT_ACCOUNTING_DATA_ALL_OPERATIONS.
        /// </summary>
        public static void Load(AccountInfoDataSet newData, Dictionary<string, DeviceAccountObject> newDeviceAccounts)
        {
            // The references are replaced rather than the held objects changed, so a reader that
            // has already taken the old data set keeps reading one consistent set.
            deviceAccounts = newDeviceAccounts;
            data = newData;
            // The event carries an empty property table, and its handlers run on the thread that
            // called Load before Load returns.
            EventManagerFactory.GetEventManager().RaiseEvent(null,
                new GlobalEventArgs(EVENT_ACCOUNTING_DATA_ALL_OPERATIONS, new Hashtable()));
        }

        public static DataTable GetCountersByAccountID(string accountId)
        {
            return GetCounters(AccountInfoDBConstant.ACCOUNT_ID, new[] { accountId });
        }

        public static DataTable GetCountersByAccountIDs(IEnumerable<string> accountIds)
        {
            return GetCounters(AccountInfoDBConstant.ACCOUNT_ID, accountIds);
        }

        public static DataTable GetDeviceCounters(string deviceId)
        {
            return GetCounters(AccountInfoDBConstant.DEVICE_ID, new[] { deviceId });
        }

        public static DataTable GetDevicesCounters(IEnumerable<string> deviceIds)
        {
            return GetCounters(AccountInfoDBConstant.DEVICE_ID, deviceIds);
        }

        /// <summary>
        /// A row per account: ACCOUNT_ID, ACCOUNT_NAME, ACCOUNT_STATUS_INT and its counters summed over the devices.
        /// </summary>
        public static DataTable GetAccounts()
        {
            // Reading the field once keeps the accounts and the counters summed into them from the
            // same data set, even if Load swaps it meanwhile. Copy keeps the added counter columns
            // off the stored table.
            AccountInfoDataSet current = data;
            return AddCounters(current.ACCOUNTS.Copy(), AccountInfoDBConstant.ACCOUNT_ID, current);
        }

        /// <summary>
        /// A row per device: its properties and its counters summed over the accounts.
        /// </summary>
        public static DataTable GetAccountingDevices()
        {
            return AddCounters(DeviceInfoMemoryDB.GetDevices(), AccountInfoDBConstant.DEVICE_ID, data);
        }

        /// <summary>
        /// The accounts set on the device; null for a device that has none, unless createIfMissing.
        /// </summary>
        public static DeviceAccountObject GetDeviceAccountObject(string deviceId, bool createIfMissing, bool copy)
        {
            DeviceAccountObject accounts;
            if (!deviceAccounts.TryGetValue(deviceId, out accounts))
            {
                // The new, empty object is returned but not stored, so filling it does not
                // register accounts for the device.
                return createIfMissing ? new DeviceAccountObject() : null;
            }

            if (copy)
            {
                DeviceAccountObject accountsCopy = new DeviceAccountObject();
                // The new list holds the same Account objects, so adding or removing entries
                // leaves the stored list alone, while edits to an Account are seen through both.
                accountsCopy.AccountsCounters.AddRange(accounts.AccountsCounters);
                return accountsCopy;
            }

            return accounts;
        }

        private static DataTable GetCounters(string idColumn, IEnumerable<string> ids)
        {
            // The set makes each lookup constant time and ignores repeated ids. Passing no ids
            // gives an empty table that still has every column.
            HashSet<string> wanted = new HashSet<string>(ids);
            AccountInfoDataSet.ACC_COUNTERSDataTable counters = data.ACC_COUNTERS;
            // Clone copies the columns only and, through the CreateInstance override, is again an
            // ACC_COUNTERSDataTable. ImportRow then copies each matching row's values.
            DataTable result = counters.Clone();
            foreach (DataRow row in counters.Rows)
            {
                if (wanted.Contains((string)row[idColumn]))
                {
                    result.ImportRow(row);
                }
            }

            return result;
        }

        private static DataTable AddCounters(DataTable table, string idColumn, AccountInfoDataSet current)
        {
            Dictionary<string, DataRow> rows = new Dictionary<string, DataRow>();
            foreach (DataRow row in table.Rows)
            {
                // If two rows share an id, the later one receives all the counters of that id.
                rows[(string)row[idColumn]] = row;
            }

            foreach (string counter in AccountInfoDataSet.CounterColumns)
            {
                table.Columns.Add(counter, typeof(decimal));
            }

            foreach (DataRow counters in current.ACC_COUNTERS.Rows)
            {
                DataRow row;
                if (!rows.TryGetValue((string)counters[idColumn], out row))
                {
                    continue;
                }

                foreach (string counter in AccountInfoDataSet.CounterColumns)
                {
                    if (!counters.IsNull(counter))
                    {
                        // A counter stays DBNull until some matching row has a value. For example,
                        // account 7 with PRINT_TOTAL 10 on one device, 5 on another and null on a
                        // third ends with 15.
                        row[counter] = (row.IsNull(counter) ? 0m : (decimal)row[counter]) + (decimal)counters[counter];
                    }
                }
            }

            return table;
        }
    }
}
