/*
 * Tests ServiceContractModelGenerator on Data/orders.wsdl, optionally edited by string
 * replacements and written to a temp file. Import builds a fresh store and generator through
 * DesignerExample.Program, and records every ModelUpdated payload and ModelCanceling message in
 * the instance lists. The tests check the services, contracts, operations, messages, faults and
 * chosen serializer that end up in the store. They also check that a schema the
 * DataContractSerializer can't handle asks first, and that answering cancel leaves the store with
 * just the empty model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Description;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using VelriMex.ServiceFactory.ImportWsdl;
using Xunit;

namespace Tests
{
    public class ServiceContractModelGeneratorTests
    {
        /// <summary>
        /// Fresh for each test, but they add up when one test calls Import twice.
        /// </summary>
        private readonly List<string> updated = new List<string>();
        private readonly List<string> cancelMessages = new List<string>();

        /// <summary>Imports Data/orders.wsdl, changed by the replacements, as the designer does; answers ModelCanceling with cancel.</summary>
        private Store Import(bool cancel, params string[] replacements)
        {
            string wsdl = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "orders.wsdl"));
            // Replacements come in old, new pairs; an odd count throws on i + 1. Replace changes
            // every match, and text that is not found leaves the WSDL unchanged without error.
            for (int i = 0; i < replacements.Length; i += 2) wsdl = wsdl.Replace(replacements[i], replacements[i + 1]);
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, wsdl);
            Store store = DesignerExample.Program.CreateModelStore(null);
            WsdlImporter importer;
            ServiceContractModelGenerator generator = DesignerExample.Program.CreateGenerator(store, fileName, out importer);
            generator.ModelUpdated += (s, e) => updated.Add(e.Data);
            // Records each prompt, then answers it with the test's cancel flag.
            generator.ModelCanceling += (s, e) => { cancelMessages.Add(e.Message); e.Cancel = cancel; };
            generator.Generate(importer);
            return store;
        }

        private static ServiceContractModel Model(Store store)
        {
            // Single also asserts that the store holds exactly one model.
            return store.ElementDirectory.FindElements<ServiceContractModel>().Single();
        }

        [Fact]
        public void GenerateFillsTheModel()
        {
            // Cancel is true, but this WSDL raises no ModelCanceling, so the flag has no effect
            // here.
            ServiceContractModel model = Model(Import(true));
            Assert.Equal(new[] { "OrderService", "NotifyService" }, model.Services.Select(s => s.Name));
            Assert.Equal(new[] { "OrderPort", "NotifyPort" }, model.ServiceContracts.Select(c => c.Name));
            Operation getOrder = model.ServiceContracts[0].Operations.Single();
            Assert.Equal("urn:orders/GetOrder", getOrder.Action);
            Assert.False(getOrder.IsOneWay);
            // Element references end in "#" plus the element name.
            Assert.EndsWith("#GetOrder", ((XsdMessage)getOrder.Request).Element);
            Assert.Equal("GetOrderResponse", getOrder.Response.Name);
            Assert.EndsWith("#OrderFault", ((XsdElementFault)getOrder.Faults.Single()).Element);
            Operation notify = model.ServiceContracts[1].Operations.Single();
            // Notify has no output message, so it becomes one-way.
            Assert.True(notify.IsOneWay);
            Assert.Equal(new[] { "text:xsd:string", "count:xsd:int" },
                ((Message)notify.Request).MessageParts.Cast<PrimitiveMessagePart>().Select(p => p.Name + ":" + p.Type));
            // 3 messages for GetOrder's request and response and Notify's request.
            Assert.Equal(3, model.Messages.Count);
            Assert.Contains("GetOrder", updated);
            Assert.Contains("NotifyService", updated);
            Assert.Empty(cancelMessages);
        }

        [Fact]
        public void WsdlOfPrimitivePartsOnlyIsImportedWithTheDataContractSerializer()
        {
            // Turns the opening and closing schema tags into comment markers, so the schema is
            // removed. With primitive parts only, the generator picks the DataContractSerializer.
            ServiceContractModel model = Model(Import(true, "<xsd:schema targetNamespace=\"urn:orders\" elementFormDefault=\"qualified\">", "<!--", "</xsd:schema>", "-->"));
            Assert.Equal(SerializerType.DataContractSerializer, model.SerializerType);
            Assert.Equal(new[] { "OrderService", "NotifyService" }, model.Services.Select(s => s.Name));
            Assert.Equal(new[] { "text", "count" }, ((Message)model.ServiceContracts[1].Operations.Single().Request).MessageParts.Select(p => p.Name));
        }

        [Fact]
        public void FaultNamedWithFaultSuffixIsRetriedWithoutItAndAnUnresolvedOneIsSkipped()
        {
            // The renamed element OrderFaultFault doesn't exist, and dropping the Fault suffix
            // finds OrderFault.
            ServiceContractModel model = Model(Import(true, "element=\"tns:OrderFault\"", "element=\"tns:OrderFaultFault\""));
            Assert.EndsWith("#OrderFault", ((XsdElementFault)model.Operations.First().Faults.Single()).Element);

            var error = new StringWriter();
            TextWriter original = Console.Error;
            Console.SetError(error);
            try
            {
                // Console.Error is redirected because an unresolved fault is reported there. It is
                // restored in finally.
                model = Model(Import(true, "element=\"tns:OrderFault\"", "element=\"tns:Missing\""));
            }
            finally
            {
                Console.SetError(original);
            }
            // Missing can't be resolved, so the fault is skipped, and the error output names
            // GetOrderFault.
            Assert.Empty(model.Operations.First().Faults);
            Assert.Contains("GetOrderFault", error.ToString());
        }

        [Fact]
        public void SchemaTheDataContractSerializerCannotTakeAsksAndCancelLeavesTheStoreUntouched()
        {
            // Must match the WSDL text exactly, including the newline and indentation: the end of
            // GetOrder's complex type up to the GetOrderResponse element.
            const string rush = "</xsd:sequence></xsd:complexType>\n      </xsd:element>\n      <xsd:element name=\"GetOrderResponse\">";
            // Adds an xsd:attribute to GetOrder's type. The DataContractSerializer doesn't support
            // schema attributes, so the generator must ask before switching.
            string[] withAttribute = { rush, rush.Replace("</xsd:sequence>", "</xsd:sequence><xsd:attribute name=\"Rush\" type=\"xsd:boolean\"/>") };
            Store store = Import(true, withAttribute);
            Assert.Single(cancelMessages);
            // Answering cancel asks once and leaves only the model element, still set to the
            // DataContractSerializer.
            Assert.Single(store.ElementDirectory.FindElements<ModelElement>());
            Assert.Equal(SerializerType.DataContractSerializer, Model(store).SerializerType);

            // Declining cancel switches to the XmlSerializer and imports both contracts.
            ServiceContractModel model = Model(Import(false, withAttribute));
            Assert.Equal(SerializerType.XmlSerializer, model.SerializerType);
            Assert.Equal(2, model.ServiceContracts.Count);
        }
    }
}
