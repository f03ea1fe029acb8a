/*
 * Carries two optional integer counts, Expecting and Usable, through plain properties that store
 * any value, including null or negatives, without checks.
 */
using System;

namespace GALMEMEX.Mfg.SCM.Svc.WCF.BusinessEntities
{
    public class ItemLevel
    {
        /// <summary>
        /// Both fields start as null until set, so readers must handle a missing count.
        /// </summary>
        private Nullable<int> expecting;
        private Nullable<int> usable;

        public Nullable<int> Expecting
        {
            get { return expecting; }
            set { expecting = value; }
        }

        public Nullable<int> Usable
        {
            get { return usable; }
            set { usable = value; }
        }
    }
}
