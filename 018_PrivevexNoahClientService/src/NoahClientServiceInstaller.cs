/*
 * Registers the NoahClient service when the assembly is run through an installation tool, set to
 * start automatically under the LocalSystem account. After installing and before uninstalling it
 * writes a line to the console.
 */
namespace Privevex.Noah.ClientService
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    /// <summary>
    /// RunInstaller(true) is what makes installation tools create and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class NoahClientServiceInstaller : Installer
    {
        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller processInstaller;

        /// <summary>
        /// 設計工具所需的設計工具變數。
        /// </summary>
        private System.ComponentModel.IContainer components;

        public NoahClientServiceInstaller()
        {
            InitializeComponent();

            this.AfterInstall += new InstallEventHandler(AfterInstallation);
            this.BeforeUninstall += new InstallEventHandler(BeforeUninstallation);

            serviceInstaller = new ServiceInstaller();
            processInstaller = new ServiceProcessInstaller();

            // Must equal the name NCService sets for itself, so the installed entry and the
            // running service match.
            serviceInstaller.ServiceName = NCService.ClientServiceName;
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            processInstaller.Account = ServiceAccount.LocalSystem;

            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }

        private void AfterInstallation(object sender, InstallEventArgs e)
        {
            Console.WriteLine("Service Installed");
        }


        private void BeforeUninstallation(object sender, InstallEventArgs e)
        {
            Console.WriteLine("Service Uninstalled");
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則就等於 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼
        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }  
}
