using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Fenvevo;
using Fenvevo.Core.Workbench;
using NUnit.Framework;

[assembly: SetCulture("en-US")]
[assembly: SetUICulture("en-US")]

namespace NetViewer.Tests
{
    /// <summary>
    /// Drives the program as a user would: starts it on a data file, clicks its menu and answers its dialogs.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Accounts 7 (a quote in its name), 30 ('&amp;' and '&lt;'), 200 and OTHER; devices d1 and d2 of one model
        /// (d2 without fax, the lower address), d3 of a model that sorts first.
        /// </summary>
        public const string Printers = @"<Printers>
  <Account ACCOUNT_ID='7' ACCOUNT_NAME='Team ""Seven""' ACCOUNT_STATUS_INT='0' />
  <Account ACCOUNT_ID='30' ACCOUNT_NAME='A&amp;B &lt;x&gt;' ACCOUNT_STATUS_INT='2' />
  <Account ACCOUNT_ID='200' ACCOUNT_NAME='Sales' ACCOUNT_STATUS_INT='1' />
  <Account ACCOUNT_ID='OTHER' ACCOUNT_NAME='Other' ACCOUNT_STATUS_INT='0' />
  <Device DEVICE_ID='d1' DISPLAY_NAME='Alpha' DEVICE_STATUS='Ready' MANAGE='1' IP_ADDRESS='192.0.2.20' HOST_NAME='alpha'
          MODEL_NAME='M-200' COLOR_MONO='Color' SUPPORT_FAX='Yes' PRINTED_PAGE_TOTAL='900' SCANNED_PAGE_TOTAL='90'>
    <Counters ACCOUNT_ID='7' PRINT_TOTAL='10' SCAN_FAX='2' FAX_TRANSMISSION_TIME='90061' />
    <Counters ACCOUNT_ID='200' PRINT_TOTAL='5' />
    <Counters ACCOUNT_ID='OTHER' PRINT_TOTAL='1' />
    <DeviceAccount AccountID='7' PrintTotalR='Off' CopyTotalR='Reject' FAXTransmissionPortR='Port 1' />
    <DeviceAccount AccountID='200' PrintTotalR='Counter only' FAXTransmissionPortR='Port 2' />
  </Device>
  <Device DEVICE_ID='d2' DISPLAY_NAME='Beta' DEVICE_STATUS='Warning' MANAGE='1' IP_ADDRESS='192.0.2.3' HOST_NAME='beta'
          MODEL_NAME='M-200' COLOR_MONO='Mono' SUPPORT_FAX='No'>
    <Counters ACCOUNT_ID='7' PRINT_TOTAL='20' SCAN_FAX='4' />
    <Counters ACCOUNT_ID='30' PRINT_TOTAL='3' />
  </Device>
  <Device DEVICE_ID='d3' DISPLAY_NAME='Gamma' DEVICE_STATUS='Ready' MANAGE='0' IP_ADDRESS='192.0.2.5' HOST_NAME='gamma'
          MODEL_NAME='A-100' COLOR_MONO='Color' SUPPORT_FAX='Yes'>
    <Counters ACCOUNT_ID='7' PRINT_TOTAL='40' />
    <Counters ACCOUNT_ID='200' PRINT_TOTAL='50' SCAN_FAX='1' />
  </Device>
</Printers>";

        public static string Folder
        {
            get { return TestContext.CurrentContext.WorkDirectory; }
        }

        public static string NewFile(string name)
        {
            // The test's method name prefixes the file so tests never share one. Deleting first
            // drops a file left by an earlier run.
            string path = Path.Combine(Folder, TestContext.CurrentContext.Test.MethodName + "-" + name);
            File.Delete(path);
            return path;
        }

        /// <summary>
        /// The data file of the test that runs.
        /// </summary>
        public static string DataFile
        {
            get { return Path.Combine(Folder, TestContext.CurrentContext.Test.MethodName + "-printers.xml"); }
        }

