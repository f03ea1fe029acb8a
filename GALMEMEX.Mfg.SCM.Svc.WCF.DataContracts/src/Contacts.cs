namespace GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts {
    using System.Runtime.Serialization;


    /// <summary>
    /// Represents a List of Contact objects.
    /// </summary>
    [CollectionDataContract(Namespace="http://partsupply.example/mfg/scm/types/2008/02", 
                  ItemName = "Contacts")]
    public class Contacts : System.Collections.Generic.List<Contact> {
    }
}
