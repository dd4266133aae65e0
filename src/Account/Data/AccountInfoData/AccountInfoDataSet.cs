/*
 * Builds the in-memory schema of the accounting data: a plain ACCOUNTS table and a typed
 * ACC_COUNTERS table with one decimal column per entry of CounterColumns. The typed table
 * overrides the DataTable factory hooks, so its clones and new rows keep their typed classes.
 * AccountInfoMemoryDB depends on this when it clones ACC_COUNTERS to build filtered result tables.
 */
using System;
using System.Data;

namespace Fenvevo.Account.Data.AccountInfoData
{
    /// <summary>
    /// The accounting data: the accounts (ACCOUNTS) and the counters of each account on each device (ACC_COUNTERS).
    /// </summary>
    public class AccountInfoDataSet : DataSet
    {
        /// <summary>
        /// The counters of ACC_COUNTERS, which the lists of accounts and devices sum up.
        /// </summary>
        public static readonly string[] CounterColumns =
        {
            "PRINT_TOTAL", "COPY_TOTAL", "SCAN_TOTAL",
            "PRINT_FULLCOLOR", "PRINT_FULLCOLOR_LEVEL1", "PRINT_FULLCOLOR_LEVEL2", "PRINT_FULLCOLOR_LEVEL3",
            "PRINT_SINGLECOLOR", "PRINT_MONOCOLOR",
            "COPY_FULLCOLOR", "COPY_FULLCOLOR_LEVEL1", "COPY_FULLCOLOR_LEVEL2", "COPY_FULLCOLOR_LEVEL3",
            "COPY_SINGLECOLOR", "COPY_MONOCOLOR",
            "FAX_RECEIVE", "SCAN_COPY", "SCAN_FAX", "SCAN_OTHER",
            "FAX_TRANSMISSION_PAGES", "FAX_TRANSMISSION_TIME",
            "PS_1", "PS_2", "PS_3", "PS_4", "PS_5", "PS_OTHER",
            "DUPLEX_1_SIDED", "DUPLEX_2_SIDED",
            "COMBINE_2_IN_1", "COMBINE_4_IN_1", "COMBINE_NONE",
        };

        public AccountInfoDataSet()
        {
            DataTable accounts = Tables.Add("ACCOUNTS");
            // The id is the key that AccountInfoMemoryDB uses to match ACC_COUNTERS rows to
            // accounts, so adding a row without one throws NoNullAllowedException.
            accounts.Columns.Add(AccountInfoDBConstant.ACCOUNT_ID, typeof(string)).AllowDBNull = false;
            accounts.Columns.Add("ACCOUNT_NAME", typeof(string));
            accounts.Columns.Add(AccountInfoDBConstant.ACCOUNT_STATUS_INT, typeof(decimal));
            Tables.Add(new ACC_COUNTERSDataTable());
        }

        public DataTable ACCOUNTS
        {
            get { return Tables["ACCOUNTS"]; }
        }

        public ACC_COUNTERSDataTable ACC_COUNTERS
        {
            get { return (ACC_COUNTERSDataTable)Tables["ACC_COUNTERS"]; }
        }

        public class ACC_COUNTERSDataTable : DataTable
        {
            public ACC_COUNTERSDataTable() : base("ACC_COUNTERS")
            {
                Columns.Add(AccountInfoDBConstant.DEVICE_ID, typeof(string));
                Columns.Add(AccountInfoDBConstant.ACCOUNT_ID, typeof(string));
                Columns.Add("ACCOUNT_NAME", typeof(string));
                // The counters are added in CounterColumns order, which is also the loop order
                // AccountInfoMemoryDB uses when it adds them to its summary tables.
                foreach (string counter in CounterColumns)
                {
                    Columns.Add(counter, typeof(decimal));
                }
                Columns.Add("UPDATED", typeof(DateTime));
            }

            /// <summary>
            /// Clone and Copy call this to create the empty table, so without it a clone of
            /// ACC_COUNTERS would be a plain DataTable rather than an ACC_COUNTERSDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new ACC_COUNTERSDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(ACC_COUNTERSRow);
            }

            /// <summary>
            /// Together with GetRowType, this makes NewRow and filled rows ACC_COUNTERSRow
            /// instances, so casting a row reaches its ACCOUNT_ID accessor.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ACC_COUNTERSRow(builder);
            }
        }

        public class ACC_COUNTERSRow : DataRow
        {
            internal ACC_COUNTERSRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ACCOUNT_ID
            {
                get { return (string)this[AccountInfoDBConstant.ACCOUNT_ID]; }
            }
        }
    }
}
