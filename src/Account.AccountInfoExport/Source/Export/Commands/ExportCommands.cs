/*
 * Menu commands that each forward one action: five call the shared Export.Instance and two open a
 * CounterSummary. None keeps state between runs, so Run can be called repeatedly in any order. The
 * export commands differ only in the method they call and the argument they pass. The two summary
 * commands build the same dialog type, told apart by an AccountType value.
 */
using Fenvevo.Core.Workbench;
using MenuItem = System.Windows.Forms.MenuItem;

namespace Fenvevo.Account.Applications.AccountInfoExport.Commands
{
    #region Export View Command

    public class ExportViewCommand : AbstractKMMenuCommand
	{
		public override void Run()
		{
			// This passes false where ExportListCommand passes true, and that flag is the only
			// difference between the two commands.
			Export.Instance.ExportCurrentView(false);
		}
	}

	#endregion

	#region Export List Command

	public class ExportListCommand : AbstractKMMenuCommand
	{
		public override void Run()
		{
			Export.Instance.ExportCurrentView(true);
		}

	}
	#endregion

	#region Export Account ID List Command

	public class ExportAccountAccountIDsCommand : AbstractKMMenuCommand
	{
		public override void Run()
		{
			Export.Instance.ExportAccountIDList();
		}

	}
	#endregion

	#region Export Account Counters Command

	public class ExportAccountCountersCommand : AbstractKMMenuCommand
	{
		public override void Run()
		{
			Export.Instance.ExportAccountingInformation(Export.AccountingDataExportType.CounterInformation);
		}

	}
	#endregion

	#region Export Account Information Command

	public class ExportAccountInformationCommand : AbstractKMMenuCommand
	{
		public override void Run()
		{
			Export.Instance.ExportAccountingInformation(Export.AccountingDataExportType.AccountingInformation);
		}

	}
	#endregion

	#region SumDevicesCommand

	public sealed class SumDevicesCommand : AbstractKMMenuCommand
	{

		public override void Run()
		{
			// A new dialog is built on each Run, so no summary state carries over from an earlier
			// one.
			CounterSummary.CounterSummary sum = new CounterSummary.CounterSummary(Fenvevo.Account.Applications.AccountInfo.AccountType.Device);
			sum.ShowDialog();
		}

	}
	#endregion

	#region SumAccountsCommand

	public sealed class SumAccountsCommand : AbstractKMMenuCommand
	{

		public override void Run()
		{
			CounterSummary.CounterSummary sum = new CounterSummary.CounterSummary(Fenvevo.Account.Applications.AccountInfo.AccountType.Account);
			sum.ShowDialog();
		}

	}
	#endregion
}
