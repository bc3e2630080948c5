/*
 * Lists the program's exit codes, where zero means success and each nonzero value marks one kind
 * of failure.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using log4net;
using log4net.Config;

namespace NoahNetworkTool
{
    enum ExitCode
    {
        Ok = 0,
        PingError = 1,
        NoahError = 2,
        OptionError = 3,
        InternalError = 4
    };
}
