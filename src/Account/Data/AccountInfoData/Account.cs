using System.Collections.Generic;

namespace Fenvevo.Account.Data.AccountInfoData
{
    /// <summary>
    /// An account as it is set on one device: its name and the restrictions (...R) of each of its counters.
    /// </summary>
    public class Account
    {
        public string AccountID { get; set; }
        public string AccountName { get; set; }
        public string AccountSubName { get; set; }
        public string PrintTotalR { get; set; }
        public string PrintFullColorR { get; set; }
        public string PrintSingleColorR { get; set; }
        public string CopyTotalR { get; set; }
        public string CopyFullColorR { get; set; }
        public string CopySinglecolorR { get; set; }
        public string ScanTotalR { get; set; }
        public string ScanOtherR { get; set; }
        public string FAXTransmissionR { get; set; }
        public string FAXTransmissionPortR { get; set; }
    }

    /// <summary>
    /// The accounts set on one device.
    /// </summary>
    public class DeviceAccountObject
    {
        public List<Account> AccountsCounters { get; } = new List<Account>();
    }
}
