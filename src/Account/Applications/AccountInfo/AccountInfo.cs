using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Resources;
using Fenvevo.Account.Data.AccountInfoData;
using Fenvevo.Core.Workbench;
using Fenvevo.Device.Applications.CommonDeviceProperties;

namespace Fenvevo.Account.Applications.AccountInfo
{
    public enum AccountType
    {
        Account,
        Device,
        Total,
        Unknown
    }

    /// <summary>
    /// The status icons, in the order of the images of the counter summary.
    /// </summary>
    public enum StatusGroup
    {
        Ready,
        Warning,
        Error,
        Disconnected,
        Busy,
        Unmanaged,
        AccountNormal,
        AccountWarning,
        AccountExceeded
    }

    /// <summary>
    /// The accounting list of the main window: the accounts or the accounting devices of the selected quick view.
    /// </summary>
    public class AccountInfo
    {
        public const string ACCOUNT_STATUS = "ACCOUNT_STATUS";

        public static readonly Color TotalRowBackColor = Color.FromArgb(255, 255, 204);

        private static readonly string[] localizedColumns = { "COLOR_MONO", AccountInfoDBConstant.DEVICE_STATUS };

        private DataView rows;
        private string idColumn;

        private AccountInfo()
        {
        }

        public static AccountInfo Instance { get; } = new AccountInfo();

        /// <summary>
        /// The localized texts, looked up whatever the case of their keys.
        /// </summary>
        public ResourceManager CommonResources
        {
            get { return LocalizeManager.Resources; }
        }

        /// <summary>
        /// The columns of the quick view.
        /// </summary>
        public List<string> Columns { get; private set; }

        /// <summary>
        /// Every column of the list.
        /// </summary>
        public List<string> AvailableColumnIds { get; private set; }

        /// <summary>
        /// The rows of the view with its columns, as the main window shows them (a DataRowView each).
        /// </summary>
        public IList ViewingAccountsList { get; private set; }

        /// <summary>
        /// The ids of the rows of the view.
        /// </summary>
        public List<string> AllIds
        {
            get { return rows.Cast<DataRowView>().Select(row => (string)row[idColumn]).ToList(); }
        }

        /// <summary>
        /// Fills the list with the rows of the quick view: all rows of its manager view, or, unless it is a
        /// Default view, only those whose ids it lists under Accounts or AccountingDevices.
        /// </summary>
        public void ShowView(QuickView view)
        {
            bool accounts = view.Properties["ManagerView"].StartsWith("Account|AccountInfo_MV_Accounts");
            DataTable table = accounts ? AccountInfoMemoryDB.GetAccounts() : AccountInfoMemoryDB.GetAccountingDevices();
            idColumn = accounts ? AccountInfoDBConstant.ACCOUNT_ID : AccountInfoDBConstant.DEVICE_ID;
            string idsProperty = accounts ? "Accounts" : "AccountingDevices";

            string filter = null;
            if (view.ViewType != QuickViewType.Default && view.Properties.Contains(idsProperty))
            {
                filter = idColumn + " IN ('" + string.Join("','", view.Properties[idsProperty].Replace("'", "''").Split(';')) + "')";
            }

            rows = new DataView(table, filter, null, DataViewRowState.CurrentRows);
            AvailableColumnIds = table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToList();
            Columns = view.Properties["Columns"].Split(';').ToList();
            ViewingAccountsList = new DataView(rows.ToTable(false, Columns.Where(table.Columns.Contains).ToArray()));
        }

        /// <summary>
        /// The rows of the view with every column, in the order that the main window shows.
        /// </summary>
        public IList GenerateCurrentTableWithAllColumns()
        {
            return new DataView(rows.ToTable(), null, ((DataView)ViewingAccountsList).Sort, DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// The text of a cell: the fax time (in seconds) as 000h00m00s, localized statuses and colour modes,
        /// the device's own address for IP_ADDRESS_FOR_SORTING.
        /// </summary>
        public string GetFormatedDataStringAlternative(string column, string deviceId, string value)
        {
            long seconds;
            if (column == "FAX_TRANSMISSION_TIME" && long.TryParse(value, out seconds))
            {
                TimeSpan time = TimeSpan.FromSeconds(seconds);
                return string.Format("{0:D3}h{1:D2}m{2:D2}s", (int)time.TotalHours, time.Minutes, time.Seconds);
            }

            if (column == "IP_ADDRESS_FOR_SORTING")
            {
                return Convert.ToString(DeviceContent.GetDeviceProperty(deviceId, "IP_ADDRESS"));
            }

            if (localizedColumns.Contains(column))
            {
                return LocalizeManager.GetLocalized(value) ?? value;
            }

            return value;
        }

        public static string GetAccountStatusLocalizedByInt(int status)
        {
            return LocalizeManager.GetLocalized(AccountInfoDBConstant.GetAccountStatusByInt(status));
        }

        /// <summary>
        /// The sort key of an account id: its number, and after all numbers the ids that are not numbers.
        /// </summary>
        public static long GenerateSortingValueByAccountID(string accountId)
        {
            long value;
            return long.TryParse(accountId, out value) ? value : long.MaxValue;
        }

        /// <summary>
        /// The icon of a device status (Unmanage for a device that is not managed) or of an account status.
        /// </summary>
        public static StatusGroup GetStatusGroup(string status)
        {
            return status == "Unmanage" ? StatusGroup.Unmanaged : (StatusGroup)Enum.Parse(typeof(StatusGroup), status);
        }
    }
}
