/*
 * Declares the advapi32 service-control functions and the flags and structs they take, for
 * changing an installed Windows service. A caller opens the service control manager, then opens
 * the service with the change right, and may lock the database around the changes. It then calls
 * ChangeServiceConfigA or ChangeServiceConfig2A, unlocks, and closes every handle with
 * CloseServiceHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace NoahDownLoader
{
    /// <summary>
    /// advapi32 service control calls, with their structs and enums, used by the installer to set
    /// the service type, description and failure actions.
    /// </summary>
    public class modAPI
    {
        public enum ServiceControlManagerType : int
        {
            SC_MANAGER_CONNECT = 0x0001,
            SC_MANAGER_CREATE_SERVICE = 0x0002,
            SC_MANAGER_ENUMERATE_SERVICE = 0x0004,
            SC_MANAGER_LOCK = 0x0008,
            SC_MANAGER_QUERY_LOCK_STATUS = 0x0010,
            SC_MANAGER_MODIFY_BOOT_CONFIG = 0x0020,
            /// <summary>
            /// Rights combine by OR, and the low bits 0x3F of ALL_ACCESS cover every right listed
            /// above.
            /// </summary>
            SC_MANAGER_ALL_ACCESS = 0xF003F
        }

        public enum ACCESS_TYPE : int
        {
            SERVICE_QUERY_CONFIG = 0x0001,
            SERVICE_CHANGE_CONFIG = 0x0002,
            SERVICE_QUERY_STATUS = 0x0004,
            SERVICE_START = 0x0010,
            SERVICE_STOP = 0x0020,
            SERVICE_ALL_ACCESS = 0xF01FF
        }

        public enum ServiceType : int
        {
            SERVICE_KERNEL_DRIVER = 0x0001,
            SERVICE_FILE_SYSTEM_DRIVER = 0x0002,
            SERVICE_WIN32_OWN_PROCESS = 0x0010,
            SERVICE_WIN32_SHARE_PROCESS = 0x0020,
            /// <summary>
            /// INTERACTIVE_PROCESS is added by OR to a process type, for example 0x0010 | 0x0100 =
            /// 0x0110.
            /// </summary>
            SERVICE_INTERACTIVE_PROCESS = 0x0100
        }

        /// <summary>
        /// Chooses which struct ChangeServiceConfig2A reads: 1 goes with SERVICE_DESCRIPTION and 2
        /// with SERVICE_FAILURE_ACTIONS. A mismatched pair reads the wrong layout.
        /// </summary>
        public enum InfoLevel : int
        {
            SERVICE_CONFIG_DESCRIPTION = 1,
            SERVICE_CONFIG_FAILURE_ACTIONS = 2
        }

        public enum SC_ACTION_TYPE : int
        {
            SC_ACTION_NONE = 0,
            SC_ACTION_RESTART = 1,
            SC_ACTION_REBOOT = 2,
            SC_ACTION_RUN_COMMAND = 3
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SERVICE_DESCRIPTION
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpDescription;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SC_ACTION
        {
            public SC_ACTION_TYPE SCActionType;
            /// <summary>
            /// Milliseconds to wait before the action runs.
            /// </summary>
            public int Delay;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SERVICE_FAILURE_ACTIONS
        {
            /// <summary>
            /// Seconds without a failure after which the failure count goes back to zero.
            /// </summary>
            public int dwResetPeriod;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpRebootMsg;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpCommand;
            public int cActions;
            /// <summary>
            /// Address of cActions SC_ACTION entries in unmanaged memory, as CopyMemory fills it.
            /// </summary>
            public int lpsaActions;
        }

        /// <summary>
        /// Returns the manager handle, or 0 when the call fails.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int OpenSCManagerA(string lpMachineName, string lpDatabaseName, ServiceControlManagerType dwDesiredAccess);

        [DllImport("advapi32.dll")]
        public static extern int OpenServiceA(int hSCManager, string lpServiceName, ACCESS_TYPE dwDesiredAccess);

        [DllImport("advapi32.dll")]
        public static extern int LockServiceDatabase(int hSCManager);

        [DllImport("advapi32.dll")]
        public static extern bool UnlockServiceDatabase(int hSCManager);

        [DllImport("advapi32.dll")]
        public static extern bool CloseServiceHandle(int hSCObject);

        /// <summary>
        /// In Win32, -1 (SERVICE_NO_CHANGE) in an int argument and null in a string argument leave
        /// that setting as it is.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern bool ChangeServiceConfigA(int hService, ServiceType dwServiceType, int dwStartType, int dwErrorControl,
            string lpBinaryPathName, string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName,
            string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll")]
        public static extern bool ChangeServiceConfig2A(int hService, InfoLevel dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);

        [DllImport("advapi32.dll")]
        public static extern bool ChangeServiceConfig2A(int hService, InfoLevel dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_FAILURE_ACTIONS lpInfo);

        /// <summary>
        /// Copies ByteLen bytes of the managed array to pDst. Each SC_ACTION is two 4-byte ints, so
        /// three actions take 24 bytes.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr pDst, SC_ACTION[] pSrc, int ByteLen);
    }
}
