/*
 * Declares advapi32 calls that convert between account names, binary SIDs and string SIDs. It adds
 * a helper that resolves a string SID to the account name used on the local system. GetSIDName
 * converts the string to a native SID, looks up its account name in fixed-size buffers and frees
 * the SID before returning. GetEveryoneSIDName applies this to the well-known Everyone SID, so it
 * yields the localized name of that group.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;


namespace NoahDownLoader
{
    /// <summary>
    /// 测试用,验证IPC传递过程中,是否有这个用户
    /// </summary>
    public class ProcessIPCCom
    {
        /// <summary>
        /// CharSet.Auto binds the W entry points on Windows NT systems, so the StringBuilder
        /// buffers are counted in characters.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool LookupAccountSid(
[In, MarshalAs(UnmanagedType.LPTStr)] string systemName,
IntPtr sid,
[Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder name,
ref int cbName,
StringBuilder referencedDomainName,
ref int cbReferencedDomainName,
out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool LookupAccountName(
      [In, MarshalAs(UnmanagedType.LPTStr)] string systemName,
      [In, MarshalAs(UnmanagedType.LPTStr)] string accountName,
      IntPtr sid,
      ref int cbSid,
      StringBuilder referencedDomainName,
      ref int cbReferencedDomainName,
      out int use);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ConvertSidToStringSid(
            IntPtr sid,
            [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref string pStringSid);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ConvertStringSidToSid(
            [In, MarshalAs(UnmanagedType.LPTStr)] string pStringSid,
            ref IntPtr sid);
        IpcChannel ipcCh = null;

        /// <summary>
        /// Account name of a string SID, in the language of the system, or null when it is unknown.
        /// </summary>
        public static string GetSIDName(string sid)
        {
            IntPtr _sid = IntPtr.Zero;
            // An unparsable SID string returns null before any native memory is owned.
            if (!ConvertStringSidToSid(sid, ref _sid))
                return null;
            // Each buffer holds 256 characters; the capacities go in as the sizes. If a name is
            // longer, the lookup fails and null is returned.
            StringBuilder name = new StringBuilder(256);
            StringBuilder domain = new StringBuilder(256);
            int cbName = name.Capacity;
            int cbDomain = domain.Capacity;
            int use;
            bool found = LookupAccountSid(null, _sid, name, ref cbName, domain, ref cbDomain, out use);
            // The native SID is released whether or not the lookup found a name.
            Marshal.FreeHGlobal(_sid);
            return found ? name.ToString() : null;
        }
        /// <summary>
        /// S-1-1-0 is the Everyone group; the result is its name in the system language, or null if
        /// the lookup fails.
        /// </summary>
        public static string GetEveryoneSIDName()
        {

            return GetSIDName("S-1-1-0");
        }
    }

}
