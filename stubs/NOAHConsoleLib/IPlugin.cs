// Stand-in for the console host library NOAHConsoleLib.Common: the contract a console plug-in
// implements. The host loads the plug-in, gives it the console object and calls these members.
using System;
using System.Collections.Generic;

namespace NOAHConsoleLib.Common
{
    public enum PluginType
    {
        NOAH_CONSOLE_PLUGIN
    }

    /// <summary>
    /// A message the host sends to a plug-in through SendMessage.
    /// </summary>
    public class PluginMsg
    {
    }

    /// <summary>
    /// An entry the plug-in offers in the console's menu.
    /// </summary>
    public class SubItem
    {
    }

    public interface IPlugin
    {
        System.Drawing.Icon CaptionIcon { get; }
        string Caption { get; }
        int SubIndex { get; }
        bool HasTrayMenu { get; }
        bool CanClose();
        INOAHConsoleObject NOAHConsoleObject { get; set; }
        string GroupCaption { get; }
        void AddTrayMenu(System.Windows.Forms.MenuItem itm);
        int Group { get; }
        List<SubItem> SubItems { get; }
        void ActivateSubItem(Guid guid);
        bool Initialize();
        PluginType Plugin { get; }
        object SendMessage(PluginMsg Msg);
    }
}