        /// <summary>
        /// Starts the program on the data (the sample where null), shows its main window and selects the quick view;
        /// with quickViews, the main window shows those quick views instead of the program's own.
        /// </summary>
        public static WorkbenchForm Start(string printers, string quickView, string quickViews = null)
        {
            string[] args = { };
            if (printers != null)
            {
                // Only with a data argument does Program.Start read a file; empty args select the
                // sample.
                args = new[] { DataFile };
                File.WriteAllText(DataFile, printers);
            }

            WorkbenchForm workbench = Program.Start(args);
            if (quickViews != null)
            {
                // Only one main window stays open: the one Program.Start built is replaced by one
                // reading the given quick views.
                workbench.Dispose();
                string file = NewFile("quickviews.xml");
                File.WriteAllText(file, quickViews);
                workbench = new WorkbenchForm(file);
            }
            workbench.Show();
            TreeView tree = workbench.Controls.OfType<TreeView>().Single();
            // The text must be unique across the whole tree, nested levels included, or Single
            // throws.
            tree.SelectedNode = Nodes(tree.Nodes).Single(node => node.Text == quickView);
            return workbench;
        }

        /// <summary>
        /// Clicks the menu item and answers, in turn, each window that it opens: a handler returns true once it
        /// has dealt with its window, and is called again on the next tick until then.
        /// </summary>
        public static void Click(WorkbenchForm workbench, string menuItem, params Func<Form, bool>[] handlers)
        {
            // Submenus are searched too, so the text must be unique across the whole menu.
            MenuItem item = Items(workbench.Menu.MenuItems).Single(i => i.Text == menuItem);
            Run(item.PerformClick, handlers);
        }

        public static void Run(Action action, params Func<Form, bool>[] handlers)
        {
            Queue<Func<Form, bool>> pending = new Queue<Func<Form, bool>>(handlers);
            // Windows open before the action are never handed to a handler.
            HashSet<Form> done = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            DateTime end = DateTime.Now.AddSeconds(60);
            // A Windows Forms timer ticks on the UI thread, even inside a modal dialog's message
            // loop. That lets handlers answer dialogs while action is still blocked in them.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Takes the last visible window in Application.OpenForms that no handler has
                    // finished with.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !done.Contains(f));
                    if (DateTime.Now > end)
                    {
                        timer.Stop();
                        if (form != null)
                        {
                            // Disposing the stuck window ends its modal loop, so action can return
                            // and the test fails instead of hanging.
                            form.Dispose();
                        }
                        Assert.Fail("A window was left open");
                    }
                    // A handler returning false stays at the head and gets the same or a newer
                    // window on the next tick.
                    if (form != null && pending.Count > 0 && pending.Peek()(form))
                    {
                        pending.Dequeue();
                        // The window is excluded from then on, so one still closing is never
                        // passed to the next handler.
                        done.Add(form);
                    }
                };
                timer.Start();
                action();
            }

            // Handlers still queued had no window to answer.
            Assert.That(pending, Is.Empty, "windows that did not open");
        }

        /// <summary>
        /// Answers a save dialog with the file and the type (the index of its filter), and notes the types offered.
        /// </summary>
        public static Func<Form, bool> SaveAs(string path, int typeIndex, List<string> typesOffered = null)
        {
            return form =>
            {
                // These are private fields of the dialog behind the form, read by name; Field
                // throws MissingFieldException if one is absent.
                object dialog = Field(form, "owner");
                ComboBox types = (ComboBox)Field(dialog, "fileTypeComboBox");
                if (typesOffered != null)
                {
                    typesOffered.AddRange(types.Items.Cast<object>().Select(type => type.ToString()));
                }
                types.SelectedIndex = typeIndex;
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// Closes a message box and notes its text.
        /// </summary>
        public static Func<Form, bool> MessageBox(List<string> texts)
        {
            return form =>
            {
                texts.Add((string)Field(form, "msgbox_text"));
                form.Close();
                return true;
            };
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static object Field(object owner, string name)
        {
            // GetField with NonPublic does not return private fields declared in base classes, so
            // each base type is searched in turn.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }

            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Processes the window messages until the condition holds, for at most 20 seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                // Checked before each wait, so a condition that never holds fails after about 20
                // seconds.
                Assert.That(DateTime.Now, Is.LessThan(end), "waited in vain");
                // The condition is tested on the UI thread, so pending messages must be processed
                // for it to change.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Depth-first, each node before its children.
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Nodes(node.Nodes)));
        }

        private static IEnumerable<MenuItem> Items(Menu.MenuItemCollection items)
        {
            return items.Cast<MenuItem>().SelectMany(item => new[] { item }.Concat(Items(item.MenuItems)));
        }
    }
}
