/*
 * A data contract for version information exchanged with a service: build number, component list,
 * file name, product name and remote URL. Each setter stores a value and raises PropertyChanged
 * only when the new value is a different reference. Through IExtensibleDataObject, members the
 * contract does not declare are kept in ExtensionData and written back out on reserialization.
 */
using System.Runtime.Serialization;

namespace NoahDownLoader.ServiceReference2
{
    /// <summary>
    /// The contract name and namespace must match the peer's, or the serializer will not bind
    /// incoming members to these properties.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "NoahVersionData", Namespace = "http://privevex.org")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public class NoahVersionData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Excluded from [Serializable] formatting; only the data contract serializer fills and
        /// writes it.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        /// <summary>
        /// Optional fields let an older serialized stream that lacks them deserialize, leaving them
        /// null.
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
            get
            {
                // Null until a message arrives carrying members this contract does not declare.
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        /// <summary>
        /// 获取或设置 BuildNumber 数据成员。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string BuildNumber
        {
            get
            {
                return this.BuildNumberField;
            }
            set
            {
                // This compares references, not contents: assigning the same string instance
                // raises nothing, but an equal string from a different instance, such as "1.0"
                // parsed twice, raises PropertyChanged again.
                if ((object.ReferenceEquals(this.BuildNumberField, value) != true))
                {
                    this.BuildNumberField = value;
                    this.RaisePropertyChanged("BuildNumber");
                }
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
                return this.ComponentsField;
            }
            set
            {
                // Only assigning a different array raises the event; changing elements of the
                // current array does not.
                if ((object.ReferenceEquals(this.ComponentsField, value) != true))
                {
                    this.ComponentsField = value;
                    this.RaisePropertyChanged("Components");
                }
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
                return this.FileNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.FileNameField, value) != true))
                {
                    this.FileNameField = value;
                    this.RaisePropertyChanged("FileName");
                }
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
                return this.ProductNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ProductNameField, value) != true))
                {
                    this.ProductNameField = value;
                    this.RaisePropertyChanged("ProductName");
                }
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
                return this.RemoteUrlField;
            }
            set
            {
                if ((object.ReferenceEquals(this.RemoteUrlField, value) != true))
                {
                    this.RemoteUrlField = value;
                    this.RaisePropertyChanged("RemoteUrl");
                }
            }
        }

        /// <summary>
        /// Raised only by the setters, after the field has been updated.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <param name="propertyName">Name of the property that changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local prevents a handler that unsubscribes between the check and the
            // call from causing a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
