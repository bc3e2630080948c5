using System.Runtime.Serialization;

namespace NoahDownLoader.ServiceReference2
{
    /// <summary>
    /// WCF data contract. The Name and Namespace must match the service side, or the members will
    /// not deserialize.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "NoahVersionData", Namespace = "http://privevex.org")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class NoahVersionData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Not binary-serialized; under the data contract serializer it carries unknown members
        /// through a round trip.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        /// <summary>
        /// OptionalField lets binary deserialization accept older payloads that lack this member.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BuildNumberField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] ComponentsField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FileNameField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductNameField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RemoteUrlField;

        /// <summary>
        /// 获取或设置存储扩展数据的结构。
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            // Returns null and the setter discards the value, so unknown members are lost on a
            // round trip.
            get
            {
                return default(System.Runtime.Serialization.ExtensionDataObject);
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置 BuildNumber 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string BuildNumber
        {
            // Returns null, and the setter never raises PropertyChanged.
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置 Components 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Components
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置 FileName 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置 ProductName 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置 RemoteUrl 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RemoteUrl
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Never raised, because RaisePropertyChanged is empty.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <param name="propertyName">Name of the property that changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
        }
    }
}
