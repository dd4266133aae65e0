/*
 * Shows account or device counters in a grid, filtered by the quick views under the workbench's
 * selected quick-view node, with a localized total row. UpdateDisplay does the work in order.
 * GenerateSearchCriteria walks the quick-view tree for IDs, columns, sort and widths. The source
 * table comes from the memory DB and is filtered through a DataView. It is projected to the
 * display columns and given sort helper columns and a summed total row. It is then bound through
 * counterSummaryBS, and the grid columns are set up and sorted. Handlers registered in the
 * constructor and removed in CounterSummary_FormClosed rerun UpdateDisplay on the workbench's UI
 * thread, and the export button writes the selected rows to CSV or XML.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Fenvevo.Device.Applications.CommonDeviceProperties;
using Fenvevo.Device.Data.DeviceInfoData;
using Fenvevo.Account.Applications.AccountInfoExport.Exceptions;
using ICSharpCode.Core;
using StatusGroup=Fenvevo.Account.Applications.AccountInfo.StatusGroup;
using AccountInfoData=Fenvevo.Account.Data.AccountInfoData;
using DeviceInfoData=Fenvevo.Device.Data.DeviceInfoData;
using Microsoft.Win32;

#endregion

namespace Fenvevo.Account.Applications.AccountInfoExport.CounterSummary
{
    /// <summary>
    /// Summary description for CounterSummary.
    /// </summary>
    public class CounterSummary : Form
    {
        #region Declaration

        /// <summary>
        /// The logger
        /// </summary>
        private readonly log4net.ILog logger = log4net.LogManager.GetLogger("fenvevo.log");

        /// <summary>
        /// Hours take at least three digits, minutes and seconds two; for example 3725 seconds
        /// gives TotalHours 1, Minutes 2, Seconds 5 and prints "001h02m05s".
        /// </summary>
        private static string FAXTRANSMISSIONTIME_column_value_format_string = "{0:D3}h{1:D2}m{2:D2}s";

        /// <summary>
        /// Last column whose header was clicked; a second click on the same column flips the sort
        /// direction instead of forcing ascending.
        /// </summary>
        private string prevColumn = " ";

        /// <summary>
        /// Filled by FindAccountingViews and cleared at the start of every GenerateSearchCriteria,
        /// so it only holds the views found by the latest walk.
        /// </summary>
        private List<Fenvevo.Core.Workbench.QuickView> listQuickView = new List<Fenvevo.Core.Workbench.QuickView>();
        #endregion

        #region Constructors

        /// <summary>
        /// Counter summary constructor
        /// </summary>
        /// <param name="type"></param>
        public CounterSummary(Fenvevo.Account.Applications.AccountInfo.AccountType type)
        {
            // Must run first: every grid, binding source and label touched below is created here.
            InitializeComponent();

            // The wait cursor covers the first data load; it is set back to default at the end of
            // the constructor.
            Cursor.Current = Cursors.WaitCursor;

            Fenvevo.Device.Applications.CommonDeviceProperties.WindowManager.WindowManager.SetFormIcon(this);
            Fenvevo.Device.Applications.CommonDeviceProperties.WindowManager.WindowManager.Instance().CenterFormTo(this,
                Core.Workbench.WorkbenchForm.Instance);

            // Set before anything else reads DBConstID, ConstId, StatusConst or TotalConst,
            // because each of those switches on AccountingType.
            AccountingType = type;

            // For both Account and Device types TotalConst names the status column, so the first
            // header click on the status column toggles sortAscending rather than resetting it to
            // ascending.
            prevColumn = TotalConst;

            // The selected quick view's name is inserted into the localized window title below.
            string name = Core.Workbench.WorkbenchForm.Instance.SelectedQuickView.ViewName;

            // Only Account and Device get a localized title; any other type keeps the title
            // applied from the form resources.
            if (type == Account.Applications.AccountInfo.AccountType.Account)
            {
                this.Text = string.Format(Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("accCount"), name);
            }
            else if (type == Account.Applications.AccountInfo.AccountType.Device)
            {
                this.Text = string.Format(Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("accDevCount"), name);
            }

            // The designer turns auto-generation off; turning it on here makes the grid create one
            // column per column of the bound table, which ResetListViewColumn then hides or
            // styles.
            dGVCounterSummary.AutoGenerateColumns = true;
            // Clearing the designer-set DataSource makes RefreshDetailView see null on the first
            // UpdateDisplay, so it binds the grid and configures columns exactly once.
            dGVCounterSummary.DataSource = null;

            //Intial the column width to default value
            lstColumnWidth = new Dictionary<string, int>();

            // The first load runs before the change handlers are registered.
            UpdateDisplay();

            #region Register event handler

            // Every event below goes to the same handler; each registration is paired with a
            // RemoveHandler in CounterSummary_FormClosed, so any event added here must be added
            // there too.
            Fenvevo.Core.Services.Messaging.IEventManager eventManager = Fenvevo.Core.Services.Messaging.EventManagerFactory.GetEventManager();
            eventManager.AddHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_DATA_ALL_OPERATIONS,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler(Device.Data.DeviceInfoData.DeviceInfoMemoryDB.EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler(Device.Data.DeviceInfoData.DeviceInfoMemoryDB.EVENT_DEVICE_INFO_DATA_DELETE_DEVICE,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler("EVENT_ACCOUNTING_SETTINGS_DATA_NEW_DEVICE",
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler("EVENT_DEVICE_MANAGE",
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_NEW_ACCOUNT,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_DELETE_ACCOUNT,
               new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.AddHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_UPDATE_ACCOUNT,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            #endregion

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Depth-first walk from the given node: a node whose Tag is a QuickView is collected when
        /// its "ManagerView" text contains the manager-view name for the requested type. The node
        /// is added before its children, so listQuickView ends up in parent-before-child order. A
        /// null node ends that branch.
        /// </summary>
        private void FindAccountingViews(TreeNode selectedNode, Account.Applications.AccountInfo.AccountType viewType)
        {
            if (selectedNode != null)
            {
                //check the if the quickview contains any of the "Accounting View" 
                Fenvevo.Core.Workbench.QuickView currentQuickView = selectedNode.Tag as Fenvevo.Core.Workbench.QuickView;
                if (currentQuickView != null)
                {
                    //check the if the quickview contains any of the "Accounting View" 
                    StringBuilder V_MANAGER_VIEWS = new StringBuilder();
                    // Only Account uses the accounts view name; Device and every other type look
                    // for the accounting-devices view.
                    if (viewType == Account.Applications.AccountInfo.AccountType.Account)
                    {
                        V_MANAGER_VIEWS.Append("AccountInfo_MV_Accounts");
                    }
                    else
                    {
                        V_MANAGER_VIEWS.Append("AccountInfo_MV_Accounting_Devices");
                    }

                    // This is a substring test on the property text, not an exact match.
                    if (currentQuickView.Properties["ManagerView"].Contains(V_MANAGER_VIEWS.ToString()))
                    {
                        listQuickView.Add(currentQuickView);
                    }
                }

                // Children are searched even when the node itself is not a quick view or did not
                // match.
                foreach (TreeNode childNode in selectedNode.Nodes)
                {
                    this.FindAccountingViews(childNode, viewType);
                }
            }
        }

        #endregion // Constructors

        #region Event Handlers

        /// <summary>
        /// Runs on whatever thread raises the event. It drops device updates that cannot change
        /// what is shown and marshals the rest onto the workbench form's thread, where
        /// UpdateDisplay rebuilds the whole grid. Nothing runs once the workbench form is disposed,
        /// and any failure, including one thrown by UpdateDisplay during Invoke, is only logged at
        /// debug level.
        /// </summary>
        private void OnCounterSummaryDataChagned(object sender, Fenvevo.Core.Services.Messaging.GlobalEventArgs e)
        {
            #region Code
            try
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.OnCounterSummaryDataChagned() " + e.EventType);
                }

                if (!Core.Workbench.WorkbenchForm.Instance.IsDisposed)
                {

                    #region Display counter summary changes 

                    //Performance improvement
                    //When the device printed/scan page is updated, only the relative device will be updated on UI.
                    if (e.EventType == "EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE")
                    {
                        // A device update carries the new entry under "DeviceInfoDataNewValue";
                        // without it, or when the entry's ID has no row in CurrentTable, the
                        // refresh is skipped.
                        Hashtable properties = (Hashtable)e.GetProperties();
                        DeviceInfoData.ObjectEntry entry = properties.ContainsKey("DeviceInfoDataNewValue")
                            ? properties["DeviceInfoDataNewValue"] as DeviceInfoData.ObjectEntry : null;
                        if (entry == null || this.GetCompleteDataRow(entry.ID) == null)
                        {
                            return;
                        }

                        // The refresh goes ahead only when the entry's changed properties include
                        // at least one listed column: page totals, color mode, status, name,
                        // address, host or model. Any other property change, or a null property
                        // set, is logged and ignored.
                        if (entry.Properties == null
                            || (!entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.SCANNED_PAGE_TOTAL))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.PRINTED_PAGE_TOTAL))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.COLOR_MONO))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.DEVICE_STATUS))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.DISPLAY_NAME))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.IP_ADDRESS))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.IP_ADDRESS_FOR_SORTING))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.HOST_NAME))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.MODEL_NAME))
                            && !entry.Properties.Contains(DeviceInfoDBConstant.GetPropertyName(DeviceInfoDBConstant.BASE_MODEL_NAME))))
                        {
                            logger.InfoFormat("CounterSummary.OnCounterSummaryDataChagned(): Skipping updating device {0}.", entry.ID);
                            return;
                        }
                    }

                    #endregion

                    //Make sure we're run in the main thread
                    Core.Workbench.WorkbenchForm.Instance.Invoke(new Fenvevo.Core.Services.Messaging.GlobalEventHandler(this.UpdateDisplay), new object[] {sender, e});
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed here so a failed refresh cannot break the event source.
                logger.Debug("CounterSummary.OnCounterSummaryDataChagned()", ex);
            }
            #endregion // Code
        }

        /// <summary>
        /// Adapter with the GlobalEventHandler signature so the refresh can be passed to Invoke;
        /// the arguments are ignored.
        /// </summary>
        private void UpdateDisplay(object sender, Fenvevo.Core.Services.Messaging.GlobalEventArgs e)
        {
            this.UpdateDisplay();
        }

        /// <summary>
        /// Copies the filtered view into a new table holding only the listed columns, in list
        /// order. The distinct flag merges rows that are equal in every listed column. If the named
        /// field is among them, each of its values is replaced by its localized text. ToTable
        /// throws when a listed column does not exist in the view's table.
        /// </summary>
        private DataTable UpdateLocalizedField(DataView tableView, List<string> lstCols, string localizedFieldName)
        {
            // The copy reuses the source table's name.
            DataTable localizedTable = tableView.ToTable(this.CurrentTable.TableName, true, lstCols.ToArray());

            // The field is only localized when it was kept in the projection; otherwise the table
            // is returned as copied.
            if (localizedTable.Columns.Contains(localizedFieldName))
            {
                foreach (DataRow row in localizedTable.Rows)
                {
                    row[localizedFieldName] = Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized(row[localizedFieldName].ToString() );
                }
            }

            return localizedTable;
            
        }

        /// <summary>
        /// updata display, get current data , and resset listview
        /// </summary>
        private void UpdateDisplay()
        {
            // Runs outside the try block, so a malformed quick-view property (a non-boolean
            // "Ascending" or a bad width) propagates to the caller instead of being logged here.
            GenerateSearchCriteria();

            try
            {
                // The old sort string is cleared before the new table is bound; Sort() reapplies
                // the ordering once the new table is in place.
                counterSummaryBS.Sort = string.Empty;

                DataView tableView = null;
               
                // Account and Device replace CurrentTable; other types leave whatever table was
                // there before.
                switch (this.AccountingType)
                {
                    case Account.Applications.AccountInfo.AccountType.Device:
                        this.CurrentTable =  Account.Data.AccountInfoData.AccountInfoMemoryDB.GetAccountingDevices();
                        break;

                    case Account.Applications.AccountInfo.AccountType.Account:
                        this.CurrentTable = this.GenerateAccountsTable();
                        break;
                }

                // The row filter is the OR chain built by GenerateSearchCriteria; an empty filter
                // shows every row of CurrentTable.
                tableView = new DataView(
                   this.CurrentTable,
                    searchCriteria.ToString(),
                    null,
                    DataViewRowState.CurrentRows);

                List<string> displayColumns = new List<string>();
               
                // Works on a copy so the changes below do not alter sDisplayColumns, which export
                // and column visibility still read.
                displayColumns.AddRange(this.sDisplayColumns);

                // The icon column exists only in the grid, bound to the status column, so it must
                // not reach ToTable as a table column.
                displayColumns.Remove(this.StatusConst + "_ICON");

                // The status column has to be in the projected table. AddingTotalRow writes the
                // "Total" label into it, and CellFormatting and IsTotalRowSelect read it to find
                // the total row.
                bool isContainStatusConst = false;
                foreach (string column in displayColumns)
                {
                    if (column.Equals(this.StatusConst))
                    {
                        isContainStatusConst = true;
                        break;
                    }
                }

                if (!isContainStatusConst && this.type != Account.Applications.AccountInfo.AccountType.Total)
                {
                    // Inserted as the second column; this needs the list to hold at least one
                    // column already.
                    displayColumns.Insert(1, this.StatusConst);
                }

                // The DBConstID getter called here also assigns the dbConstId field that the next
                // statement reads, so this order must be kept. The account ID is added so ID
                // lookups and the numeric sort column have a value to work from.
                if (this.DBConstID == AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID
                    && !displayColumns.Contains(this.DBConstID))
                {
                    displayColumns.Add(this.dbConstId);
                }

                // Color mode values are stored as resource keys and shown localized.
                DataTable table = this.UpdateLocalizedField(tableView, displayColumns, DeviceInfoDBConstant.COLOR_MONO);

                // Helper columns are added before the total row so AddingTotalRow can set
                // SORT_TOTAL_ROW to 1 on it.
                this.AddingSortingColumn(table);

                // An empty result gets no total row, so the grid stays empty instead of showing a
                // lone total.
                if (table.Rows.Count > 0)
                {
                    this.AddingTotalRow(table);
                }

                // Binding raises DataBindingComplete, which updates the selection label and
                // reapplies the sort.
                counterSummaryBS.DataSource = table;

                // On the first call this also attaches the grid to the binding source and
                // configures its columns.
                RefreshDetailView();

                this.Sort();           

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                logger.Debug("CounterSummary.UpdateDisplay()", ex);
            }
        }

        /// <summary>
        /// Adding sorting column rule
        /// (a).value 1 : the total row
        /// (b).value 0 : the rows except the total row.
        /// </summary>
        private void AddingSortingColumn(DataTable table)
        {
            // A null table gets no helper columns.
            if (table == null)
            {
                return;
            }

            // Data rows default to 0 and the total row gets 1. Sort() always orders this column
            // descending first, so the total row stays at the top in either direction.
            DataColumn sortColumn = new DataColumn("SORT_TOTAL_ROW");
            sortColumn.DataType = typeof(System.Int32);
            sortColumn.AllowDBNull = true;
            sortColumn.ColumnName = "SORT_TOTAL_ROW";
            sortColumn.DefaultValue = 0;
            table.Columns.Add(sortColumn);

            // Only the Accounts type gets a numeric copy of the account ID, so IDs sort as
            // numbers; for example "9" comes before "10".
            if (this.ConstId == "Accounts")
            {
                DataColumn sortColumnInt = new DataColumn("ACCOUNT_ID_INT");
                sortColumnInt.DataType = typeof(System.Int64);
                sortColumnInt.AllowDBNull = true;
                sortColumnInt.ColumnName = "ACCOUNT_ID_INT";
                sortColumnInt.DefaultValue = 0;
                table.Columns.Add(sortColumnInt);

                long sum = 0;

                // Rows whose ID is not a number (text, DBNull, overflow) get the running sum of
                // the numeric IDs above them. For IDs "5", "abc", "7" in that order the values are
                // 5, 5 (sum so far) and 7.
                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        long accountId = Convert.ToInt64(row["ACCOUNT_ID"]);
                        sum = sum + accountId;
                        row["ACCOUNT_ID_INT"] = accountId;
                    }
                    catch (Exception)
                    {
                        row["ACCOUNT_ID_INT"] = sum;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the binding source's sort string from sortColumn and sortAscending and updates
        /// the header glyph. It is called after header clicks, after each refresh and on every
        /// DataBindingComplete. A failure, such as a sort column missing from the bound table, is
        /// logged and the previous ordering stays.
        /// </summary>
        internal void Sort()
        {
            try
            {
                // With no sort column, from a quick view or a header click, the grid keeps the
                // binding source's current order.
                if (!string.IsNullOrEmpty(this.sortColumn))
                {
                    // A saved value may carry a direction suffix; everything from the last space
                    // is cut, so "DISPLAY_NAME DESC" becomes "DISPLAY_NAME". The field itself is
                    // rewritten.
                    int index = sortColumn.LastIndexOf(' ');
                    if (index > 0)
                    {
                        sortColumn = sortColumn.Substring(0, index);
                    }                    

                    // The name indexer yields null when the grid has no such column, which is why
                    // the glyph updates below check for null.
                    DataGridViewColumn curentColumn = dGVCounterSummary.Columns[this.SortColumn];
                    String sortKey = null;
                    // Account IDs sort by the numeric helper column first, with the text ID as a
                    // tie-break for rows that share a helper value.
                    if (this.SortColumn == AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID)
                    {
                        sortKey = "ACCOUNT_ID_INT";
                    }
                    else
                    {
                        sortKey = this.SortColumn;
                    }

                    if (sortAscending)
                    {
                        // For ascending account IDs this gives "SORT_TOTAL_ROW DESC,
                        // ACCOUNT_ID_INT ASC, ACCOUNT_ID ASC"; for other columns the same column
                        // is simply named twice.
                        counterSummaryBS.Sort = "SORT_TOTAL_ROW DESC, " + sortKey + " ASC, " + this.SortColumn + " ASC";

                        if (curentColumn != null)
                        {
                            curentColumn.HeaderCell.SortGlyphDirection = System.Windows.Forms.SortOrder.Ascending;
                        }
                    }
                    else
                    {
                        counterSummaryBS.Sort = "SORT_TOTAL_ROW DESC, " + sortKey + " DESC, " + this.SortColumn + " DESC";

                        if (curentColumn != null)
                        {
                            curentColumn.HeaderCell.SortGlyphDirection = System.Windows.Forms.SortOrder.Descending;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("AccountInfo.FlowController.Sort(" + sortColumn + "," + sortAscending + ")", ex);
                }
            }
        }

        /// <summary>
        /// Loads the accounts table and adds a text status column filled from each row's numeric
        /// status. Any failure is logged and whatever table was obtained, possibly null, is
        /// returned.
        /// </summary>
        private DataTable GenerateAccountsTable()
        {
            DataTable table = null;
            try
            {
                table = Account.Data.AccountInfoData.AccountInfoMemoryDB.GetAccounts();

                DataColumn status = new DataColumn();
                status.ColumnName = Fenvevo.Account.Applications.AccountInfo.AccountInfo.ACCOUNT_STATUS;
                status.DataType = typeof(string);
                status.AutoIncrement = false;
                status.AutoIncrementSeed = 0;
                status.AutoIncrementStep = 1;
                status.ReadOnly = false;

                table.Columns.Add(status);

                // A DBNull numeric status is passed on as -1. The value is unboxed as decimal, so
                // a different stored type throws, is logged, and leaves the row's status null.
                foreach (DataRow row in table.Rows)
                {
                    string accStatus = null;
                    try
                    {
                        accStatus = Fenvevo.Account.Data.AccountInfoData.AccountInfoDBConstant.GetAccountStatusByInt(
                            (int)(Convert.IsDBNull(row[AccountInfoData.AccountInfoDBConstant.ACCOUNT_STATUS_INT])
                                ? -1 : (decimal)row[AccountInfoData.AccountInfoDBConstant.ACCOUNT_STATUS_INT]));
                    }
                    catch (Exception ex)
                    {
                        if (this.logger.IsDebugEnabled)
                        {
                            logger.Debug("CounterSummary.GenerateAccountCountersTable() getting status", ex);
                        }
                    }

                    row[Fenvevo.Account.Applications.AccountInfo.AccountInfo.ACCOUNT_STATUS] = accStatus;
                }
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.GenerateAccountCountersTable()", ex);
                }
            }

            return table;
        }

        /// <summary>
        /// This function generates the criteria for the listview, so it
        /// displays only the accounts it's supposed to
        /// </summary>
        private void GenerateSearchCriteria()
        {
            // Rebuilds filter, display columns, sort settings and column widths from scratch on
            // every refresh, using the quick views found under the workbench's selected node.
            listQuickView.Clear();
            this.FindAccountingViews(Core.Workbench.WorkbenchForm.Instance.SelectedQVNode, this.type);
            List<string> listID = new List<string>();
            this.sDisplayColumns = new List<String>();
            string sAscending = null;
            string[] arrColumnWidth = null;

            // Views are read in walk order. A non-default view that lists IDs under ConstId adds
            // them, minus one "Total" entry. Any other matching view clears the list so all rows
            // are shown, and later views can add IDs again. For views [custom "1;2", default,
            // custom "3"] the final list is ["3"].
            foreach (Core.Workbench.QuickView quickView in listQuickView)
            {
                if (quickView.ViewType != Core.Workbench.QuickViewType.Default
                    && quickView.Properties.Contains(this.ConstId))
                {
                    List<string> tempList = new List<string>(quickView.Properties[this.ConstId].Split(';'));
                    tempList.Remove("Total");
                    listID.AddRange(tempList);
                }
                else
                { //Clear entire list id for showing all device.
                    listID.Clear();
                }

                // Only the first view that defines "Columns" sets the display columns.
                if (quickView.Properties.Contains("Columns") && (this.sDisplayColumns.Count < 1))
                {
                    sDisplayColumns.AddRange(quickView.Properties["Columns"].Split(';'));
                }

                // Unlike the other settings, the sort column is taken from the last view that
                // defines it.
                if (quickView.Properties.Contains("SortColumn"))
                {
                    this.sortColumn = quickView.Properties["SortColumn"];
                }

                // The first view with "Ascending" wins; without one, sortAscending keeps its
                // previous value (false on a new form).
                if ((sAscending == null) && quickView.Properties.Contains("Ascending"))
                {
                    sAscending = quickView.Properties["Ascending"];
                }

                if ((arrColumnWidth == null)
                    && quickView.Properties.Contains("ColumnWidth"))
                {
                    arrColumnWidth = quickView.Properties["ColumnWidth"].Split(';');
                }
            }
            // Also runs with null, which just empties the width table.
            this.SetColumnWidth(arrColumnWidth);

            // Produces one equality test per ID joined by OR, with single quotes doubled. IDs "12"
            // and "a'b" give "<id column> = '12' OR <id column> = 'a''b'". An empty ID list leaves
            // the filter empty, so every row shows.
            searchCriteria = new StringBuilder();
            foreach (string id in listID)
            {
                if (searchCriteria.Length > 0)
                {
                    searchCriteria.Append(" OR ");
                }

                searchCriteria.Append(this.DBConstID).Append(" = '").Append(id.Replace("'", "''")).Append("'");
            }

            // Set default sort order
            if (!string.IsNullOrEmpty(sAscending))
            {
                // bool.Parse accepts only "true" or "false" in any case; anything else throws
                // FormatException.
                this.sortAscending = bool.Parse(sAscending);
            }
        }

        /// <summary>
        /// (a) get total page printed, total page scanned, total page copied.
        /// (b) label the id, name and status columns of the total row as total
        /// </summary>
        private void AddingTotalRow(DataTable table)
        {
            // A null table gets no total row.
            if (table == null)
            {
                return;
            }

            DataRow newRow = table.NewRow();
            DataColumn column = null;

            string strCompute = null;

            int nCounter = 0;

            // Each column is handled by the first branch that matches it. Columns that match none
            // keep the new row's default, DBNull or the column's DefaultValue, so ACCOUNT_ID_INT
            // is 0 here.
            for (nCounter = 0; nCounter < table.Columns.Count; nCounter++)
            {
                column = table.Columns[nCounter];
                if (column.ColumnName == "SORT_TOTAL_ROW")
                {
                    newRow[column.ColumnName] = 1;
                }
                else if (!column.AllowDBNull)
                {
                    newRow[column.ColumnName] = string.Empty;

                    if ((column.ColumnName == AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID)
                        || (column.ColumnName == AccountInfoData.AccountInfoDBConstant.DEVICE_ID))
                    {
                        // AllItems and SelectedItems skip IDs equal to this label, which keeps the
                        // total row out of counts and exports.
                        newRow[column.ColumnName] = Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total");
                    }
                }
                else if (column.ColumnName == AccountInfoData.AccountInfoDBConstant.DISPLAY_NAME)
                {
                    newRow[column.ColumnName] = Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total");
                }
                else if (column.ColumnName == Fenvevo.Account.Applications.AccountInfo.AccountInfo.ACCOUNT_STATUS)
                {
                    // The "Total" text in the status column is what CellFormatting and
                    // IsTotalRowSelect test to recognise this row.
                    newRow[column.ColumnName] = Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total");
                }
                else if (column.ColumnName == DeviceInfoDBConstant.DEVICE_STATUS)
                {
                    newRow[column.ColumnName] = Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total");
                }
                else if (column.DataType.Equals(typeof(System.Decimal))
                    && (column.ColumnName != DeviceInfoDBConstant.SCANNED_PAGE_TOTAL)
                    && (column.ColumnName != DeviceInfoDBConstant.PRINTED_PAGE_TOTAL))
                {
                    // For Device, avoid adding up device's FAX scan job counters if the device doesn't support FAX feature
                    if (column.ColumnName == DeviceInfoDBConstant.SCAN_FAX && this.ConstId.Equals("AccountingDevices"))
                    {
                        object property = null;
                        foreach (DataRow row in table.Rows)
                        {
                            property = Device.Data.DeviceInfoData.DeviceInfoMemoryDB.GetPropertyByColumnName(
                                Convert.ToString(row[AccountInfoData.AccountInfoDBConstant.DEVICE_ID]), DeviceInfoDBConstant.SUPPORT_FAX);
                            if (property == null || property.ToString().ToLower().Equals("no"))
                            {
                                row[column] = Convert.DBNull;
                            }
                        }
                    }

                    // An empty filter makes Compute sum all rows present, which are only data rows
                    // because the new row is not added yet. DBNull values are skipped, so 3, null
                    // and 4 give 7.
                    strCompute = String.Format("Sum({0})", column.ColumnName);
                    newRow[column.ColumnName] = table.Compute(strCompute, string.Empty);
                }
            }

            // The total row is appended last in the table; the SORT_TOTAL_ROW ordering moves it to
            // the top of the view.
            table.Rows.Add(newRow);
        }

        /// <summary>
        /// Called only on the first binding. It adds a frozen image column at position 0 bound to
        /// the status data, then walks the remaining columns. Helper and ID columns are hidden, and
        /// the rest get localized headers, programmatic sorting and widths from lstColumnWidth.
        /// </summary>
        private void ResetListViewColumn()
        {
            dGVCounterSummary.SuspendLayout();
            string strStatus = this.StatusConst;
            if (!dGVCounterSummary.Columns.Contains(strStatus + "_ICON"))
            {
                DataGridViewImageColumn column = new DataGridViewImageColumn();
                column.DisplayIndex = 0;
                column.Name = strStatus + "_ICON";
                column.HeaderText = "";
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column.Frozen = true;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.DataPropertyName = strStatus;
                column.ReadOnly = true;
                column.Resizable = DataGridViewTriState.False;
                column.Width = 24;
                column.DefaultCellStyle.Padding = new Padding(10, 0, 0, 0);
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                // The icon column is only inserted when the grid already has columns; the loop
                // below starts at 1 on the assumption that position 0 holds it.
                if (dGVCounterSummary.Columns.Count > 0)
                {
                    dGVCounterSummary.Columns.Insert(0, column);
                }
            }

            DataGridViewColumn colCur = null;
            string curHeadText = null;
            List<string> listColumns = new List<string>(sDisplayColumns);

            for (int iIndex = 1; iIndex < dGVCounterSummary.Columns.Count; iIndex++)
            {
                colCur = dGVCounterSummary.Columns[iIndex];

                // Headers are looked up by the column name lowercased under a fixed culture, so
                // the resource key does not depend on the user's culture; without a match the
                // header stays as it was.
                curHeadText = Fenvevo.Account.Applications.AccountInfo.AccountInfo.Instance.CommonResources.GetString(
                    colCur.HeaderText.ToLower(new CultureInfo("en-US", false)));
                if (!string.IsNullOrEmpty(curHeadText))
                {
                    colCur.HeaderText = curHeadText;
                }

                // Programmatic mode stops the grid from sorting on its own; header clicks go
                // through dGVCounterSummary_ColumnHeaderMouseClick and Sort(), which also set the
                // glyph.
                colCur.SortMode = DataGridViewColumnSortMode.Programmatic;
                // Hidden columns: the device ID, the textual status (shown through the icon
                // instead), MANAGE, both sort helpers, and the account ID when the quick view did
                // not ask for it. It is in the table only so rows can be looked up by ID.
                if ((colCur.Name == AccountInfoData.AccountInfoDBConstant.DEVICE_ID)
                    || (colCur.Name == strStatus )
                    || (colCur.Name == "MANAGE")
                    || (colCur.Name == "SORT_TOTAL_ROW") 
                    || (colCur.Name == "ACCOUNT_ID_INT")
                    || (colCur.Name == AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID && !listColumns.Contains(AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID))
                    )
                {
                    colCur.Frozen = false;
                    colCur.Width = 20;
                    colCur.Visible = false;
                    colCur.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    colCur.Resizable = DataGridViewTriState.False;
                    continue;
                }

                if (dGVCounterSummary.Columns[iIndex].Name.Equals(strStatus))
                {
                    GenerateLVTextColumn( 
                        colCur, colCur.Name , colCur.HeaderText , colCur.DisplayIndex , false, true, 
                        DataGridViewAutoSizeColumnMode.None);
                }
                else
                {
                    // Every other column becomes a visible, resizable, unfrozen text column sized
                    // from the quick view.
                    GenerateLVTextColumn(
                        colCur, colCur.Name, colCur.HeaderText, colCur.DisplayIndex, false, false,
                        DataGridViewAutoSizeColumnMode.None);
                }
            }

            dGVCounterSummary.ResumeLayout(false);
        }

        /// <summary>
        /// Reuses the given column, or creates a text column when null, and applies position, name,
        /// header and frozen state. Hidden columns are shrunk to 20 pixels and made invisible.
        /// Visible ones are left-aligned, at least 100 pixels wide, and take their width from
        /// lstColumnWidth by column name or 120 by default.
        /// </summary>
        private DataGridViewColumn GenerateLVTextColumn(
            DataGridViewColumn colCur,
            string sColId,
            string sHeaderText,
            int nDisplayIdx,
            bool bHidden,
            bool bFrozen,
            DataGridViewAutoSizeColumnMode autoSizeMode)
        {
            DataGridViewColumn newCol;
            if (colCur == null)
            {
                newCol = new DataGridViewTextBoxColumn();
            }
            else
            {
                newCol = colCur;
            }
            newCol.DisplayIndex = nDisplayIdx;
            newCol.Name = sColId;
            newCol.HeaderText = sHeaderText;
            newCol.Frozen = bFrozen;

            if (bHidden)
            {
                newCol.Width = 20;
                newCol.Visible = false;
                newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                newCol.Resizable = DataGridViewTriState.False;
            }
            else
            {
                newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                newCol.MinimumWidth = 100;
                if (this.lstColumnWidth.ContainsKey(sColId))
                {
                    newCol.Width = lstColumnWidth[sColId];
                }
                else
                {
                    newCol.Width = 120;
                }
                newCol.AutoSizeMode = autoSizeMode;
                newCol.Resizable = DataGridViewTriState.True;
                newCol.Visible = true;
            }
            
            return newCol;
        }

        /// <summary>
        /// Parses "name:width" pairs, as split on ';' by GenerateSearchCriteria.
        /// "DISPLAY_NAME:150;IP_ADDRESS:90" gives two entries, and entries without exactly one
        /// colon are skipped. A non-numeric width throws FormatException and a repeated name throws
        /// from Dictionary.Add. The widths only take effect when ResetListViewColumn runs, which is
        /// on the first binding.
        /// </summary>
        internal void SetColumnWidth(string[] arrColumnWidth)
        {
            lstColumnWidth.Clear();
            
            if (arrColumnWidth == null)
            {
                return;    
            }
            
            for (int i = 0; i < arrColumnWidth.Length; i++)
            {
                string[] arrColumn = arrColumnWidth[i].Split(':');
                if (arrColumn.Length == 2)
                {
                    lstColumnWidth.Add(arrColumn[0], Convert.ToInt32(arrColumn[1]));
                }
            }
        }

        /// <summary>
        /// Turns a raw cell value into display text for the two columns that need it; every other
        /// value, and any value that fails to format, is returned unchanged. Empty input gives an
        /// empty string.
        /// </summary>
        internal string GetFormatedDataString(string sColumnId, string sDeviceId, string sValue)
        {
            try
            {
                if (string.IsNullOrEmpty(sValue))
                {
                    return string.Empty;
                }

                // The sortable address column shows the device's IP_ADDRESS, read from
                // CurrentTable, which need not be displayed. In account mode sDeviceId is null,
                // the lookup finds no row and returns null, and CellFormatting then keeps the raw
                // value.
                if (sColumnId.Equals("IP_ADDRESS_FOR_SORTING"))
                {
                    return GetPropertyById(sDeviceId, "IP_ADDRESS");
                }
                else if (sColumnId.Equals("FAX_TRANSMISSION_TIME"))
                {
                    long lvalue;
                    // Numeric values are seconds; 90061 gives TotalHours 25, Minutes 1, Seconds 1
                    // and prints "025h01m01s". More than 999 hours simply prints more digits.
                    if (long.TryParse(sValue, out lvalue))
                    {
                        System.TimeSpan ts = System.TimeSpan.FromSeconds(lvalue);
                        return string.Format(FAXTRANSMISSIONTIME_column_value_format_string, (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                    }
                    else
                    {
                        // Non-numeric text is treated as a status: lowercased with spaces turned
                        // into underscores, so "Not Supported" looks up "not_supported". Without a
                        // resource the raw text is returned.
                        string localizedStatus =
                            Fenvevo.Account.Applications.AccountInfo.AccountInfo.Instance.CommonResources.GetString(
                                sValue.ToLower().Replace(' ', '_'));

                        if (localizedStatus != null && localizedStatus.Length > 0)
                        {
                            return localizedStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Debug("CounterSummary.GetFormatedDataString sColumnId = " + sColumnId + "sValue" + sValue);
                logger.Debug("CounterSummary.GetFormatedDataString Exception catch", ex);
            }

            return sValue;
        }


        /// <summary>
        /// Finds a row by ID in CurrentTable, the unfiltered source table without the total row,
        /// not in the projected table the grid shows. A null ID is searched as empty, quotes are
        /// doubled, and the first match is returned. No match or any error, such as an empty
        /// DBConstID making an invalid expression, gives null.
        /// </summary>
        internal DataRow GetCompleteDataRow(string sID)
        {
            try
            {
                string selectString = DBConstID + "='" + (sID ?? string.Empty).Replace("'", "''") + "'";
                DataRow[] selectedRow = this.CurrentTable.Select(selectString);

                if (selectedRow.Length < 1 || selectedRow[0] == null)
                {
                    return null;
                }
                return selectedRow[0];
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.GetDeviceCompleteDataRow(" + sID + ")", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the property's text from the source row, or null when there is no such row or
        /// the column does not exist. A DBNull value comes back as an empty string.
        /// </summary>
        internal string GetPropertyById(string sID, string sPropName)
        {
            try
            {
                DataRow row = this.GetCompleteDataRow(sID);
                if (row == null)
                {
                    return null;
                }

                string strResult = row[sPropName].ToString();
                if (strResult == null)
                {
                    strResult = null;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.GetPropertyById(" + sID + ", " + sPropName + " )", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// updata control button
        /// </summary>
        private void UpdateControls()
        {
            // Export is enabled only when at least one non-total row is selected. The label shows
            // selected and total counts formatted with "N0" in the UI culture, so 1234 appears as
            // "1,234" under en-US.
            List<string> selectedItems = this.SelectedItems;
            this.btExport.Enabled = selectedItems.Count > 0;

            string TEMPLATE = "selected_account";
            if (this.AccountingType == Account.Applications.AccountInfo.AccountType.Device)
            {
                TEMPLATE = "selected_device";
            }

            this.lblAccountsAllowed.Text = string.Format(Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized(TEMPLATE),
                this.SelectedItems.Count.ToString("N0", Thread.CurrentThread.CurrentUICulture),
                this.AllItems.Count.ToString("N0", Thread.CurrentThread.CurrentUICulture));
        }

        /// <summary>
        /// The grid is bound to counterSummaryBS, so a grid row index is also a list position. The
        /// returned row belongs to the projected display table, including the total row, unlike
        /// GetCompleteDataRow. Out-of-range indexes give null.
        /// </summary>
        internal DataRow GetCompleteDataRowByIndex(int nIdx)
        {
            if ((nIdx < 0) || (nIdx >= this.counterSummaryBS.List.Count))
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.GetDeviceCompleteDataRowByIndex(" + nIdx + ") index out of range. deviceAccountsBS.List.Count = " + this.counterSummaryBS.List.Count);
                }

                return null;
            }

            return ((DataRowView)this.counterSummaryBS.List[nIdx]).Row;
        }

        #endregion // Event Handlers

        #region Private Methods

        private void btnCLose_Click(object sender, EventArgs e)
        {
            // The button's own Cancel result is applied before this Click handler runs, so the
            // form ends with OK.
            this.DialogResult = DialogResult.OK;
        }

        private void dGVCounterSummary_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only right clicks on data rows are handled; the header row has index -1.
            if (e.RowIndex == -1 || e.Button != MouseButtons.Right)
                return;

            // Right-clicking a row that is already selected keeps a multi-row selection intact.
            foreach (DataGridViewRow selRow in this.dGVCounterSummary.SelectedRows)
            {
                if (selRow.Index == e.RowIndex)
                    return;
            }

            foreach (DataGridViewRow selRow in this.dGVCounterSummary.SelectedRows)
            {
                selRow.Selected = false;
            }

            // Otherwise the selection is cleared and the clicked row becomes current, which in
            // full-row mode selects it.
            this.counterSummaryBS.Position = e.RowIndex;
        }

        private void CounterSummary_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes every handler added in the constructor so a closed form is no longer
            // refreshed by data events.
            Fenvevo.Core.Services.Messaging.IEventManager eventManager = Fenvevo.Core.Services.Messaging.EventManagerFactory.GetEventManager();

            eventManager.RemoveHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_DATA_ALL_OPERATIONS,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler(Device.Data.DeviceInfoData.DeviceInfoMemoryDB.EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler(Device.Data.DeviceInfoData.DeviceInfoMemoryDB.EVENT_DEVICE_INFO_DATA_DELETE_DEVICE,
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler("EVENT_ACCOUNTING_SETTINGS_DATA_NEW_DEVICE",
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler("EVENT_DEVICE_MANAGE",
                new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_NEW_ACCOUNT,
              new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_DELETE_ACCOUNT,
              new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));
            eventManager.RemoveHandler(Account.Data.AccountInfoData.AccountInfoMemoryDB.EVENT_ACCOUNTING_SETTINGS_DATA_UPDATE_ACCOUNT,
              new Fenvevo.Core.Services.Messaging.GlobalEventHandler(OnCounterSummaryDataChagned));

        }

        private void btExport_Click(object sender, EventArgs e)
        {
            // Exports the selected rows, never the total row, to the file chosen in the dialog.
            // The format follows the filter the user picked. Columns come from the quick view's
            // display list with headers localized, and any failure is shown to the user and
            // logged.
            SaveFileDialog dlgSaveFile = this.sFDExport;
            dlgSaveFile.Title = ResourceService.GetString("export_view_csv_xml_title");
            dlgSaveFile.FilterIndex = 0;
            dlgSaveFile.RestoreDirectory = true;

            if (dlgSaveFile.ShowDialog() == DialogResult.OK)
            {
                Fenvevo.Account.Applications.AccountInfoExport.Export.ExportType exportType;

                // FilterIndex is 1-based: 1 is CSV, 2 is XML, and any other value returns without
                // exporting.
                switch (dlgSaveFile.FilterIndex)
                {
                    case 1:
                        exportType = Account.Applications.AccountInfoExport.Export.ExportType.CSV;
                        break;
                    case 2:
                        exportType = Account.Applications.AccountInfoExport.Export.ExportType.XML;
                        break;
                    default:
                        return;
                }

                try
                {
                    // Icon, device ID and MANAGE columns are display helpers and are dropped from
                    // the export.
                    List<string> colList = new List<string>(this.sDisplayColumns);
                    colList.Remove("ACCOUNT_STATUS_ICON");
                    colList.Remove(AccountInfoData.AccountInfoDBConstant.DEVICE_STATUS + "_ICON");
                    colList.Remove(AccountInfoData.AccountInfoDBConstant.DEVICE_ID);
                    colList.Remove("MANAGE");
                    Dictionary<string, string> colMappings = new Dictionary<string, string>();

                    foreach (string col in colList)
                    {
                        // Dictionary.Add throws on a repeated column name; that surfaces as the
                        // generic export error below.
                        colMappings.Add(col, Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized(col));
                    }

                    ArrayList items = new ArrayList();

                    List<string> selItems = this.SelectedItems;

                    // Account exports are ordered by GenerateSortingValueByAccountID ascending,
                    // not by the grid order; device exports keep the order of SelectedRows.
                    if (this.AccountingType == Account.Applications.AccountInfo.AccountType.Account)
                    {
                        List<KeyValuePair<long, string>> sortedItems = new List<KeyValuePair<long, string>>();

                        foreach (string item in selItems)
                        {
                            sortedItems.Add(new KeyValuePair<long, string>(Account.Applications.AccountInfo.AccountInfo.GenerateSortingValueByAccountID(item), item));
                        }

                        sortedItems.Sort(delegate(KeyValuePair<long, string> x, KeyValuePair<long, string> y)
                        {
                            return x.Key.CompareTo(y.Key);
                        });

                        selItems.Clear();
                        foreach (KeyValuePair<long, string> item in sortedItems)
                        {
                            selItems.Add(item.Value);
                        }
                    }

                    foreach (string Id in selItems)
                    {
                        // Rows come from CurrentTable, so exported values are the unprojected
                        // source values; an ID with no row adds null to the list.
                        items.Add(this.GetCompleteDataRow(Id));
                    }

                    Fenvevo.Account.Applications.AccountInfoExport.Export.Instance.ExportToFile(exportType, dlgSaveFile.FileName, items, colMappings);

                    // Right-to-left UI cultures need the RightAlign and RtlReading options for the
                    // message to read correctly.
                    if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                    {
                        MessageBox.Show(ResourceService.GetString("export_to_file_success"), Core.Services.Configuration.Configuration.ProductLabel,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        MessageBox.Show(ResourceService.GetString("export_to_file_success"), Core.Services.Configuration.Configuration.ProductLabel,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    // Export errors carry a message meant for the user; anything else is replaced
                    // with a generic localized message.
                    string sMessage = ex is ExportException ? ex.Message :
                        ResourceService.GetString("exp_mes_unknown_error");

                    logger.Debug("Export(Accounting)->ExportCurrentView() Exception catch: ", ex);

                    if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                    {
                        MessageBox.Show(sMessage, this.Text, MessageBoxButtons.OK,
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        MessageBox.Show(sMessage, this.Text, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        #region Views

        private void RefreshDetailView()
        {
            // The constructor left DataSource null, so the binding and column setup run only on
            // the first refresh; later refreshes just swap the binding source's data.
            if (this.dGVCounterSummary.DataSource == null)
            {
                dGVCounterSummary.ClearSelection();
                this.dGVCounterSummary.DataSource = this.counterSummaryBS;

                if (this.CurrentTable.Columns != null && this.CurrentTable.Columns.Count > 0)
                {
                    ResetListViewColumn();
                }
            }

            dGVCounterSummary.Dock = DockStyle.Fill;
            dGVCounterSummary.Show();
        }

        /// <summary>
        /// show selected rows number
        /// </summary>
        private void dGVCounterSummary_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Runs after every binding of the grid, so the selection label and sort are redone
            // whenever the data source changes.
            this.UpdateControls();
            this.Sort();
        }

        private void dGVCounterSummary_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Called for each painted cell. It paints the total row's background, turns status
            // text into an icon for the image column, blanks DBNull values and passes the rest
            // through GetFormatedDataString. Errors are logged and the cell keeps its default
            // value.
            try
            {
                string DeviceID = null;

                if (e.ColumnIndex < 0 || e.RowIndex < 0)
                    return;

                // Only device mode has a device ID per row; it is needed to resolve the address
                // column.
                if (this.DBConstID == AccountInfoData.AccountInfoDBConstant.DEVICE_ID)
                {
                    DeviceID = dGVCounterSummary.Rows[e.RowIndex].Cells[AccountInfoData.AccountInfoDBConstant.DEVICE_ID].Value.ToString();
                }
                string StatusICON = this.StatusConst + "_ICON";
                string colName = this.dGVCounterSummary.Columns[e.ColumnIndex].Name;

                // The total row is recognised by the localized "Total" label in its status cell.
                if (dGVCounterSummary.Rows[e.RowIndex].Cells[StatusConst].Value.ToString() == Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                {
                    e.CellStyle.BackColor = Fenvevo.Account.Applications.AccountInfo.AccountInfo.TotalRowBackColor;
                }

                //Assign the right icon resource
                if (this.dGVCounterSummary.Columns[e.ColumnIndex] is DataGridViewImageColumn
                    && colName.Equals(StatusICON))
                {
                    // A missing status shows no image rather than the grid's default broken-image
                    // placeholder.
                    if (e.Value is System.DBNull)
                    {
                        e.CellStyle.NullValue = null; ;
                        logger.Error("CounterSummary.dGVCounterSummary_CellFormatting() DeviceInfoDBConstant.DEV_STATUS is null in dataset");
                    }
                    else if (e.Value.ToString() == Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                    {
                        e.Value = null;
                        e.CellStyle.NullValue = null;
                    }
                    else
                    {
                        try
                        {
                            string strStatus = null;
                            // In device mode a row whose MANAGE value is not 1 shows the
                            // "Unmanage" status group regardless of its stored status.
                            if (StatusConst == AccountInfoData.AccountInfoDBConstant.DEVICE_STATUS)
                            {
                                strStatus = Convert.ToInt32(dGVCounterSummary.Rows[e.RowIndex].Cells["MANAGE"].Value) == 1
                                   ? e.Value as string : "Unmanage";
                            }
                            else
                            {
                                strStatus = e.Value as string;
                            }
                            StatusGroup group = Fenvevo.Account.Applications.AccountInfo.AccountInfo.GetStatusGroup(strStatus);
                            // The status group's numeric value is used directly as the image
                            // index, so the enum order must match the image list order set in
                            // InitializeComponent. Any failure falls back to the first image.
                            e.Value = this.imageList.Images[(int)group];
                        }
                        catch (Exception ex)
                        {
                            e.Value = this.imageList.Images[0];

                            logger.Error("CounterSummary.dGVCounterSummary_CellFormatting()", ex);
                        }
                    }
                }
                else if (e.Value is System.DBNull)
                {
                    e.Value = string.Empty;
                }
                else
                {
                    // An empty or null result keeps the raw value.
                    string formatedString = GetFormatedDataString(colName, DeviceID, e.Value.ToString());
                    if ((formatedString != null) && (formatedString.Length > 0))
                    {
                        e.Value = formatedString;
                    }
                }
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.dGVCounterSummary_CellFormatting()", ex);
                }
            }
        }

        /// <summary>
        /// True when any selected row carries the "Total" label in the TotalConst column; rows that
        /// fail to read are logged and skipped.
        /// </summary>
        private bool IsTotalRowSelect
        {
            get
            {
                foreach (DataGridViewRow row in this.dGVCounterSummary.SelectedRows)
                {
                    try
                    {
                        DataRow dr = this.GetCompleteDataRowByIndex(row.Index);

                        string total = Convert.IsDBNull(dr[TotalConst]) ? null :
                            (string)dr[TotalConst];
                        if (total != null && total == Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Debug("CounterSummary.IsTotalRowSelect " + ex.Message);
                    }
                }

                return false;
            }
        }

        private void dGVCounterSummary_SelectionChanged(object sender, EventArgs e)
        {
            // Keeps the total row out of the selection. When not every row is selected, the
            // current position moves to the next visible row, normally the first data row since
            // the total sorts first.
            if (this.IsTotalRowSelect)
            {
                foreach (DataGridViewRow row in this.dGVCounterSummary.SelectedRows)
                {
                    DataRow dr = this.GetCompleteDataRowByIndex(row.Index);

                    if (dr != null
                        && Convert.ToString(dr[TotalConst])
                        == Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                    {
                        if (this.dGVCounterSummary.RowCount != this.dGVCounterSummary.SelectedRows.Count)
                        {
                            int index = this.dGVCounterSummary.Rows.GetNextRow(row.Index, DataGridViewElementStates.Visible);
                            this.counterSummaryBS.Position = index;
                        }

                        row.Selected = false;
                    }
                }
            }

            // Runs on every selection change so the export button and counts track the selection.
            this.UpdateControls();
        }

        private void dGVCounterSummary_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // Only left clicks on real headers sort; the icon column header is ignored.
                if (e.ColumnIndex < 0 || e.Button != MouseButtons.Left)
                {
                    return;
                }

                DataGridViewColumn col = dGVCounterSummary.Columns[e.ColumnIndex];

                if (col.Name == this.StatusConst + "_ICON")
                {
                    return;
                }

                this.SortColumn = col.Name;

                // Clicking the same column again flips the direction; a new column always starts
                // ascending.
                if (col.Name.Equals(this.prevColumn))
                {
                    if (this.sortAscending)
                    {
                        this.sortAscending = false;
                    }
                    else
                    {
                        this.sortAscending = true;
                    }
                }
                else
                {
                    this.sortAscending = true;
                }

                this.prevColumn = col.Name;

                this.Sort();
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("CounterSummary.dGVCounterSummary_ColumnHeaderMouseClick()", ex);
                }
            }
        }

        #endregion // Views
        #endregion

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion // Protected Methods

        #region Private Members

        private Fenvevo.Account.Applications.AccountInfo.AccountType type;

        /// <summary>
        /// Name of the ID column for the current type, recomputed from AccountingType on every read
        /// and stored in dbConstId. A value set through the setter is overwritten on the next read.
        /// Total gives an empty name, Unknown throws NotSupportedException and any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string DBConstID
        {
            get
            {
                switch (this.AccountingType)
                {
                    case Account.Applications.AccountInfo.AccountType.Device:
                        dbConstId = AccountInfoData.AccountInfoDBConstant.DEVICE_ID;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Account:
                        dbConstId = AccountInfoData.AccountInfoDBConstant.ACCOUNT_ID;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Total:
                        dbConstId = string.Empty;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Unknown:
                        throw new NotSupportedException("Unsupported account type " + Account.Applications.AccountInfo.AccountType.Unknown);

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return dbConstId;
            }
            set { dbConstId = value; }
        }

        /// <summary>
        /// Backing fields written by the property getters below; dbConstId is also read directly in
        /// UpdateDisplay.
        /// </summary>
        private string statusConst;
        private string dbConstId;
        private string constId;
        private string totalConst;

        /// <summary>
        /// Key under which quick views store their ID lists, and the flag AddingSortingColumn and
        /// AddingTotalRow test for the accounts or devices table. It is recomputed from
        /// AccountingType on each read, like DBConstID.
        /// </summary>
        public string ConstId
        {
            get
            {
                switch (this.AccountingType)
                {
                    case Account.Applications.AccountInfo.AccountType.Device:
                        constId = "AccountingDevices";
                        break;

                    case Account.Applications.AccountInfo.AccountType.Account:
                        constId = "Accounts";
                        break;

                    case Account.Applications.AccountInfo.AccountType.Total:
                        constId = string.Empty;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Unknown:
                        throw new NotSupportedException("Unsupported account type " + Account.Applications.AccountInfo.AccountType.Unknown);

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return constId;
            }
            set { constId = value; }
        }

        public string StatusConst
        {
            // Unlike the neighbouring properties, this one caches. It is computed only while the
            // field is empty, so a non-empty value set through the setter is kept; for the Total
            // type it stays empty and is recomputed each time.
            get
            {
                if (string.IsNullOrEmpty(this.statusConst))
                {
                    switch (this.AccountingType)
                    {
                        case Account.Applications.AccountInfo.AccountType.Device:
                            this.statusConst = AccountInfoData.AccountInfoDBConstant.DEVICE_STATUS;
                            break;

                        case Account.Applications.AccountInfo.AccountType.Account:
                            this.statusConst = Fenvevo.Account.Applications.AccountInfo.AccountInfo.ACCOUNT_STATUS;
                            break;

                        case Account.Applications.AccountInfo.AccountType.Total:
                            this.statusConst = string.Empty;
                            break;

                        case Account.Applications.AccountInfo.AccountType.Unknown:
                            throw new NotSupportedException("Unsupported account type " + Account.Applications.AccountInfo.AccountType.Unknown);

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return statusConst;
            }
            set { statusConst = value; }
        }

        public string TotalConst
        {
            // Column that holds the "Total" label on the total row; for Device and Account it is
            // the same column as StatusConst. It is recomputed on each read.
            get
            {
                switch (this.AccountingType)
                {
                    case Account.Applications.AccountInfo.AccountType.Device:
                        totalConst = AccountInfoData.AccountInfoDBConstant.DEVICE_STATUS;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Account:
                        totalConst = Fenvevo.Account.Applications.AccountInfo.AccountInfo.ACCOUNT_STATUS;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Total:
                        this.totalConst = string.Empty;
                        break;

                    case Account.Applications.AccountInfo.AccountType.Unknown:
                        throw new NotSupportedException("Unsupported account type " + Account.Applications.AccountInfo.AccountType.Unknown);

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return totalConst;
            }
            set { totalConst = value; }
        }

        /// <summary>
        /// IDs of every grid row except the total row, read from the display table. A row whose ID
        /// is not a string throws on the cast, is logged and left out.
        /// </summary>
        public List<string> AllItems
        {
            get
            {
                List<string> items = new List<string>();
                string id = null;
                foreach (DataGridViewRow row in this.dGVCounterSummary.Rows)
                {
                    try
                    {
                        DataRow dr = this.GetCompleteDataRowByIndex(row.Index);

                        id = Convert.IsDBNull(dr[DBConstID]) ? null :
                            (string)dr[DBConstID];
                        if (id != null && id != Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                        {
                            items.Add(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("CounterSummary.AllItems() " + ex.Message);
                        }
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Get all selected item
        /// </summary>
        private List<string> SelectedItems
        {
            // Same rules as AllItems but only for selected rows; this list drives the export and
            // the export button.
            get
            {
                List<string> selectedItems = new List<string>();
                string id = null;
                foreach (DataGridViewRow row in this.dGVCounterSummary.SelectedRows)
                {
                    try
                    {
                        DataRow dr = this.GetCompleteDataRowByIndex(row.Index);

                        id = Convert.IsDBNull(dr[DBConstID]) ? null :
                            (string)dr[DBConstID];
                        if (id != null && id != Fenvevo.Device.Applications.CommonDeviceProperties.LocalizeManager.GetLocalized("Total"))
                        {
                            selectedItems.Add(id);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.Debug("CounterSummary.SelectedItems() " + ex.Message);

                    }
                }

                return selectedItems;
            }
        }

        /// <summary>
        /// Read by every type-dependent property, so changing it after construction changes which
        /// columns and views are used on the next refresh.
        /// </summary>
        public Fenvevo.Account.Applications.AccountInfo.AccountType AccountingType
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// May hold a direction suffix from a quick view until Sort() strips it.
        /// </summary>
        public string SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        /// <summary>
        /// Column name to width in pixels, rebuilt from the quick view's "ColumnWidth" on each
        /// refresh.
        /// </summary>
        private Dictionary<string, int> lstColumnWidth;

        /// <summary>
        /// Search and sort criteria
        /// </summary>
        private StringBuilder searchCriteria;

        /// <summary>
        /// Column to sort by, from the last quick view that defines "SortColumn" or from the latest
        /// header click.
        /// </summary>
        private string sortColumn;

        /// <summary>
        /// False until a quick view or a header click sets it.
        /// </summary>
        private bool sortAscending;
        /// <summary>
        /// Column names from the first quick view that defines "Columns"; also decides which
        /// columns export and whether the account ID is shown.
        /// </summary>
        private List<string> sDisplayColumns;
        /// <summary>
        /// Unfiltered source table for the current type. ID lookups search it, while the grid shows
        /// a filtered, projected copy with the total row added.
        /// </summary>
        private DataTable CurrentTable;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource counterSummaryBS;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panelControl;
        private System.Windows.Forms.Label lblAccountsAllowed;
        private System.Windows.Forms.Button btnCLose;
        private System.Windows.Forms.Panel panelData;
        private System.Windows.Forms.DataGridView dGVCounterSummary;
        private System.Windows.Forms.Button btExport;
        private System.Windows.Forms.SaveFileDialog sFDExport;

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CounterSummary));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.counterSummaryBS = new System.Windows.Forms.BindingSource(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelControl = new System.Windows.Forms.Panel();
            this.btExport = new System.Windows.Forms.Button();
            this.lblAccountsAllowed = new System.Windows.Forms.Label();
            this.btnCLose = new System.Windows.Forms.Button();
            this.panelData = new System.Windows.Forms.Panel();
            this.dGVCounterSummary = new System.Windows.Forms.DataGridView();
            this.sFDExport = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.counterSummaryBS)).BeginInit();
            this.panelControl.SuspendLayout();
            this.panelData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGVCounterSummary)).BeginInit();
            this.SuspendLayout();
            // 
            // counterSummaryBS
            // 
            this.counterSummaryBS.DataMember = "Accounts";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "device_status_ready.png");
            this.imageList.Images.SetKeyName(1, "device_status_warning.png");
            this.imageList.Images.SetKeyName(2, "device_status_error.png");
            this.imageList.Images.SetKeyName(3, "device_status_disconnected.png");
            this.imageList.Images.SetKeyName(4, "device_status_busy.png");
            this.imageList.Images.SetKeyName(5, "device_status_unmanaged.png");
            this.imageList.Images.SetKeyName(6, "account_status_normal.png");
            this.imageList.Images.SetKeyName(7, "account_status_warning.png");
            this.imageList.Images.SetKeyName(8, "account_status_exceeded.PNG");
            // 
            // panelControl
            // 
            resources.ApplyResources(this.panelControl, "panelControl");
            this.panelControl.Controls.Add(this.btExport);
            this.panelControl.Controls.Add(this.lblAccountsAllowed);
            this.panelControl.Controls.Add(this.btnCLose);
            this.panelControl.Name = "panelControl";
            // 
            // btExport
            // 
            resources.ApplyResources(this.btExport, "btExport");
            this.btExport.Name = "btExport";
            this.btExport.UseVisualStyleBackColor = true;
            this.btExport.Click += new System.EventHandler(this.btExport_Click);
            // 
            // lblAccountsAllowed
            // 
            resources.ApplyResources(this.lblAccountsAllowed, "lblAccountsAllowed");
            this.lblAccountsAllowed.Name = "lblAccountsAllowed";
            // 
            // btnCLose
            // 
            resources.ApplyResources(this.btnCLose, "btnCLose");
            this.btnCLose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCLose.Name = "btnCLose";
            this.btnCLose.UseVisualStyleBackColor = true;
            this.btnCLose.Click += new System.EventHandler(this.btnCLose_Click);
            // 
            // panelData
            // 
            resources.ApplyResources(this.panelData, "panelData");
            this.panelData.Controls.Add(this.dGVCounterSummary);
            this.panelData.Name = "panelData";
            // 
            // dGVCounterSummary
            // 
            this.dGVCounterSummary.AllowUserToAddRows = false;
            this.dGVCounterSummary.AllowUserToDeleteRows = false;
            this.dGVCounterSummary.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(2);
            this.dGVCounterSummary.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dGVCounterSummary, "dGVCounterSummary");
            this.dGVCounterSummary.AutoGenerateColumns = false;
            this.dGVCounterSummary.BackgroundColor = System.Drawing.Color.White;
            this.dGVCounterSummary.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Gainsboro;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGVCounterSummary.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dGVCounterSummary.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dGVCounterSummary.DataSource = this.counterSummaryBS;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGVCounterSummary.DefaultCellStyle = dataGridViewCellStyle3;
            this.dGVCounterSummary.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dGVCounterSummary.GridColor = System.Drawing.Color.LightGray;
            this.dGVCounterSummary.Name = "dGVCounterSummary";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dGVCounterSummary.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dGVCounterSummary.RowHeadersVisible = false;
            this.dGVCounterSummary.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle5.Padding = new System.Windows.Forms.Padding(2);
            this.dGVCounterSummary.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dGVCounterSummary.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dGVCounterSummary.ShowCellErrors = false;
            this.dGVCounterSummary.ShowEditingIcon = false;
            this.dGVCounterSummary.ShowRowErrors = false;
            this.dGVCounterSummary.StandardTab = true;
            this.dGVCounterSummary.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dGVCounterSummary_CellFormatting);
            this.dGVCounterSummary.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dGVCounterSummary_CellMouseClick);
            this.dGVCounterSummary.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dGVCounterSummary_ColumnHeaderMouseClick);
            this.dGVCounterSummary.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dGVCounterSummary_DataBindingComplete);
            this.dGVCounterSummary.SelectionChanged += new System.EventHandler(this.dGVCounterSummary_SelectionChanged);
            // 
            // sFDExport
            // 
            resources.ApplyResources(this.sFDExport, "sFDExport");
            // 
            // CounterSummary
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.panelControl);
            this.Name = "CounterSummary";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CounterSummary_FormClosed);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CounterSummary_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.counterSummaryBS)).EndInit();
            this.panelControl.ResumeLayout(false);
            this.panelData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dGVCounterSummary)).EndInit();
            this.ResumeLayout(false);

        }

        private void CounterSummary_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic is keyed by this form's type name, using the new title map when
            // IsHelpFileENorJA is true and the old one otherwise.
            if (Fenvevo.Core.Workbench.WorkbenchForm.Instance.IsHelpFileENorJA)
            {
                Help.ShowHelp(
                    this,
                    Fenvevo.Core.Workbench.WorkbenchForm.Instance.HelpFilePath,
                    HelpNavigator.Topic,
                    Fenvevo.Core.Workbench.HelpTopicTitles.GetNewTopicTitle(this.GetType().Name)
                );
            }
            else
            {
                Help.ShowHelp(
                    this,
                    Fenvevo.Core.Workbench.WorkbenchForm.Instance.HelpFilePath,
                    HelpNavigator.Topic,
                    Fenvevo.Core.Workbench.HelpTopicTitles.GetOldTopicTitle(this.GetType().Name)
                );
            }
        }

        #endregion // Windows Form Designer generated code
    }
}
