namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Represents phone number types.
    /// </summary>
    [DataContract(Namespace="http://partsupply.example/mfg/scm/types/2008/02")]
    public enum PhoneNumberType {
        
        /// <summary>
        /// Home phone number.
        /// </summary>
        [EnumMember()]
        Home = 0,
        
        /// <summary>
        /// Office phone number.
        /// </summary>
        [EnumMember()]
        Office = 1,
        
        /// <summary>
        /// Mobile phone number.
        /// </summary>
        [EnumMember()]
        Mobile = 2,
    }
}
