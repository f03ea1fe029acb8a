/*
 * Declares a request-reply operation that sends a demand request and returns no value. It may
 * answer with a DemandNotEstablished fault, under the contract's fixed name and namespace.
 */
using System.ServiceModel;
using MT = GALMEMEX.Mfg.SCM.Svc.WCF.MessageContracts;
using FC = GALMEMEX.Mfg.SCM.Svc.WCF.FaultContracts;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.ServiceContracts
{
    /// <summary>
    /// The service contract of PartsMgmtService.
    /// </summary>
    [ServiceContract(Name = "PartsMgmtServiceContract", Namespace = "http://partsupply.example/mfg/scm/services/2008/02")]
    public interface IPartsMgmtServiceContract
    {
        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(FC.DemandNotEstablishedFault))]
        void GetRequirementDemand(MT.DemandRequest request);
    }
}
