/*
 * Builds the main window: a tree of quick views read from an XML file, a read-only grid bound to
 * the accounting list, and a File menu of export and sum commands. Selecting a node hands its
 * QuickView to AccountInfo, and the rebuilt list becomes the grid's data source. An
 * accounting-data event redraws the selected view on the UI thread, and that handler is removed
 * when the window is disposed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Fenvevo.Account.Applications.AccountInfoExport.Commands;
using Fenvevo.Account.Data.AccountInfoData;
using Fenvevo.Core.Services.Configuration;
using Fenvevo.Core.Services.Messaging;
using Fenvevo.Core.Workbench.Views.ViewManager;
using Fenvevo.Device.Applications.CommonDeviceProperties;
using ICSharpCode.Core;
using AccountInfo = Fenvevo.Account.Applications.AccountInfo.AccountInfo;

namespace Fenvevo.Core.Workbench
{
    /// <summary>
    /// The main window: the quick view tree, the accounting list of the selected quick view and the File menu.
    /// </summary>
    public class WorkbenchForm : Form
    {
        private readonly TreeView quickViewTree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly DataGridView accountList = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        };

        /// <summary>
        /// Opens the main window with the quick views of the settings file and shows the first one.
        /// </summary>
        public WorkbenchForm(string quickViewsFile)
        {
            // The most recently constructed window becomes the static Instance.
            Instance = this;
            Text = ApplicationName;
            ClientSize = new Size(1000, 600);
            Device.Applications.CommonDeviceProperties.WindowManager.WindowManager.SetFormIcon(this);
            Menu = new MainMenu(new[]
            {
                new MenuItem(ResourceService.GetString("menu_file"), new[]
                {
                    CommandItem("menu_file_export_view", new ExportViewCommand()),
                    CommandItem("menu_file_export_list", new ExportListCommand()),
                    new MenuItem(ResourceService.GetString("menu_file_export_accounts"), new[]
                    {
                        CommandItem("menu_file_export_accounts_accounts_ids", new ExportAccountAccountIDsCommand()),
                        CommandItem("menu_file_export_accounts_counters", new ExportAccountCountersCommand()),
                        CommandItem("menu_file_export_accounts_information", new ExportAccountInformationCommand()),
                    }),
                    new MenuItem("-"),
                    CommandItem("menu_file_sum_devices", new SumDevicesCommand()),
                    CommandItem("menu_file_sum_accounts", new SumAccountsCommand()),
                }),
            });

            // This runs after each rebinding, once the grid has generated its columns from the
            // list. Each header uses the localized text of the column name, or the name itself
            // when there is none.
            accountList.DataBindingComplete += (sender, e) =>
            {
                foreach (DataGridViewColumn column in accountList.Columns)
                {
                    column.HeaderText = LocalizeManager.GetLocalized(column.Name) ?? column.Name;
                }
            };
            // Null and DBNull cells are left as they are; other values pass through as text. For
            // example, 3725 in FAX_TRANSMISSION_TIME shows as 001h02m05s.
            accountList.CellFormatting += (sender, e) =>
            {
                if (e.Value != null && !Convert.IsDBNull(e.Value))
                {
                    e.Value = AccountInfo.Instance.GetFormatedDataStringAlternative(
                        accountList.Columns[e.ColumnIndex].Name, null, e.Value.ToString());
                }
            };
            // Docked controls are laid out from the last added to the first, so the tree takes the
            // left edge, the splitter sits right of it and the grid fills the rest.
            Controls.Add(accountList);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(quickViewTree);

            // Only top-level QuickView elements become roots here; CreateNode adds the nested ones
            // beneath them.
            foreach (XElement settings in XElement.Load(quickViewsFile).Elements("QuickView"))
            {
                quickViewTree.Nodes.Add(CreateNode(settings));
            }
            quickViewTree.ExpandAll();
            // The handler is attached before the first node is selected, so the selection below
            // shows that view. The file must hold at least one top-level QuickView, or Nodes[0]
            // throws.
            quickViewTree.AfterSelect += (sender, e) => ShowQuickView(e.Node);
            quickViewTree.SelectedNode = quickViewTree.Nodes[0];

            // the list shows the new counters when the printers report them
            GlobalEventHandler dataChanged = (sender, e) => BeginInvoke((MethodInvoker)(() => ShowQuickView(SelectedQVNode)));
            // The delegate is kept in a variable because removal needs the same instance.
            // BeginInvoke moves the redraw onto the UI thread, since the event runs on whichever
            // thread loaded the data.
            EventManagerFactory.GetEventManager().AddHandler(AccountInfoMemoryDB.EVENT_ACCOUNTING_DATA_ALL_OPERATIONS, dataChanged);
            Disposed += (sender, e) => EventManagerFactory.GetEventManager().RemoveHandler(
                AccountInfoMemoryDB.EVENT_ACCOUNTING_DATA_ALL_OPERATIONS, dataChanged);
        }

        public static WorkbenchForm Instance { get; private set; }

        public string ApplicationName
        {
            get { return Configuration.ProductLabel; }
        }

        public QuickView SelectedQuickView { get; private set; }

        public TreeNode SelectedQVNode
        {
            get { return quickViewTree.SelectedNode; }
        }

        public ManagerView ActiveManagerView { get; private set; }

        /// <summary>
        /// True where the help file is one of the new ones, in English or Japanese.
        /// </summary>
        public bool IsHelpFileENorJA
        {
            get
            {
                // For example, en-GB and ja-JP give en and ja and count, while de-DE gives de and
                // does not.
                string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return language == "en" || language == "ja";
            }
        }

        public string HelpFilePath
        {
            get
            {
                // For example, a German UI culture gives Help\de\NetViewer.chm beside this
                // assembly. Whether the file exists is not checked.
                return Path.Combine(Path.GetDirectoryName(typeof(WorkbenchForm).Assembly.Location), "Help",
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "NetViewer.chm");
            }
        }

        private static MenuItem CommandItem(string textResource, AbstractKMMenuCommand command)
        {
            // Each menu item gets one command object, created here and run on every click.
            return new MenuItem(ResourceService.GetString(textResource), (sender, e) => command.Run());
        }

        private static TreeNode CreateNode(XElement settings)
        {
            QuickView view = new QuickView(settings);
            TreeNode node = new TreeNode(view.ViewName) { Tag = view };
            foreach (XElement child in settings.Elements("QuickView"))
            {
                node.Nodes.Add(CreateNode(child));
            }

            return node;
        }

        private void ShowQuickView(TreeNode node)
        {
            SelectedQuickView = (QuickView)node.Tag;
            // If the view's settings have no ManagerView entry, this throws KeyNotFoundException
            // before the list changes.
            ActiveManagerView = new ManagerView(SelectedQuickView.Properties["ManagerView"], SelectedQuickView.ViewName);
            // ShowView replaces ViewingAccountsList, so it must run before the grid is rebound to
            // it. The rebinding raises DataBindingComplete again.
            AccountInfo.Instance.ShowView(SelectedQuickView);
            accountList.DataSource = AccountInfo.Instance.ViewingAccountsList;
        }
    }
}
