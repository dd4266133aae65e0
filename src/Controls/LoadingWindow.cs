using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Fenvevo.Controls
{
    public enum ProgressSenderIconList
    {
        Infrm,
        Error
    }

    /// <summary>
    /// What a routine that runs behind a progress window tells it.
    /// </summary>
    public interface IProgressSender
    {
        void SendMessage(string text, ProgressSenderIconList icon);

        void SetHeaderText(string text);

        /// <summary>
        /// The routine has ended; the window may be closed.
        /// </summary>
        void ThreadFinished();
    }

    public delegate void ProgressRoutineDelegateParams(IProgressSender progressSender, object[] parameters);

    /// <summary>
    /// The progress window: runs a routine off the user interface thread with its parameters and shows what
    /// the routine sends, until it has finished and the user closes it.
    /// </summary>
    public class LoadingWindow : Form, IProgressSender
    {
        private readonly ProgressRoutineDelegateParams routine;
        private readonly List<object> parameters = new List<object>();
        private readonly bool closeWhenFinished;
        private readonly Label header = new Label { Dock = DockStyle.Top, Height = 32, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Style = ProgressBarStyle.Marquee };
        private readonly ListView details = new ListView { Dock = DockStyle.Fill, View = View.List, Visible = false };
        private readonly Button closeButton = new Button { Dock = DockStyle.Bottom, Enabled = false, Text = "OK" };
        private bool finished;

        private LoadingWindow(string caption, bool showProgressBar, bool closeWhenFinished, ProgressRoutineDelegateParams routine)
        {
            this.routine = routine;
            this.closeWhenFinished = closeWhenFinished;
            Text = caption;
            ClientSize = new Size(480, 300);
            StartPosition = FormStartPosition.CenterScreen;
            progressBar.Visible = showProgressBar;
            details.SmallImageList = new ImageList();
            details.SmallImageList.Images.Add(SystemIcons.Information);
            details.SmallImageList.Images.Add(SystemIcons.Error);
            closeButton.Click += (sender, e) => Close();
            Controls.Add(details);
            Controls.Add(progressBar);
            Controls.Add(header);
            Controls.Add(closeButton);
        }

        /// <summary>
        /// A progress window for the routine, whose first parameter is given here and the others by AddParameter.
        /// </summary>
        public static LoadingWindow CreateProgress(string caption, bool showProgressBar, bool closeWhenFinished,
            ProgressRoutineDelegateParams routine, object firstParameter)
        {
            LoadingWindow window = new LoadingWindow(caption, showProgressBar, closeWhenFinished, routine);
            window.AddParameter(firstParameter);
            return window;
        }

        public void AddParameter(object parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>
        /// Shows the messages of the routine below its header.
        /// </summary>
        public bool EnanleDetails
        {
            get { return details.Visible; }
            set { details.Visible = value; }
        }

        public void SendMessage(string text, ProgressSenderIconList icon)
        {
            BeginInvoke((MethodInvoker)(() => details.Items.Add(text, (int)icon)));
        }

        public void SetHeaderText(string text)
        {
            BeginInvoke((MethodInvoker)(() => header.Text = text));
        }

        public void ThreadFinished()
        {
            BeginInvoke((MethodInvoker)delegate
            {
                finished = true;
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Value = progressBar.Maximum;
                closeButton.Enabled = true;
                if (closeWhenFinished)
                {
                    Close();
                }
            });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new Thread(() => routine(this, parameters.ToArray())) { IsBackground = true }.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !finished;
            base.OnFormClosing(e);
        }
    }
}
