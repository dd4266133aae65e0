/*
 * Drives the counter summary through the main window: each test starts the workbench on the
 * printer data set and a quick view, clicks Sum Accounts or Sum Devices, and checks the summary
 * form in a callback that returns true once its checks are done. The expected rows follow
 * AccountInfo's rules: the total row comes first, account ids sort as numbers with non-numeric ids
 * after them, and a Custom view keeps only the ids it lists. The private helpers read grid columns
 * as strings and raise header clicks and device updates the way the form would receive them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Fenvevo.Account.Applications.AccountInfo;
using Fenvevo.Core.Services.Messaging;
using Fenvevo.Core.Workbench;
using Fenvevo.Device.Data.DeviceInfoData;
using NUnit.Framework;

namespace NetViewer.Tests
{
    /// <summary>
    /// Sum Accounts and Sum Devices: the counter summaries of the selected quick view.
    /// </summary>
    public class CounterSummaryTests
    {
        [Test]
        public void SumAccountsShowsTheAccountsOfTheViewUnderATotalRow()
        {
            // Ids 7, 30, 200, OTHER are in GenerateSortingValueByAccountID order: 7 < 30 < 200 as
            // numbers, and OTHER maps to long.MaxValue; the total 129 is 70+3+55+1.
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    Assert.That(summary.Text, Is.EqualTo("Counter Summary - Accounts (Accounts)"));
                    DataGridView grid = Grid(summary);
                    Assert.That(Column(grid, "ACCOUNT_ID"), Is.EqualTo(new[] { "Total", "7", "30", "200", "OTHER" }));
                    Assert.That(Column(grid, "PRINT_TOTAL"), Is.EqualTo(new[] { "129", "70", "3", "55", "1" }));
                    // The cell holds the raw seconds; 90061 is 25h 1m 1s, which
                    // GetFormatedDataStringAlternative would render as 025h01m01s.
                    Assert.That(Column(grid, "FAX_TRANSMISSION_TIME")[0], Is.EqualTo("90061"));
                    Assert.That(grid.Columns["PRINT_TOTAL"].HeaderText, Is.EqualTo("Print Total"));
                    Assert.That(grid.Columns["ACCOUNT_STATUS"].Visible, Is.False);
                    // Four accounts, because the total row is not counted.
                    Assert.That(Ui.Find<Label>(summary, "lblAccountsAllowed").Text, Is.EqualTo("1 of 4 accounts selected"));
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void SumDevicesLeavesTheFaxScansOfADeviceWithoutFaxOutOfTheTotal()
        {
            // Total 129 is 16+23+90; for SCAN_FAX Beta is blank and the total 3 is only 2+1.
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounting Devices"))
            {
                Ui.Click(workbench, "Sum Devices...", summary =>
                {
                    Assert.That(summary.Text, Is.EqualTo("Counter Summary - Accounting Devices (Accounting Devices)"));
                    DataGridView grid = Grid(summary);
                    Assert.That(Column(grid, "DISPLAY_NAME"), Is.EqualTo(new[] { "Total", "Alpha", "Beta", "Gamma" }));
                    Assert.That(Column(grid, "PRINT_TOTAL"), Is.EqualTo(new[] { "129", "16", "23", "90" }));
                    Assert.That(Column(grid, "SCAN_FAX"), Is.EqualTo(new[] { "3", "2", "", "1" }));
                    // COLOR_MONO is one of AccountInfo's localized columns, so the grid shows the
                    // localized text; the total row has no value there.
                    Assert.That(Column(grid, "COLOR_MONO"), Is.EqualTo(new[] { "", "Color", "Monochrome", "Color" }));
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void ACustomViewSumsOnlyTheAccountsItLists()
        {
            // Accounts lists 30, 200 and Total; ShowView turns this into ACCOUNT_ID IN
            // ('30','200','Total'), and because no account has the id Total, only 30 and 200
            // remain.
            const string quickViews = @"<QuickViews>
  <QuickView ViewName='Some' ViewType='Custom' ManagerView='Account|AccountInfo_MV_Accounts' Accounts='30;200;Total'
             Columns='ACCOUNT_ID;ACCOUNT_NAME;PRINT_TOTAL' SortColumn='ACCOUNT_ID' Ascending='true' />
</QuickViews>";
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Some", quickViews))
            {
                Assert.That(AccountInfo.Instance.AllIds, Is.EqualTo(new[] { "30", "200" }));
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    Assert.That(Column(Grid(summary), "ACCOUNT_ID"), Is.EqualTo(new[] { "Total", "30", "200" }));
                    // The total is 3+55=58, so the summary sums only the filtered rows.
                    Assert.That(Column(Grid(summary), "PRINT_TOTAL"), Is.EqualTo(new[] { "58", "3", "55" }));
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void AClickOnAHeaderSortsByItAndASecondReversesWithTheTotalRowFirst()
        {
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    DataGridView grid = Grid(summary);
                    // Ascending print totals 1, 3, 55, 70 give OTHER, 30, 200, 7; the second click
                    // reverses them, while the total row stays at index 0 both times.
                    ClickHeader(grid, "PRINT_TOTAL");
                    Assert.That(Column(grid, "ACCOUNT_ID"), Is.EqualTo(new[] { "Total", "OTHER", "30", "200", "7" }));
                    ClickHeader(grid, "PRINT_TOTAL");
                    Assert.That(Column(grid, "ACCOUNT_ID"), Is.EqualTo(new[] { "Total", "7", "200", "30", "OTHER" }));
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void TheTotalRowCannotBeSelectedAndExportNeedsASelection()
        {
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    DataGridView grid = Grid(summary);
                    Button export = Ui.Find<Button>(summary, "btExport");
                    // With no row selected, export is disabled and the label counts 0.
                    grid.ClearSelection();
                    Assert.That(export.Enabled, Is.False);
                    Assert.That(Ui.Find<Label>(summary, "lblAccountsAllowed").Text, Is.EqualTo("0 of 4 accounts selected"));
                    // Row 0 is the total row, and it drops the selection at once.
                    grid.Rows[0].Selected = true;
                    Assert.That(grid.Rows[0].Selected, Is.False);
                    // Row 2 is account 30, and one selected account is enough to enable export.
                    grid.Rows[2].Selected = true;
                    Assert.That(export.Enabled, Is.True);
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void ExportWritesTheSelectedAccountsInAccountIdOrder()
        {
            string file = Ui.NewFile("summary.csv");
            List<string> types = new List<string>();
            List<string> messages = new List<string>();
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    DataGridView grid = Grid(summary);
                    grid.ClearSelection();
                    // Selects 200 before 7, so the expected file order (7, then 200) comes from
                    // the account ids and not from the order of selection.
                    grid.Rows[3].Selected = true;
                    grid.Rows[1].Selected = true;
                    // Posted with BeginInvoke, so the export click and Close run after this
                    // callback has returned.
                    summary.BeginInvoke((MethodInvoker)delegate
                    {
                        Ui.Find<Button>(summary, "btExport").PerformClick();
                        summary.Close();
                    });
                    return true;
                }, Ui.SaveAs(file, 0, types), Ui.MessageBox(messages));
            }

            // The two file types are offered in this order, and index 0 (csv) is the one chosen.
            Assert.That(types, Is.EqualTo(new[] { "Comma delimited file (*.csv)", "Extensible Mark-up Language (*.xml)" }));
            Assert.That(messages, Is.EqualTo(new[] { "***Data has successfully been exported to: {0}***" }));
            string[] lines = File.ReadAllLines(file);
            Assert.That(lines[0], Does.StartWith("Account ID,Account Name,Print Total,"));
            // Each exported value is quoted, so the first field of each line is "7" with its
            // quotes.
            Assert.That(lines.Skip(1).Select(line => line.Split(',')[0]), Is.EqualTo(new[] { "\"7\"", "\"200\"" }));
        }

        [Test]
        public void AnOpenSummaryShowsTheNewCountersWhenTheDataFileChanges()
        {
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounting Devices"))
            {
                // The callback can run more than once, because it returns false until the grid
                // shows the new total; this flag makes sure the file is written only once.
                bool written = false;
                Ui.Click(workbench, "Sum Devices...", summary =>
                {
                    if (!written)
                    {
                        // Raises one device's print total from 10 to 1010, so the expected total
                        // 129 becomes 1129 and Alpha's 16 becomes 1016.
                        File.WriteAllText(Ui.DataFile, Ui.Printers.Replace("PRINT_TOTAL='10'", "PRINT_TOTAL='1010'"));
                        written = true;
                    }
                    if (Column(Grid(summary), "PRINT_TOTAL")[0] != "1129")
                    {
                        return false;
                    }
                    Assert.That(Column(Grid(summary), "PRINT_TOTAL"), Is.EqualTo(new[] { "1129", "1016", "23", "90" }));
                    summary.Close();
                    return true;
                });
                // The main list must also reload. It compares with 1016m because the column holds
                // a decimal, and a boxed decimal does not equal an int 1016.
                Ui.WaitFor(() => AccountInfo.Instance.ViewingAccountsList.Count == 3
                    && ((DataRowView)AccountInfo.Instance.ViewingAccountsList[0])["PRINT_TOTAL"].Equals(1016m));
            }
        }

        [Test]
        public void ADeviceUpdateRefreshesTheSummaryOnlyWhenItTouchesAShownProperty()
        {
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounting Devices"))
            {
                Ui.Click(workbench, "Sum Devices...", summary =>
                {
                    BindingSource rows = (BindingSource)Ui.Field(summary, "counterSummaryBS");
                    object shown = rows.DataSource;
                    // Neither update replaces the data source: the first changes SUPPORT_FAX, and
                    // the second names a device that is not in the list.
                    RaiseDeviceUpdate("d1", DeviceInfoDBConstant.SUPPORT_FAX);
                    RaiseDeviceUpdate("unknown", DeviceInfoDBConstant.DISPLAY_NAME);
                    Assert.That(rows.DataSource, Is.SameAs(shown));
                    // A DISPLAY_NAME change on d1 rebinds the grid, so d1 is a device of the view
                    // and DISPLAY_NAME is a shown column.
                    RaiseDeviceUpdate("d1", DeviceInfoDBConstant.DISPLAY_NAME);
                    Assert.That(rows.DataSource, Is.Not.SameAs(shown));
                    summary.Close();
                    return true;
                });
            }
        }

        [Test]
        public void F1AsksForTheCounterSummaryTopic()
        {
            using (WorkbenchForm workbench = Ui.Start(Ui.Printers, "Accounts"))
            {
                // Passes as long as the lookup does not throw: HelpTopicTitles indexes its
                // dictionaries directly, so a window name with no entry would throw
                // KeyNotFoundException.
                Ui.Click(workbench, "Sum Accounts...", summary =>
                {
                    // Mono's Help.ShowHelp for a topic does nothing: what can fail here is finding the topic
                    typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(summary, new object[] { new HelpEventArgs(Point.Empty) });
                    summary.Close();
                    return true;
                });
            }
        }

        private static DataGridView Grid(Form summary)
        {
            return Ui.Find<DataGridView>(summary, "dGVCounterSummary");
        }

        private static string[] Column(DataGridView grid, string column)
        {
            // Convert.ToString turns null and DBNull into "", which is why blank cells compare as
            // empty strings.
            return grid.Rows.Cast<DataGridViewRow>().Select(row => Convert.ToString(row.Cells[column].Value)).ToArray();
        }

        private static void ClickHeader(DataGridView grid, string column)
        {
            // Calls the protected handler that a header click reaches. Row index -1 is the header
            // row, and the mouse arguments describe one left click.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[]
                {
                    new DataGridViewCellMouseEventArgs(grid.Columns[column].Index, -1, 0, 0,
                        new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)),
                });
        }

        private static void RaiseDeviceUpdate(string deviceId, string column)
        {
            // The key is the property name, not the column: DISPLAY_NAME becomes DisplayName and
            // SUPPORT_FAX becomes SupportFax.
            Hashtable changed = new Hashtable { { DeviceInfoDBConstant.GetPropertyName(column), "new" } };
            // The changed properties travel as an ObjectEntry under DeviceInfoDataNewValue, with
            // the update-device event id of DeviceInfoMemoryDB.
            EventManagerFactory.GetEventManager().RaiseEvent(null, new GlobalEventArgs(
                DeviceInfoMemoryDB.EVENT_DEVICE_INFO_DATA_UPDATE_DEVICE,
                new Hashtable { { "DeviceInfoDataNewValue", new ObjectEntry(deviceId, changed) } }));
        }
    }
}
