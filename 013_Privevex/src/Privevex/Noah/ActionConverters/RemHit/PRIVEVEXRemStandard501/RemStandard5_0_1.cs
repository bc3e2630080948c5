namespace Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PRIVEVEXRemStandardSupplementaryData
    {

        private PRIVEVEXRemStandardSupplementaryDataInformation informationField;

        private object xMLDataField;

        public PRIVEVEXRemStandardSupplementaryDataInformation Information {
            get {
                return this.informationField;
            }
            set {
                this.informationField = value;
            }
        }

        public object XMLData {
            get {
                return this.xMLDataField;
            }
            set {
                this.xMLDataField = value;
            }
        }

    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PRIVEVEXRemStandardSupplementaryDataInformation
    {

        private string versionField;

        private string commentsField;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
    }
}
