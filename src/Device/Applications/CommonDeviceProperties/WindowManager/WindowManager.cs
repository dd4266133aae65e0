using System.Drawing;
using System.Windows.Forms;

namespace Fenvevo.Device.Applications.CommonDeviceProperties.WindowManager
{
    /// <summary>
    /// Places the program's windows and gives them its icon.
    /// </summary>
    public class WindowManager
    {
        private static readonly WindowManager instance = new WindowManager();

        public static WindowManager Instance()
        {
            return instance;
        }

        public static void SetFormIcon(Form form)
        {
            form.Icon = SystemIcons.Application;
        }

        /// <summary>
        /// Opens the form in the middle of its owner.
        /// </summary>
        public void CenterFormTo(Form form, Form owner)
        {
            CreateHandles(form);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(owner.Left + (owner.Width - form.Width) / 2, owner.Top + (owner.Height - form.Height) / 2);
        }

        /// <summary>
        /// Under Mono a DataGridView binds its data anew when its handle is created, and drops the columns that
        /// were set up after the first binding: the controls get their handles before the form binds its data.
        /// </summary>
        private static void CreateHandles(Control control)
        {
            control.Handle.ToString();
            foreach (Control child in control.Controls)
            {
                CreateHandles(child);
            }
        }
    }
}
