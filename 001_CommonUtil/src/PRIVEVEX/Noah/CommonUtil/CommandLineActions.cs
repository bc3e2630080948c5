/*
 * Holds the command-line key strings and option fields for two argument sets, one marked by
 * "-NoahBusinessAPI" and one by "-NoahModuleAPI". Most option fields are nullable, so an option
 * that was not set stays distinct from a supplied value.
 */
using System;
using System.Runtime.CompilerServices;

namespace PRIVEVEX.Noah.CommonUtil
{
    public class CmdLineBusinessAPI
    {
        public const string NoahKey = "-NoahBusinessAPI";
        /// <summary>
        /// Unlike the module keys below, these keys carry no trailing equals sign.
        /// </summary>
        public const string ModuleKey = "Module";
        public const string AppToConnectKey = "AppToConnect";
        public const string StartHiddenKey = "StartHidden";
        public const string PlugInToActivate = "PlugIn";

        /// <summary>
        /// Not nullable, so a new instance starts at BusinessSystem, the enum's first member with
        /// value 0.
        /// </summary>
        public AppToConnectType AppToConnect;
        public int? ModuleID;
        public bool? StartHidden;
        public string PlugIn;


        public enum AppToConnectType
        {
            BusinessSystem,
            PatientManager,
            UserManager,
            NoahConsole
        }

        /// <summary>
        /// NoInlining stops the JIT from inlining this constructor into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineBusinessAPI()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineBusinessAPI(AppToConnectType appToConnect, int? moduleID, bool? startHidden)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineBusinessAPI(AppToConnectType appToConnect, int? moduleID, bool? startHidden, string plugIn)
        {
        }


    }

    public class CmdLineModuleAPI
    {
        public const string NoahKey = "-NoahModuleAPI";
        /// <summary>
        /// Each module key ends in an equals sign, so a key and its value can form one token.
        /// </summary>
        public const string ActionKey = "Action=";
        public const string UnboundActionKey = "UnboundAction=";
        public const string ArchivedActionKey = "AchivedAction=";
        public const string ModuleKey = "Module=";
        public const string PrintKey = "Print=";
        public const string ActionGroupKey = "ActionGroup=";



        public int? ActionID;
        public int? UnboundActionID;
        public int? ArchivedActionID;
        public int? ModuleID;
        /// <summary>
        /// The action group is identified by a date and time rather than an integer ID.
        /// </summary>
        public DateTime? ActionGroup;
        public bool? Print;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineModuleAPI()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineModuleAPI(int? moduleID, int? actionID, int? unboundActionID, int? archivedActionID, DateTime? actionGroup,
                bool? print)
        {
        }
        /// <summary>
        /// Unlike the overload above, this one takes no module ID and requires a non-null action
        /// group date.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdLineModuleAPI(int? actionID, int? unboundActionID, int? archivedActionID, DateTime actionGroup, bool? print)
        {
        }
    }
}
