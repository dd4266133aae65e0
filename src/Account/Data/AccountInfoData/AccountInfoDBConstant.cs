namespace Fenvevo.Account.Data.AccountInfoData
{
    public static class AccountInfoDBConstant
    {
        public const string ACCOUNT_ID = "ACCOUNT_ID";
        public const string DEVICE_ID = "DEVICE_ID";
        public const string DEVICE_STATUS = "DEVICE_STATUS";
        public const string DISPLAY_NAME = "DISPLAY_NAME";
        public const string ACCOUNT_STATUS_INT = "ACCOUNT_STATUS_INT";

        private static readonly string[] accountStatuses = { "AccountNormal", "AccountWarning", "AccountExceeded" };

        /// <summary>
        /// The status of an account (0 normal, 1 near its limits, 2 past a limit); another number throws.
        /// </summary>
        public static string GetAccountStatusByInt(int status)
        {
            return accountStatuses[status];
        }
    }
}
