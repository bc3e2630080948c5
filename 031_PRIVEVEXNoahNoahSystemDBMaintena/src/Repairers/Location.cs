using System;
using System.Collections.Generic;
using System.IO;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Repairers
{
    /// <summary>
    /// The fast view files at their location are named "ActionID" + the fast view extension.
    /// </summary>
    public static class Location
    {
        /// <summary>
        /// A file named by an action ID with another extension (e.g. "17.jpg") is renamed to the
        /// fast view extension; when that name is taken the file goes to the errors.
        /// </summary>
        public static void RepairLocationExtenssionRepair(ISQLAccess sqlAccess, List<string> actions, List<string> errors, string fastViewsFolderPath, string fastViewsFileExtension)
        {
            if (!Directory.Exists(fastViewsFolderPath))
                return;

            foreach (string file in Directory.GetFiles(fastViewsFolderPath))
            {
                string name = Path.GetFileName(file);
                int end = name.IndexOfAny(new char[] { '.', '_' });
                int id;
                if (name.EndsWith(fastViewsFileExtension) || !int.TryParse(end < 0 ? name : name.Substring(0, end), out id))
                    continue;

                string target = Path.Combine(fastViewsFolderPath, id + fastViewsFileExtension);
                if (File.Exists(target))
                {
                    errors.Add("Fast view " + name + ": " + Path.GetFileName(target) + " exists already");
                    continue;
                }
                try
                {
                    File.Move(file, target);
                    actions.Add("Fast view " + name + " renamed to " + Path.GetFileName(target));
                }
                catch (Exception ex)
                {
                    errors.Add("Fast view " + name + ": " + ex.Message);
                }
            }
        }
    }
}
