/*
 * Tests the parts-management WCF sample. The first test hosts the service on a free loopback port,
 * calls it through BasicHttpBinding, and uses the Trace line from the policy-injection proxy as
 * proof that the call went through interception. The others check
 * PolicyInjectionInstanceProvider's argument checks, the level translator, and a
 * DataContractSerializer round trip of AircraftPart with nested vendor contacts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using GALMEMEX.Mfg.SCM.Svc.WCF.BusinessEntities;
using GALMEMEX.Mfg.SCM.Svc.WCF.DataContracts;
using GALMEMEX.Mfg.SCM.Svc.WCF.MessageContracts;
using GALMEMEX.Mfg.SCM.Svc.WCF.ServiceContracts;
using GALMEMEX.Mfg.SCM.Svc.WCF.ServiceImplementation;
using VelriMex.Services;
using Xunit;

namespace Tests
{
    public class PartsMgmtServiceTests
    {
        [Fact]
        public void HostedServiceAnswersAndLogsThroughPolicyInjection()
        {
            // Captures Trace output in memory; the proxy in PolicyInjector writes its line there.
            var listener = new TextWriterTraceListener(new StringWriter());
            Trace.Listeners.Add(listener);
            // Port 0 lets the OS pick a free port. It is read and released so the service host can
            // bind it.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            string address = "http://localhost:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/PartsMgmtService";
            tcp.Stop();
            ServiceHost host = PartsMgmtHost.Program.CreateHost(address);
            try
            {
                host.Open();
                var factory = new ChannelFactory<IPartsMgmtServiceContract>(new BasicHttpBinding(), address);
                // The reply is ignored; only the trace line matters.
                factory.CreateChannel().GetRequirementDemand(new DemandRequest { AircraftPart = new AircraftPart { Part = "Flap" }, Date = DateTime.Today });
                factory.Close();
            }
            finally
            {
                // Closed in finally, and the listener removed, so later tests don't write into
                // this StringWriter.
                host.Close();
                Trace.Listeners.Remove(listener);
            }
            listener.Flush();
            // Matches the proxy's "Policy '{tag}': {class}.{method}" format. It appears only if
            // GetRequirementDemand on PartsMgmtService carries a Logging tag.
            Assert.Contains("Policy 'Logging': PartsMgmtService.GetRequirementDemand", listener.Writer.ToString());
        }

        [Fact]
        public void InstanceProviderRejectsClassContractAndNonMarshalByRefService()
        {
            // Passing the service class itself to the constructor is rejected.
            Assert.Throws<ArgumentException>(() => new PolicyInjectionInstanceProvider(typeof(PartsMgmtService)));
            // A null type is accepted here, and the failure comes from GetInstance, for a context
            // whose host serves PartsMgmtService. The host is never opened.
            var provider = new PolicyInjectionInstanceProvider(null);
            var context = new InstanceContext(new ServiceHost(typeof(PartsMgmtService)));
            Assert.Throws<ArgumentException>(() => provider.GetInstance(context));
        }

        [Fact]
        public void TranslatesBetweenItemLevelAndPartLevel()
        {
            // IncomingLevel maps to Expecting and OnhandLevel to Usable.
            ItemLevel item = TranslateBetweenItemLevelAndPartLevel.TranslatePartLevelToItemLevel(new PartLevel { IncomingLevel = 3, OnhandLevel = 7 });
            Assert.Equal(3, item.Expecting);
            Assert.Equal(7, item.Usable);
            // A null Usable stays null in OnhandLevel instead of becoming 0.
            PartLevel part = TranslateBetweenItemLevelAndPartLevel.TranslateItemLevelToPartLevel(new ItemLevel { Expecting = 5, Usable = null });
            Assert.Equal(5, part.IncomingLevel);
            Assert.Null(part.OnhandLevel);
        }

        [Fact]
        public void AircraftPartRoundTripKeepsAMissingPhoneNumberTypeNull()
        {
            // Bob has no PhoneNumberType set.
            var contacts = new Contacts { new Contact { Name = "Ann", PhoneNumberType = PhoneNumberType.Mobile }, new Contact { Name = "Bob" } };
            var part = new AircraftPart { Part = "Flap", PreferredVendor = new Vendor { Address = "Dock 4", Contacts = contacts } };
            var serializer = new DataContractSerializer(typeof(AircraftPart));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, part);
            // Rewinds the stream so ReadObject starts at the beginning.
            stream.Position = 0;
            var copy = (AircraftPart)serializer.ReadObject(stream);
            Assert.Equal("Dock 4", copy.PreferredVendor.Address);
            Assert.Equal(PhoneNumberType.Mobile, copy.PreferredVendor.Contacts[0].PhoneNumberType);
            Assert.Equal("Bob", copy.PreferredVendor.Contacts[1].Name);
            // The missing phone type comes back as null, not as the enum's default value.
            Assert.Null(copy.PreferredVendor.Contacts[1].PhoneNumberType);
        }
    }
}
