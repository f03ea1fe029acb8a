/*
 * Holds one contact's details for exchange through WCF. DataContractSerializer writes Name,
 * PhoneNumber and PhoneNumberType in that order, and none is required, so incoming data may leave
 * any of them out.
 */
using System.Runtime.Serialization;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts
{
    [KnownType(typeof(PhoneNumberType))]
    [DataContract(Name = "Contact", Namespace = "http://airline-supply.example/mfg/scm/types/2008/02")]
    public class Contact
    {
        private string name;
        [DataMember(Name = "Name", Order = 0, IsRequired = false)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string phoneNumber;
        [DataMember(Name = "PhoneNumber", Order = 1, IsRequired = false)]
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }

        /// <summary>
        /// Nullable so that a contact with no phone type stays null instead of taking the enum's
        /// zero value.
        /// </summary>
        private PhoneNumberType? phoneNumberType;
        [DataMember(Name = "PhoneNumberType", Order = 2, IsRequired = false)]
        public PhoneNumberType? PhoneNumberType
        {
            get { return phoneNumberType; }
            set { phoneNumberType = value; }
        }
    }
}
