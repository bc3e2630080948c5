namespace NoahDownLoader.ServiceReference2
{
    /// <summary>
    /// A module offered by the update service: its id and the program name it stands for.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "NoahModule", Namespace = "http://privevex.org")]
    [System.SerializableAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class NoahModule : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        /// <summary>
        /// Holds members the service sends that this contract does not know, so they are written
        /// back unchanged. It is left out of binary serialisation.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        /// <summary>
        /// OptionalField lets binary deserialisation of older data that lacks this field leave it
        /// null.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModuleIdField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        /// <summary>
        /// With no Name given, the member is named ModuleId on the wire, after the property.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ModuleId
        {
            get { return this.ModuleIdField; }
            set { this.ModuleIdField = value; }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get { return this.NameField; }
            set { this.NameField = value; }
        }
    }

    /// <summary>
    /// The installation as the update service sees it: the module and the version installed.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "ExecutionEnvironment", Namespace = "http://privevex.org")]
    [System.SerializableAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class ExecutionEnvironment : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModuleIdField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NoahVersionField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        /// <summary>
        /// This type, and not NoahDownLoader.ExecutionEnvironment with the same fields, is what
        /// GetNewVersions takes, so a caller copies ModuleId and NoahVersion across.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ModuleId
        {
            get { return this.ModuleIdField; }
            set { this.ModuleIdField = value; }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string NoahVersion
        {
            get { return this.NoahVersionField; }
            set { this.NoahVersionField = value; }
        }
    }

    /// <summary>
    /// ConfigurationName lets an endpoint in the application configuration refer to this contract,
    /// while the client constructor below takes the binding and address directly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://privevex.org", ConfigurationName = "ServiceReference2.NoahWebUpdateInterface")]
    public interface NoahWebUpdateInterface
    {
        /// <summary>
        /// Each Action is the namespace, the contract name and the operation, and the reply adds
        /// Response. Both must equal the service's actions for the call to be dispatched.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://privevex.org/NoahWebUpdateInterface/IsAlive", ReplyAction = "http://privevex.org/NoahWebUpdateInterface/IsAliveResponse")]
        bool IsAlive();

        [System.ServiceModel.OperationContractAttribute(Action = "http://privevex.org/NoahWebUpdateInterface/GetNoahModules", ReplyAction = "http://privevex.org/NoahWebUpdateInterface/GetNoahModulesResponse")]
        NoahModule[] GetNoahModules();

        [System.ServiceModel.OperationContractAttribute(Action = "http://privevex.org/NoahWebUpdateInterface/GetNewVersions", ReplyAction = "http://privevex.org/NoahWebUpdateInterface/GetNewVersionsResponse")]
        NoahVersionData[] GetNewVersions(ExecutionEnvironment environment);

        [System.ServiceModel.OperationContractAttribute(Action = "http://privevex.org/NoahWebUpdateInterface/GetBuild", ReplyAction = "http://privevex.org/NoahWebUpdateInterface/GetBuildResponse")]
        NoahVersionData GetBuild(string moduleId, string buildNumber);
    }

    /// <summary>
    /// Joins the contract with IClientChannel, the type a ChannelFactory creates when a caller also
    /// wants to control the channel (open, close, timeouts).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface NoahWebUpdateInterfaceChannel : NoahWebUpdateInterface, System.ServiceModel.IClientChannel
    {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NoahWebUpdateInterfaceClient : System.ServiceModel.ClientBase<NoahWebUpdateInterface>, NoahWebUpdateInterface
    {
        /// <summary>
        /// No channel opens here; ClientBase opens it on the first call through Channel.
        /// </summary>
        public NoahWebUpdateInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Each method passes its arguments to the channel unchanged and returns the service's
        /// answer. A CommunicationException or TimeoutException from the transport reaches the
        /// caller.
        /// </summary>
        public bool IsAlive()
        {
            return base.Channel.IsAlive();
        }

        public NoahModule[] GetNoahModules()
        {
            return base.Channel.GetNoahModules();
        }

        public NoahVersionData[] GetNewVersions(ExecutionEnvironment environment)
        {
            return base.Channel.GetNewVersions(environment);
        }

        public NoahVersionData GetBuild(string moduleId, string buildNumber)
        {
            return base.Channel.GetBuild(moduleId, buildNumber);
        }
    }
}
