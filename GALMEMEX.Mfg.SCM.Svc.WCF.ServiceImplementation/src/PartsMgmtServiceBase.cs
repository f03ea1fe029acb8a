using System;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection;

using GALMEMEX.Mfg.SCM.Svc.WCF.ServiceContracts;
using MT = GALMEMEX.Mfg.SCM.Svc.WCF.MessageContracts;
using BE = GALMEMEX.Mfg.SCM.Svc.WCF.BusinessEntities;
using DC = GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.ServiceImplementation
{
    /// <summary>
    /// Provides the initial PartsMgmtService generated code.
    /// </summary>
    [ServiceBehavior(Name = "PartsMgmtService",
        Namespace = "http://supplier.example/mfg/scm/services/2008/02",
        InstanceContextMode = InstanceContextMode.PerSession,
        ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class PartsMgmtServiceBase : IPartsMgmtServiceContract
    {
        #region IPartsMgmtServiceContract Members

        /// <summary>
        /// Provides the implementation for GetRequirementDemand.
        /// </summary>
        /// <param name="request">A complex type containing the service request.</param>
        [TagAttribute("Logging")]
        public virtual void GetRequirementDemand(MT.DemandRequest request)
        {
        }
        #endregion
    }

    /// <summary>
    /// Provides the PartsMgmtService implementation.  
    /// </summary>
    public class PartsMgmtService : PartsMgmtServiceBase
    {
    }

    /// <summary>
    /// Holds methods for translating between ItemLevel and PartLevel types.
    /// </summary>
    public static class TranslateBetweenItemLevelAndPartLevel
    {
        public static BE.ItemLevel TranslatePartLevelToItemLevel(DC.PartLevel from)
        {
            BE.ItemLevel translate = new BE.ItemLevel();
            translate.Expecting = from.IncomingLevel;
            translate.Usable = from.OnhandLevel;
            return translate;
        }

        public static DC.PartLevel TranslateItemLevelToPartLevel(BE.ItemLevel from)
        {
            DC.PartLevel translate = new DC.PartLevel();
            translate.IncomingLevel = from.Expecting;
            translate.OnhandLevel = from.Usable;
            return translate;
        }
    }
}
