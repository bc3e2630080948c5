using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace NoahDownLoader
{
    /// <summary>
    /// Test window shown in C mode; the service stays open until this form closes.
    /// </summary>
    public class ServiceForm : Form
    {
        IContainer components = new Container();

        Button btnClose;
        Button button1;

        public ServiceForm()
        {
        }

        void btnClose_Click(object sender, EventArgs e)
        {
        }

        void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The override does not call base.Dispose, so the form's own disposal is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        void InitializeComponent()
        {
        }
    }
}
