// Stand-in for the network printers whose counters the program collects, which are not here.
// It reads what they would report from an XML data file (see README.md) and hands it to the two memory
// databases at start, and again whenever the file changes.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvevo.Account.Data.AccountInfoData;
using Fenvevo.Device.Data.DeviceInfoData;

namespace Stubs.Printers
{
    public static class PrinterStandIn
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("fenvevo.log");
        private static readonly object loading = new object();
        private static FileSystemWatcher watcher;

        /// <summary>
        /// Loads the data file, then watches it and loads it again whenever it changes.
        /// </summary>
        public static void Start(string dataFile)
        {
            string path = Path.GetFullPath(dataFile);
            Load(path);

            if (watcher != null)
            {
                watcher.Dispose();
            }
            watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
            watcher.Changed += (sender, e) => Reload(path);
            watcher.Created += (sender, e) => Reload(path);
            watcher.Renamed += (sender, e) => Reload(path);
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Hands the accounts, the devices with their properties, their counters per account and the accounts set
        /// on them to DeviceInfoMemoryDB and AccountInfoMemoryDB.
        /// </summary>
        public static void Load(string path)
        {
            lock (loading)
            {
                XElement printers = XElement.Load(path);
                AccountInfoDataSet data = new AccountInfoDataSet();
                Dictionary<string, string> names = new Dictionary<string, string>();
                foreach (XElement account in printers.Elements("Account"))
                {
                    DataRow row = AddRow(data.ACCOUNTS, account);
                    names[(string)row[AccountInfoDBConstant.ACCOUNT_ID]] = Convert.ToString(row["ACCOUNT_NAME"]);
                }

                List<IDictionary<string, string>> devices = new List<IDictionary<string, string>>();
                Dictionary<string, DeviceAccountObject> deviceAccounts = new Dictionary<string, DeviceAccountObject>();
                foreach (XElement device in printers.Elements("Device"))
                {
                    string deviceId = (string)device.Attribute(AccountInfoDBConstant.DEVICE_ID);
                    devices.Add(device.Attributes().ToDictionary(attribute => attribute.Name.LocalName, attribute => attribute.Value));

                    foreach (XElement counters in device.Elements("Counters"))
                    {
                        DataRow row = AddRow(data.ACC_COUNTERS, counters);
                        row[AccountInfoDBConstant.DEVICE_ID] = deviceId;
                        row["ACCOUNT_NAME"] = names[(string)row[AccountInfoDBConstant.ACCOUNT_ID]];
                    }

                    DeviceAccountObject accounts = new DeviceAccountObject();
                    foreach (XElement setting in device.Elements("DeviceAccount"))
                    {
                        Account account = new Account();
                        foreach (XAttribute attribute in setting.Attributes())
                        {
                            typeof(Account).GetProperty(attribute.Name.LocalName).SetValue(account, attribute.Value);
                        }
                        account.AccountName = names[account.AccountID];
                        accounts.AccountsCounters.Add(account);
                    }
                    deviceAccounts[deviceId] = accounts;
                }

                DeviceInfoMemoryDB.Load(devices);
                AccountInfoMemoryDB.Load(data, deviceAccounts);
            }
        }

        private static void Reload(string path)
        {
            try
            {
                Load(path);
            }
            catch (Exception ex)
            {
                // a file in the middle of being written: the next change loads it
                logger.Debug("PrinterStandIn.Reload(" + path + ")", ex);
            }
        }

        private static DataRow AddRow(DataTable table, XElement element)
        {
            DataRow row = table.NewRow();
            foreach (XAttribute attribute in element.Attributes())
            {
                row[attribute.Name.LocalName] = attribute.Value;
            }
            table.Rows.Add(row);
            return row;
        }
    }
}
