/*
 * Installs the service and then adjusts its native configuration. The constructor sets up the
 * installers: the service runs as LocalSystem, starts automatically and depends on W3SVC. Once
 * every child installer has run, the class-level AfterInstall handler reconfigures the installed
 * service through the modAPI wrappers. It opens the service control manager, locks the service
 * database and opens the service by name. It then sets the interactive own-process type, a
 * description and three restart-on-failure actions. Handles are released in finally in reverse
 * order of acquisition, and each failure is logged before it is rethrown out of the install.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace NoahDownLoader
{
    /// <summary>
    /// RunInstaller(true) lets installutil, and the ManagedInstallerClass.InstallHelper call in
    /// Program, find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class NoahDownLoadServiceInstaller : Installer
    {
        public ServiceProcessInstaller serviceProcessInstaller1;
        public ServiceInstaller serviceInstaller1;
        /// <summary>
        /// Built in the constructor and added to Installers; these two fields, not the public ones
        /// above, are the installers that take effect.
        /// </summary>
        private readonly ServiceProcessInstaller serviceProcessInstaller;
        private readonly ServiceInstaller serviceInstaller;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NoahDownLoadServiceInstaller()
        {
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            // serviceProcessInstaller
            // 指定NoahDownLoader服务的账户类型
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            // LocalSystem needs no credentials, so both are cleared.
            this.serviceProcessInstaller.Username = null;
            this.serviceProcessInstaller.Password = null;
            // serviceInstaller
            this.serviceInstaller.DisplayName = "一粟下载服务";
            // The service control manager keys the service by this name; the AfterInstall handler
            // opens it with the same literal, so the two must change together.
            this.serviceInstaller.ServiceName = "NoahDownLoaderService";
            this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // NoahDownLoader服务安装好以后进行如下设置
            this.serviceInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            // The service control manager starts W3SVC before this service, and this service
            // cannot start if W3SVC cannot.
            this.serviceInstaller.ServicesDependedOn = new System.String[] { "W3SVC" };
            // 将serviceProcessInstaller、serviceInstaller加入installers数组中（NoahDownLoader服务的安装中）
            this.Installers.AddRange(new System.Configuration.Install.Installer[] { this.serviceProcessInstaller, this.serviceInstaller });

            // The Installer-level event fires after all child installers have installed, so the
            // service already exists when the native reconfiguration runs.
            this.AfterInstall += new InstallEventHandler(this.NoahDownLoadServiceInstaller_AfterInstall);

            if (log4net.l.log.IsDebugEnabled)
            {
                log4net.l.log.DebugFormat("NoahDownLoadServiceInstaller Installed ");
            }
        }

        private void NoahDownLoadServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // Zero means "not acquired"; the finally block uses these values to decide what to
            // release.
            int hSCManager = 0;
            int nServiceLockStatus = 0;
            int hService = 0;
            bool nRet = false;
            modAPI.SERVICE_DESCRIPTION description; //服务的描述
            modAPI.SERVICE_FAILURE_ACTIONS description2; //服务出错时的动作
            modAPI.SC_ACTION[] array = new modAPI.SC_ACTION[3];
            // Starts as IntPtr.Zero; if an exception occurs before allocation, FreeHGlobal gets
            // zero, which it ignores.
            IntPtr source = new IntPtr();
            try
            {
                hSCManager = modAPI.OpenSCManagerA(null, null,
                        modAPI.ServiceControlManagerType.SC_MANAGER_ALL_ACCESS);
                // Zero or a negative value is treated as a failed open.
                if (hSCManager < 1)
                {
                    log4net.l.log.ErrorFormat("OpenSCManagerA failed hSCManager={0}", hSCManager.ToString());
                    throw new Exception("OpenSCManagerA failed");
                }
                // The database lock is held while the configuration is rewritten and is released
                // in finally with the value returned here.
                nServiceLockStatus = modAPI.LockServiceDatabase(hSCManager);
                if (nServiceLockStatus < 1)
                {
                    log4net.l.log.ErrorFormat("LockServiceDatabase failed nLockStatus={0}", nServiceLockStatus.ToString());
                    throw new Exception("LockServiceDatabase failed");

                }
                hService = modAPI.OpenServiceA(hSCManager, "NoahDownLoaderService", modAPI.ACCESS_TYPE.SERVICE_ALL_ACCESS);
                if (hService < 1)
                {
                    log4net.l.log.ErrorFormat("GetHandleToOurService failed hService={0}", hService.ToString());
                    throw new Exception("GetHandleToOurService failed");
                }
                // The interactive flag fits the LocalSystem account set in the constructor. The
                // two -1 values (SERVICE_NO_CHANGE) keep the start type and error control, and the
                // null arguments leave the path, group, dependencies, account, password and
                // display name as installed.
                nRet = modAPI.ChangeServiceConfigA(hService,
                         modAPI.ServiceType.SERVICE_INTERACTIVE_PROCESS | modAPI.ServiceType.SERVICE_WIN32_OWN_PROCESS,//服务类型为交互式、自控服务
                         -1,
                         -1,
                         null,
                         null,
                         0,
                         null,
                         null,
                             null,
                             null
                         );
                if (!nRet)
                {
                    log4net.l.log.ErrorFormat("ChangeServiceConfigA failed nRet={0}", nRet.ToString());
                    throw new Exception("ChangeServiceConfigA failed");
                }

                // The description is applied through ChangeServiceConfig2A, since
                // ChangeServiceConfigA has no parameter for it.
                description.lpDescription = "一粟下载服务";//服务描述文字
                //设置服务信息
                nRet = modAPI.ChangeServiceConfig2A(hService,
                    modAPI.InfoLevel.SERVICE_CONFIG_DESCRIPTION,
                    ref description);
                if (!nRet)
                {
                    log4net.l.log.ErrorFormat("ChangeServiceConfig2AINJECT1 failed nRet={0}", nRet.ToString());
                    throw new Exception("ChangeServiceConfig2AINJECT1 failed");
                }
                //配置出错时的操作：重试、延迟、还原计算机
                description2.dwResetPeriod = 10 * 60;
                // The reset period set above is in seconds: 10 * 60 = 600, so the failure count
                // returns to zero after ten minutes without a failure.
                description2.lpRebootMsg = "service restart";
                description2.lpCommand = "Rem";
                // The count comes from the array length, so it always matches the three actions
                // copied into the native buffer.
                description2.cActions = array.Length;

                // The delay is in milliseconds, so the first, second and later failures each
                // restart the service after 20 seconds.
                array[0].Delay = 20000;
                array[0].SCActionType = modAPI.SC_ACTION_TYPE.SC_ACTION_RESTART;

                array[1].Delay = 20000;
                array[1].SCActionType = modAPI.SC_ACTION_TYPE.SC_ACTION_RESTART;

                array[2].Delay = 20000;
                array[2].SCActionType = modAPI.SC_ACTION_TYPE.SC_ACTION_RESTART;

                //指针变量内存的分配
                source = Marshal.AllocHGlobal(Marshal.SizeOf(default(modAPI.SC_ACTION)) * 3);
                //将动作数组复制进分配的内存空间
                modAPI.CopyMemory(source, array, Marshal.SizeOf(default(modAPI.SC_ACTION)) * 3);

                // The struct carries the address of the unmanaged copy rather than the managed
                // array, so the buffer must stay allocated until the call below returns.
                description2.lpsaActions = source.ToInt32();
                //设置服务出错时的动作
                nRet = modAPI.ChangeServiceConfig2A(hService,
                        modAPI.InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS,
                        ref description2);
                if (!nRet)
                {
                    log4net.l.log.ErrorFormat("ChangeServiceConfig2AINJECT2 failed nRet={0}", nRet.ToString());
                    throw new Exception("ChangeServiceConfig2AINJECT2 failed");
                }
                // The finally block still runs after this return and releases every handle.
                return;
            }
            catch (Exception ex)
            {
                // The full exception is logged here because the rethrown one carries only its
                // message.
                log4net.l.log.ErrorFormat("ChangeServiceConfig2AINJECT failed nRet={0}", ex);
                throw new Exception(ex.Message);
            }
            finally
            {
                // Freed first; it is either zero or the buffer allocated above.
                Marshal.FreeHGlobal(source);
                if (hService > 0)
                {
                    modAPI.CloseServiceHandle(hService);
                }
                if (nServiceLockStatus > 0)
                {
                    // Unlocks with the lock value, not the manager handle.
                    modAPI.UnlockServiceDatabase(nServiceLockStatus);
                }
                if (hSCManager != 0)
                {
                    modAPI.CloseServiceHandle(hSCManager);
                }
            }
        }

        private void InitializeComponent()
        {
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {


        }

        /// <summary>
        /// 服务安装完成后，自动运行！
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void serviceInstaller1_Committed(object sender, InstallEventArgs e)
        {
            System.Management.ConnectionOptions connOptions = new System.Management.ConnectionOptions();
            connOptions.Impersonation = System.Management.ImpersonationLevel.Impersonate;
            System.Management.ManagementScope theScope = new System.Management.ManagementScope(@"root\CimV2", connOptions);
            theScope.Connect();
            // The WMI object path is built from ServiceName, so it addresses whatever name the
            // installer registered.
            System.Management.ManagementObject ctlObj = new System.Management.ManagementObject(
            @"Win32_Service.Name='" + this.serviceInstaller.ServiceName + "'");
            System.Management.ManagementBaseObject args = ctlObj.GetMethodParameters("StartService");
            args["DesktopInteract"] = true;
            ctlObj.InvokeMethod("StartService", args, null);
        }
    }
}
