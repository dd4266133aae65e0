/*
 * Checks that, started without a data file, the program loads its sample, and that AccountInfo's
 * ids follow the selected quick view.
 */
using System.Linq;
using Fenvevo.Account.Applications.AccountInfo;
using Fenvevo.Core.Workbench;
using NUnit.Framework;

namespace NetViewer.Tests
{
    public class StartTests
    {
        [Test]
        public void StartLoadsTheSampleAndItsViewsListTheAccountsAndTheDevices()
        {
            using (WorkbenchForm workbench = Ui.Start(null, "Accounts"))
            {
                Assert.That(AccountInfo.Instance.AllIds, Is.EqualTo(new[] { "20", "100", "101", "OTHER" }));
                Assert.That(AccountInfo.Instance.ViewingAccountsList.Count, Is.EqualTo(4));

                // Selecting the sibling node switches to the devices view, and AllIds then lists
                // device ids.
                workbench.Controls.OfType<System.Windows.Forms.TreeView>().Single().SelectedNode =
                    workbench.SelectedQVNode.Parent.Nodes[1];
                Assert.That(workbench.ActiveManagerView.ViewId, Is.EqualTo("Account|AccountInfo_MV_Accounting_Devices"));
                Assert.That(AccountInfo.Instance.AllIds, Is.EqualTo(new[] { "dev-1", "dev-2", "dev-3" }));
            }
        }
    }
}
