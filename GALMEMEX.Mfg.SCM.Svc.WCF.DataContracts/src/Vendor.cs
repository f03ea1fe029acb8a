/*
 * Holds a vendor's address together with its contacts, both optional when serialized.
 */
using System.Runtime.Serialization;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts
{
    [DataContract(Name = "Vendor", Namespace = "http://airline-supply.example/mfg/scm/types/2008/02")]
    public class Vendor
    {
        private string address;
        [DataMember(Name = "Address", Order = 0, IsRequired = false)]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        private Contacts contacts;
        /// <summary>
        /// Order 1 places Contacts after Address in the serialized element sequence.
        /// </summary>
        [DataMember(Name = "Contacts", Order = 1, IsRequired = false)]
        public Contacts Contacts
        {
            get { return contacts; }
            set { contacts = value; }
        }
    }
}
