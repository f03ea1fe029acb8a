/*
 * Defines a WCF data contract that pairs a part string with a preferred Vendor. Part is serialized
 * first and PreferredVendor second, and neither is required.
 */
namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents an aircraft part.
    /// </summary>
    [DataContract(Namespace="http://partsupply.example/mfg/scm/types/2008/02")]
    public class AircraftPart {
        
        /// <summary>
        /// Stays null when a received message omits Part, because IsRequired is false.
        /// </summary>
        private string partField;
        
        /// <summary>
        /// Can likewise be null after deserialization, so readers must handle null.
        /// </summary>
        private Vendor preferredVendorField;

        /// <summary>
        /// Aircraft part
        /// </summary>
        [DataMember(IsRequired=false, Order=0)]
        public string Part {
            get {
                return this.partField;
            }
            set {
                this.partField = value;
            }
        }

        /// <summary>
        /// Preferred Vendor
        /// </summary>
        [DataMember(IsRequired=false, Order=1)]
        public Vendor PreferredVendor {
            get {
                return this.preferredVendorField;
            }
            set {
                this.preferredVendorField = value;
            }
        }
    }
}
