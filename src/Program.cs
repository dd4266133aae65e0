using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Fenvevo.Core.Workbench;
using ICSharpCode.Core;
using Stubs.Printers;

namespace Fenvevo
{
    public static class Program
    {
        /// <summary>
        /// NetViewer.exe [data file]: opens the main window on what the printers report in the data file
        /// (else Data/SamplePrinters.xml).
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(Start(args));
        }

        /// <summary>
        /// Registers the string resources, loads the data file and creates the main window.
        /// </summary>
        public static WorkbenchForm Start(string[] args)
        {
            string dataFolder = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "Data");
            ResourceService.RegisterStrings(Account.Applications.AccountInfoExport.Resources.StringResources.ResourceManager);
            ResourceService.RegisterStrings(new ResourceManager("Fenvevo.Core.Workbench.Resources.StringResources", typeof(Program).Assembly));
            PrinterStandIn.Start(args.Length > 0 ? args[0] : Path.Combine(dataFolder, "SamplePrinters.xml"));
            return new WorkbenchForm(Path.Combine(dataFolder, "QuickViews.xml"));
        }
    }
}
