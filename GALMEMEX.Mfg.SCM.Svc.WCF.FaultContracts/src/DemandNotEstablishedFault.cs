/*
 * Data contract carrying one optional string, serialized by the DataContractSerializer as a fault
 * detail.
 */
using System.Runtime.Serialization;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.FaultContracts
{
    /// <summary>
    /// Namespace and Name fix the serialized XML element, so changing either breaks clients built
    /// against the existing contract.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/mfg/scm/types/2008/02", Name = "DemandNotEstablishedFault")]
    public class DemandNotEstablishedFault
    {

        #region Private Members

        /// <summary>
        /// Because IsRequired is false, a message lacking this element still deserializes and
        /// leaves this null.
        /// </summary>
        private string moduleManager;

        #endregion


        #region Public Members

        /// <summary>
        /// Gets or sets the ModuleManager.
        /// </summary>
        [DataMember(Name = "ModuleManager", IsRequired = false, Order = 0)]
        public string ModuleManager
        {
            get { return moduleManager; }
            set { moduleManager = value; }
        }
        #endregion

    }
}
