// Stand-in for the maker's update web service: its SOAP contract, as the downloader's generated
// client (021, ServiceReference2) calls it.
using System.Runtime.Serialization;
using System.ServiceModel;

namespace WebUpdateService
{
    [DataContract(Name = "NoahVersionData", Namespace = "http://privevex.org")]
    public class VersionData
    {
        [DataMember] public string BuildNumber;
        [DataMember] public string[] Components;
        [DataMember] public string FileName;
        [DataMember] public string ProductName;
        [DataMember] public string RemoteUrl;
    }

    [DataContract(Name = "NoahModule", Namespace = "http://privevex.org")]
    public class Module
    {
        [DataMember] public string ModuleId;
        [DataMember] public string Name;
    }

    [DataContract(Name = "ExecutionEnvironment", Namespace = "http://privevex.org")]
    public class Environment
    {
        [DataMember] public string ModuleId;
        [DataMember] public string NoahVersion;
    }

    [ServiceContract(Name = "NoahWebUpdateInterface", Namespace = "http://privevex.org")]
    public interface IWebUpdate
    {
        [OperationContract]
        bool IsAlive();

        [OperationContract]
        Module[] GetNoahModules();

        [OperationContract]
        VersionData[] GetNewVersions(Environment environment);

        [OperationContract]
        VersionData GetBuild(string moduleId, string buildNumber);
    }
}
