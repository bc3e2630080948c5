/*
 * A small window whose Close button closes the form. Program's "C" switch runs it between opening
 * and closing the service, so the service stays open until the window closes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace NoahDownLoader
{
    public class ServiceForm : Form
    {
        IContainer components = new Container();

        Button btnClose;
        Button button1;

        public ServiceForm()
        {
            InitializeComponent();
        }

        void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Components are disposed only on an explicit Dispose, not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.btnClose = new Button();
            this.button1 = new Button();
            this.SuspendLayout();
            // btnClose
            this.btnClose.Location = new System.Drawing.Point(197, 12);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // button1
            this.button1.Location = new System.Drawing.Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.Text = "button1";
            this.button1.Click += new EventHandler(this.button1_Click);
            // ServiceForm
            this.ClientSize = new System.Drawing.Size(284, 47);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.button1);
            this.Name = "ServiceForm";
            this.Text = "NoahDownLoader";
            this.ResumeLayout(false);
        }
    }
}
