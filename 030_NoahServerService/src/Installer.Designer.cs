using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Runtime.CompilerServices;
using System.Configuration.Install;

namespace NoahServerService
{
    [RunInstaller( true )]
    public class Installer : System.Configuration.Install.Installer
    {
        private System.ComponentModel.Container components = null;
        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller processInstaller;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public Installer()
        {
            InitializeComponent();

            try
            {
                // Create the service and process installers
                serviceInstaller = new ServiceInstaller();
                processInstaller = new ServiceProcessInstaller();

                // Service will run under system account
                processInstaller.Account = ServiceAccount.LocalSystem;

                // Service will start automatically
                serviceInstaller.ServiceName = NoahServerLib.ServerPrefs.ServerServiceName;
                serviceInstaller.Description = NoahServerLib.ServerPrefs.ServerServiceName;
                serviceInstaller.StartType = ServiceStartMode.Automatic;

                Installers.Add( serviceInstaller );
                Installers.Add( processInstaller );
            }
            catch( Exception e )
            {
                System.Diagnostics.Trace.WriteLine( e );
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
