/*
 * Checks the File menu exports against the data in Ui.Printers. Each test starts the program on
 * that data, selects a quick view, clicks one export item, and lets Ui.Click answer the save
 * dialog and then the message box. The saved file is read back as SpreadsheetML or CSV lines and
 * compared cell by cell. The data puts quotes, markup characters, blank counters, summed totals
 * and address sorting into the output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvevo.Account.Applications.AccountInfoExport;
using Fenvevo.Core.Workbench;
using NUnit.Framework;

namespace NetViewer.Tests
{
    /// <summary>
    /// The File menu's exports of the selected quick view.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// These are the labels of the save dialog's file types; SaveAs picks by position, so index
        /// 0 means XML only where XML is listed first.
        /// </summary>
        private const string Xml = "Extensible Mark-up Language (*.xml)";
        private const string Csv = "Comma delimited file (*.csv)";
        /// <summary>
        /// The message box text is compared as it stands after each export that succeeds.
        /// </summary>
        private const string Success = "***Data has successfully been exported to: {0}***";

        [Test]
        public void ExportViewWritesTheRowsAndColumnsOfTheViewToExcelXml()
        {
            string file = Ui.NewFile("view.xml");
            List<string> types = new List<string>();
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                // Handlers run in order: the save dialog opens first, then the confirmation box,
                // and the types list records what the dialog offered.
                Ui.Click(workbench, "Export View...", Ui.SaveAs(file, 0, types), Ui.MessageBox(messages));
            }

            Assert.That(types, Is.EqualTo(new[] { Xml, Csv }));
            Assert.That(messages, Is.EqualTo(new[] { Success }));
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            XElement sheet = XDocument.Load(file).Root.Element(ss + "Worksheet");
            Assert.That((string)sheet.Attribute(ss + "Name"), Is.EqualTo("Accounts"));
            string[][] rows = sheet.Descendants(ss + "Row")
                .Select(row => row.Elements(ss + "Cell").Select(cell => cell.Value).ToArray()).ToArray();
            Assert.That(rows[0], Is.EqualTo(new[]
            {
                "Account ID", "Account Name", "Print Total", "Print Full Color", "Print Monochrome", "Copy Total",
                "Scan Total", "Scan (Fax)", "Fax Transmission Time",
            }));
            // There is one row per account, in the order of the data file, OTHER included.
            Assert.That(rows.Skip(1).Select(row => row[0]), Is.EqualTo(new[] { "7", "30", "200", "OTHER" }));
            // Totals are summed over the devices: Print Total 70 is 10 + 20 + 40 from d1, d2 and
            // d3, Scan (Fax) 6 is 2 + 4, and 90061 s of fax time is 25 h 1 m 1 s; counters that no
            // device reports stay empty.
            Assert.That(rows[1], Is.EqualTo(new[] { "7", "Team \"Seven\"", "70", "", "", "", "", "6", "025h01m01s" }));
            // Reading the cell values decodes the XML escaping, so the name comes back as the data
            // file gave it.
            Assert.That(rows[2].Take(3), Is.EqualTo(new[] { "30", "A&B <x>", "3" }));
        }

        [Test]
        public void ExportListWritesEveryColumnOfTheListToCsv()
        {
            string file = Ui.NewFile("list.csv");
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Export List...", Ui.SaveAs(file, 1), Ui.MessageBox(messages));
            }

            Assert.That(messages, Is.EqualTo(new[] { Success }));
            string[] lines = File.ReadAllLines(file);
            Assert.That(lines[0], Does.StartWith("Account ID,Account Name,Status,Print Total,Copy Total,Scan Total,Print Full Color,"));
            // Splitting the header on commas gives its column count, 35.
            Assert.That(lines[0].Split(',').Length, Is.EqualTo(35));
            // Each data field is quoted with inner quotes doubled; Status comes from
            // ACCOUNT_STATUS_INT, where 0 gives Normal and 2 gives Limit exceeded.
            Assert.That(lines[1], Does.StartWith("\"7\",\"Team \"\"Seven\"\"\",\"Normal\",\"70\",\"\","));
            Assert.That(lines[1], Does.Contain(",\"025h01m01s\","));
            Assert.That(lines[2], Does.StartWith("\"30\",\"A&B <x>\",\"Limit exceeded\",\"3\","));
            // The file holds a header plus one line per account: 1 + 4.
            Assert.That(lines.Length, Is.EqualTo(5));
        }

        [Test]
        public void ExportAccountIdsWritesTheAccountsOnTheDevicesOfTheViewInTheDriversFormat()
        {
            string file = Ui.NewFile("ids.csv");
            List<string> types = new List<string>();
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounting Devices"))
            {
                // The file starts with fixed lines and a Management Codes line whose number, 3,
                // counts the code lines below it; each description and code is quoted and led by
                // an apostrophe.
                Ui.Click(workbench, "Export Accounts IDs", Ui.SaveAs(file, 0, types), Ui.MessageBox(messages));
            }

            Assert.That(types, Is.EqualTo(new[] { Csv }));
            Assert.That(messages, Is.EqualTo(new[] { Success }));
            // OTHER is left out; the ids in natural order
            Assert.That(File.ReadAllLines(file), Is.EqualTo(new[]
            {
                "JALROVIK Net Viewer,", "5.2.0", "", "", "Management Codes:,3", "Description,Code",
                "\"'Team \"\"Seven\"\"\",\"'7\"", "\"'A&B <x>\",\"'30\"", "\"'Sales\",\"'200\"",
            }));
        }

        [Test]
        public void ExportCounterInformationWritesARowPerAccountAndDeviceSortedByAccountModelAndAddress()
        {
            string file = Ui.NewFile("counters.csv");
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Export Counter Information", Ui.SaveAs(file, 1), Ui.MessageBox(messages));
            }

            Assert.That(messages, Is.EqualTo(new[] { Success }));
            string[] lines = File.ReadAllLines(file);
            Assert.That(lines[0].Split(',').Length, Is.EqualTo(Export.ExportCounterInformation.Length));
            Assert.That(lines[0], Does.StartWith("Model Name,IP Address,Host Name,Account ID,Account Name,Print Total,"));
            Assert.That(lines.Skip(1).Select(line => string.Join(",", line.Split(',').Take(4))), Is.EqualTo(new[]
            {
                "\"A-100\",\"192.0.2.5\",\"gamma\",\"7\"",
                "\"M-200\",\"192.0.2.3\",\"beta\",\"7\"",
                "\"M-200\",\"192.0.2.20\",\"alpha\",\"7\"",
                "\"M-200\",\"192.0.2.3\",\"beta\",\"30\"",
                "\"A-100\",\"192.0.2.5\",\"gamma\",\"200\"",
                "\"M-200\",\"192.0.2.20\",\"alpha\",\"200\"",
                "\"M-200\",\"192.0.2.20\",\"alpha\",\"OTHER\"",
            }));
            // Counts are per device here: alpha's row for account 7 holds its own Print Total, 10.
            Assert.That(lines[3], Does.StartWith("\"M-200\",\"192.0.2.20\",\"alpha\",\"7\",\"Team \"\"Seven\"\"\",\"10\","));
        }

        [Test]
        public void ExportAccountInformationWritesARowPerAccountAndDeviceOfTheDevicesToExcelXml()
        {
            string file = Ui.NewFile("accounts.xml");
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounting Devices"))
            {
                Ui.Click(workbench, "Export Account information", Ui.SaveAs(file, 0), Ui.MessageBox(messages));
            }

            Assert.That(messages, Is.EqualTo(new[] { Success }));
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            string[][] rows = XDocument.Load(file).Descendants(ss + "Row")
                .Select(row => row.Elements(ss + "Cell").Select(cell => cell.Value).ToArray()).ToArray();
            Assert.That(rows[0].Length, Is.EqualTo(Export.ExportAccountInformation.Length));
            Assert.That(rows[0].Take(6), Is.EqualTo(new[] { "Model Name", "IP Address", "Host Name", "Account ID", "Account Name", "Print Total" }));
            // The order is the same as in the counter CSV, shown as id@host.
            Assert.That(rows.Skip(1).Select(row => row[3] + "@" + row[2]), Is.EqualTo(new[]
            {
                "7@gamma", "7@beta", "7@alpha", "30@beta", "200@gamma", "200@alpha", "OTHER@alpha",
            }));
            Assert.That(rows[4].Skip(1).Take(5), Is.EqualTo(new[] { "192.0.2.3", "beta", "30", "A&B <x>", "3" }));
            // rows[3] is account 7 on alpha, whose 90061 s of fax time fills the second-to-last
            // column.
            Assert.That(rows[3][rows[3].Length - 2], Is.EqualTo("025h01m01s"));
        }

        [Test]
        public void AFileThatCannotBeWrittenEndsInTheWriteAccessMessage()
        {
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                // No file can be written at this path, so the write-access text is the only
                // message and no success follows.
                Ui.Click(workbench, "Export View...", Ui.SaveAs("/proc/view.csv", 1), Ui.MessageBox(messages));
            }

            Assert.That(messages, Is.EqualTo(new[] { "Write access denied to directory {0}" }));
        }
    }
}
