using System.Drawing;
using System.Windows.Forms;

namespace calriRa.Forms
{
    /// <summary>
    /// A small window that shows the progress of a long task run on the UI thread: a heading, an
    /// info line and a progress bar, which runs without percentages when marquee is set.
    /// </summary>
    public class Progress : Form
    {
        private readonly Label headingLabel = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold) };
        private readonly Label infoLabel = new Label { Dock = DockStyle.Top, Height = 20 };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 20 };

        public string Heading
        {
            get { return headingLabel.Text; }
            set { headingLabel.Text = value; }
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Info
        {
            get { return infoLabel.Text; }
            set { infoLabel.Text = value; }
        }

        public Progress(bool marquee)
        {
            progressBar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 80);
            Padding = new Padding(8);
            Controls.Add(progressBar);
            Controls.Add(infoLabel);
            Controls.Add(headingLabel);
        }

        /// <summary>
        /// Shows the percentage at once; a null info keeps the info line as it is.
        /// </summary>
        public void SetPercentage(int percentage, string info)
        {
            progressBar.Value = percentage;
            if (info != null) Info = info;
            Refresh();
        }

        public void ResetProgressBar()
        {
            progressBar.Value = 0;
            Info = "";
        }
    }
}
