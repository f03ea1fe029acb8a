namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents the stock levels of a part.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DataContract(Name="PartLevel", Namespace="http://partsupply.example/CommonTypes")]
    public class PartLevel : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Nullable<int> OnhandLevelField;
        
        private System.Nullable<int> IncomingLevelField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        /// <summary>
        /// Onhand Level
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Nullable<int> OnhandLevel {
            get {
                return this.OnhandLevelField;
            }
            set {
                this.OnhandLevelField = value;
            }
        }
        
        /// <summary>
        /// Incoming Level
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public System.Nullable<int> IncomingLevel {
            get {
                return this.IncomingLevelField;
            }
            set {
                this.IncomingLevelField = value;
            }
        }
    }
}
