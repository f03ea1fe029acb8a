/*
 * WCF message contract whose SOAP body carries an aircraft part and a date, both wrapped in one
 * DemandRequest element.
 */
namespace GALMEMEX.Mfg.SCM.Svc.WCF.MessageContracts
{
    using System;
    using System.ServiceModel;
    using GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts;


    /// <summary>
    /// The wrapper name and namespace fix the XML element around the body members, so changing
    /// either breaks messages from clients built against the old contract.
    /// </summary>
    [MessageContract(WrapperName="DemandRequest", WrapperNamespace="http://partsupply.example/mfg/scm/services/2008/02")]
    public class DemandRequest
    {
        AircraftPart aircraftPart;
        /// <summary>
        /// Left unset, this stays DateTime.MinValue and is still serialized.
        /// </summary>
        DateTime date;

        public DemandRequest()
        {
        }

        [MessageBodyMember(Name="AircraftPart")]
        public AircraftPart AircraftPart
        {
            get { return aircraftPart; }
            set { aircraftPart = value; }
        }

        [MessageBodyMember(Name = "Date")]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }
}
