/*
 * Calls the Export methods that show a progress window directly inside Ui.Run. Progress waits
 * until the window's close button is enabled, records the window's caption, header and log lines,
 * and closes it. Each test then reads back the file: XML ending in a checksum comment, CSV of
 * account properties, per-device counters, or the driver's id list. The last two tests give a
 * wrong extension and an unknown device, and check that no file is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using Fenvevo.Account.Applications.AccountInfoExport;
using Fenvevo.Core.Workbench;
using NUnit.Framework;

namespace NetViewer.Tests
{
    /// <summary>
    /// The exports that other parts of the program call with a progress window.
    /// </summary>
    public class ProgressExportTests
    {
        [Test]
        public void AccountPropertiesOfADeviceGoToXmlWithTheChecksumOfTheDocument()
        {
            string file = Ui.NewFile("properties.xml");
            List<string> window = new List<string>();
            using (Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Run(() => Export.ExportAccountingPropertiesWithProgressBar(new List<string> { "200", "7" }, "d1", false, file,
                    Export.AccountingDataExportType.AccountProperties), Progress(window));
            }

            // The log keeps the given id order, 200 then 7, while the file below sorts the
            // accounts.
            Assert.That(window, Is.EqualTo(new[]
            {
                "Exporting", "Export finished", "Starting export to " + file, "Exported 200", "Exported 7", "Export finished",
            }));
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlElement[] accounts = document.DocumentElement.ChildNodes.Cast<XmlElement>().ToArray();
            Assert.That(document.DocumentElement.Name, Is.EqualTo("DeviceAccountsList_v5_2"));
            Assert.That(accounts.Select(account => account["AccountID"].GetAttribute("value")), Is.EqualTo(new[] { "7", "200" }));
            Assert.That(accounts[0]["AccountName"].GetAttribute("value"), Is.EqualTo("Team \"Seven\""));
            // Property values come from d1's DeviceAccount entries: Reject for CopyTotalR of
            // account 7, and Port 2 for the fax port of account 200.
            Assert.That(accounts[0]["CopyTotalR"].GetAttribute("value"), Is.EqualTo("Reject"));
            Assert.That(accounts[1]["FAXTransmissionPortR"].GetAttribute("value"), Is.EqualTo("Port 2"));

            // The document ends in a comment holding the SHA-1 of everything before it, as
            // upper-case hex without dashes. The test removes the comment, re-saves with
            // XmlDocument.Save and hashes those bytes, so the check relies on the re-save matching
            // the bytes the export hashed.
            XmlComment checksum = (XmlComment)document.LastChild;
            document.RemoveChild(checksum);
            document.Save(file);
            using (SHA1 sha1 = SHA1.Create())
            {
                Assert.That(checksum.Value, Is.EqualTo(BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(file))).Replace("-", "")));
            }
        }

        [Test]
        public void AccountPropertiesGoToCsvWithEachNameInOneField()
        {
            string file = Ui.NewFile("properties.csv");
            // The comma put into a name checks CSV quoting.
            using (Ui.Start(Ui.Printers.Replace("'Sales'", "'Sales, North'"), "Accounts"))
            {
                Ui.Run(() => Export.ExportAccountingPropertiesWithProgressBar(new List<string> { "200", "7" }, "d1", false, file,
                    Export.AccountingDataExportType.AccountProperties), Progress(new List<string>()));
            }

            // Rows keep the given order, 200 then 7. Plain fields stay unquoted, a name with a
            // comma or quote is quoted with quotes doubled, and properties that d1 does not set
            // stay empty.
            Assert.That(File.ReadAllLines(file).Skip(1), Is.EqualTo(new[]
            {
                "200,\"Sales, North\",Counter only,,,,,,,,,Port 2", "7,\"Team \"\"Seven\"\"\",Off,,,Reject,,,,,,Port 1",
            }));
        }

        [Test]
        public void CountersOfAnAccountOnDevicesGoToCsvInTheOrderOfTheDevicesGiven()
        {
            string file = Ui.NewFile("counters.csv");
            List<string> window = new List<string>();
            using (Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Run(() => Export.ExportAccountingInformationWithProgressBar(new List<string> { "d1", "d3" }, "7", true, file,
                    Export.AccountingDataExportType.CounterInformation), Progress(window));
            }

            // Skip(2) drops the caption and header; there is one Exported line per device, so 7
            // appears twice.
            Assert.That(window.Skip(2), Is.EqualTo(new[] { "Starting export to " + file, "Exported 7", "Exported 7", "Export finished" }));
            string[] lines = File.ReadAllLines(file);
            Assert.That(lines[0], Does.StartWith("Model Name,IP Address,Host Name,Account ID,Account Name,Print Total,"));
            // Rows follow the device order given, alpha (d1, 10) before gamma (d3, 40), even
            // though A-100 sorts first by model; fields 2 to 5 are host, id, name and Print Total.
            Assert.That(lines.Skip(1).Select(line => string.Join(",", line.Split(',').Skip(2).Take(4))), Is.EqualTo(new[]
            {
                "\"alpha\",\"7\",\"Team \"\"Seven\"\"\",\"10\"", "\"gamma\",\"7\",\"Team \"\"Seven\"\"\",\"40\"",
            }));
        }

        [Test]
        public void AccountIdListGoesToTheDriversCsvFormat()
        {
            string file = Ui.NewFile("ids.csv");
            List<string> window = new List<string>();
            using (Ui.Start(Ui.Printers, "Accounts"))
            {
                Dictionary<string, string> accounts = new Dictionary<string, string> { { "200", "Sales" }, { "OTHER", "Other" }, { "7", "Seven" } };
                Ui.Run(() => Export.ExportAccountIDListInKXDriverFormatWithProgressBar(accounts, file), Progress(window));
            }

            // OTHER is passed in but gets no Exported line.
            Assert.That(window.Skip(2), Is.EqualTo(new[] { "Starting export to " + file, "Exported 200", "Exported 7", "Export finished" }));
            // Skip(4) passes the fixed lines. The count is 2, and 7 sorts before 200. Each code is
            // described by its dictionary value rather than by the name in the data.
            Assert.That(File.ReadAllLines(file).Skip(4), Is.EqualTo(new[]
            {
                "Management Codes:,2", "Description,Code", "\"'Seven\",\"'7\"", "\"'Sales\",\"'200\"",
            }));
        }

        [Test]
        public void AFileNameWithAnotherExtensionIsRefusedAndNothingIsWritten()
        {
            string file = Ui.NewFile("counters.txt");
            List<string> messages = new List<string>();
            using (Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Run(() => Export.ExportAccountingInformationWithProgressBar(new List<string> { "d1" }, "7", true, file,
                    Export.AccountingDataExportType.CounterInformation), Ui.MessageBox(messages));
            }

            // The refusal comes as a message box instead of a progress window.
            Assert.That(messages, Is.EqualTo(new[] { "The file name must end in .xml or .csv." }));
            Assert.That(File.Exists(file), Is.False);
        }

        [Test]
        public void AFailingExportSaysSoInTheWindowAndLetsItBeClosed()
        {
            string file = Ui.NewFile("properties.xml");
            List<string> window = new List<string>();
            using (Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Run(() => Export.ExportAccountingPropertiesWithProgressBar(new List<string> { "7" }, "no such device", false, file,
                    Export.AccountingDataExportType.AccountProperties), Progress(window));
            }

            // The header turns to Export failed, and the lines carrying the error icon show as "!
            // ".
            Assert.That(window, Is.EqualTo(new[]
            {
                "Exporting", "Export failed", "Starting export to " + file, "! Unhandled exception", "! Export failed",
            }));
            Assert.That(File.Exists(file), Is.False);
        }

        /// <summary>
        /// Waits until the progress window can be closed, notes its caption, header and lines ("! " before an error),
        /// and closes it.
        /// </summary>
        private static Func<Form, bool> Progress(List<string> window)
        {
            return form =>
            {
                // Single throws unless the window has exactly one button, one label and one list
                // view.
                Button close = form.Controls.OfType<Button>().Single();
                if (!close.Enabled)
                {
                    // Returning false makes Ui.Run call this handler again on its next tick.
                    return false;
                }
                window.Add(form.Text);
                window.Add(form.Controls.OfType<Label>().Single().Text);
                window.AddRange(form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                    .Select(line => (line.ImageIndex == 1 ? "! " : "") + line.Text));
                // Returning true after the click lets Ui.Run move on to the next handler.
                close.PerformClick();
                return true;
            };
        }
    }
}
