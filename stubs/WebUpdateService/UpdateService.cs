// Stand-in for the maker's update web service: answers from an update folder laid out as
//   modules.txt                     one "ModuleId;Name" line per module
//   <ModuleId>/<BuildNumber>/...    the files of each build
// and hands out RemoteUrls under <base address>files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace WebUpdateService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class UpdateService : IWebUpdate
    {
        private readonly string updateFolder;
        private readonly string filesUrl;

        public UpdateService(string updateFolder, string filesUrl)
        {
            this.updateFolder = updateFolder;
            this.filesUrl = filesUrl;
        }

        public bool IsAlive()
        {
            return Directory.Exists(updateFolder);
        }

        public Module[] GetNoahModules()
        {
            return File.ReadAllLines(Path.Combine(updateFolder, "modules.txt"))
                .Where(line => line.Contains(";"))
                .Select(line => new Module { ModuleId = line.Split(';')[0].Trim(), Name = line.Split(';')[1].Trim() })
                .ToArray();
        }

        /// <summary>
        /// The builds of the environment's module that are newer than its installed version, oldest first.
        /// </summary>
        public VersionData[] GetNewVersions(Environment environment)
        {
            Version installed = new Version(environment.NoahVersion);
            string moduleFolder = Path.Combine(updateFolder, environment.ModuleId ?? "");
            if (environment.ModuleId == null || !Directory.Exists(moduleFolder))
                return new VersionData[0];
            List<Version> builds = new List<Version>();
            foreach (string buildFolder in Directory.GetDirectories(moduleFolder))
            {
                Version build;
                if (Version.TryParse(Path.GetFileName(buildFolder), out build) && build > installed)
                    builds.Add(build);
            }
            builds.Sort();
            return builds.Select(build => GetBuild(environment.ModuleId, build.ToString())).ToArray();
        }

        /// <summary>
        /// One build of a module, or null when the folder holds no such build.
        /// </summary>
        public VersionData GetBuild(string moduleId, string buildNumber)
        {
            Module module = GetNoahModules().FirstOrDefault(m => m.ModuleId == moduleId);
            if (module == null || string.IsNullOrEmpty(buildNumber))
                return null;
            string buildFolder = Path.Combine(updateFolder, moduleId, buildNumber);
            if (!Directory.Exists(buildFolder))
                return null;
            string[] components = Directory.GetFiles(buildFolder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            return new VersionData
            {
                BuildNumber = buildNumber,
                Components = components,
                FileName = components.FirstOrDefault(),
                ProductName = module.Name,
                RemoteUrl = filesUrl + moduleId + "/" + buildNumber
            };
        }
    }
}
