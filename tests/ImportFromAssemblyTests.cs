/*
 * Tests ImportFromAssembly by importing this test assembly's own interfaces into a fresh model
 * store and checking the operations, messages, parts, counts and error messages it produces.
 * CreateStore builds a store holding the named service contracts; DslDesignerCommandTests reuses
 * it too. Import runs one import and records every ElementImported payload in the instance list.
 * Each test varies ImportFromAssembyOptions or the inputs and reads the result back through
 * ServiceFactoryModelHelper. The last tests cover the static helpers and VSSettingsHelper scoping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using RENVEVIK.ServiceFactory;
using RENVEVIK.ServiceFactory.ImportFromAssembly;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Named in the data-contracts file, so a parameter or return of this type becomes a
    /// data-contract part, shown by its element name.
    /// </summary>
    public class Order
    {
    }

    public interface IOrderBase
    {
        void Ping();
    }

    /// <summary>
    /// Inherits Ping: the import lists GetOrder and Cancel first, then the inherited Ping.
    /// </summary>
    public interface IOrderService : IOrderBase
    {
        /// <summary>
        /// Only three operations come out of this interface, so the property does not become one.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The ref parameter appears in both request and response, the out parameter only in the
        /// response, and the return value first in the response.
        /// </summary>
        Order GetOrder(int id, ref string note, out bool found);

        /// <summary>
        /// IDisposable can't be a message part: it produces an error, but Cancel is still created
        /// with just the order part.
        /// </summary>
        void Cancel(Order order, IDisposable handle);
    }

    public class ImportFromAssemblyTests
    {
        /// <summary>
        /// Written once for the class, then shared by every test and by the designer tests.
        /// </summary>
        public static readonly string DataContractsFile = WriteDataContracts();
        /// <summary>
        /// xUnit builds a new class instance per test, so each test starts with an empty list.
        /// </summary>
        private readonly List<string> imported = new List<string>();

        private static string WriteDataContracts()
        {
            string fileName = Path.GetTempFileName();
            // Defines Order as a data contract and OrderFault as a fault contract for the
            // data-contract and fault tests.
            File.WriteAllText(fileName, "<dataContractModel><dataContract name=\"Order\" /><faultContract name=\"OrderFault\" /></dataContractModel>");
            return fileName;
        }

        public static Store CreateStore(params string[] contracts)
        {
            // Each store gets its own settings path under a random temp name, so settings from one
            // test don't reach another.
            return DesignerExample.Program.CreateModelStore(DesignerExample.Program.CreateDesignerServices(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.xml")), contracts);
        }

        private ImportFromAssembly Import(Store store, ImportFromAssembyOptions options, string typeName = "Tests.IOrderService", string contract = "OrderService")
        {
            // The import is disposed before it is returned, and the tests still read its counts
            // and ErrorMessages afterwards.
            using (var import = new ImportFromAssembly())
            {
                import.ElementImported += (s, e) => imported.Add(e.Data);
                import.ImportOperationsFromDataType(store, contract, typeof(Order).Assembly.Location, typeName, options);
                return import;
            }
        }

        private static ServiceContractModel Model(Store store)
        {
            return ServiceFactoryModelHelper.GetServiceContractModel(store);
        }

        private static Operation Op(Store store, string name)
        {
            // Reads only the first contract; with two contracts, tests must put the target one
            // first.
            return Model(store).ServiceContracts[0].Operations.Find(o => o.Name == name);
        }

        private static IEnumerable<string> Parts(MessageBase message)
        {
            // Primitive parts show their CLR type name, data-contract parts the element name of
            // the referenced contract. Any other part kind fails the cast.
            return ((Message)message).MessageParts.Select(p => p.Name + ":" + (p is PrimitiveMessagePart ? ((PrimitiveMessagePart)p).Type : ((DataContractMessagePart)p).Type.ElementName));
        }

        [Fact]
        public void ImportCreatesOperationsAndMessagesFromTheMethods()
        {
            Store store = CreateStore("OrderService");
            ImportFromAssembly import = Import(store, new ImportFromAssembyOptions { DataContractsFileName = DataContractsFile });

            // Declared methods come first, then inherited ones; the property adds none.
            Assert.Equal(new[] { "GetOrder", "Cancel", "Ping" }, Model(store).ServiceContracts[0].Operations.Select(o => o.Name));
            Assert.Equal(3, Model(store).Operations.Count);
            Operation getOrder = Op(store, "GetOrder");
            // The action is a base namespace, then the contract name, then the operation name.
            Assert.Equal("http://example.org/services/OrderService/GetOrder", getOrder.Action);
            Assert.Equal(new[] { "id:System.Int32", "note:System.String" }, Parts(getOrder.Request));
            Assert.Equal(new[] { "GetOrderResult:Order", "note:System.String", "found:System.Boolean" }, Parts(getOrder.Response));
            Assert.Equal(new[] { "order:Order" }, Parts(Op(store, "Cancel").Request));
            // A void method with no ref or out parameters gets no response. The parameterless Ping
            // gets no request.
            Assert.Null(Op(store, "Cancel").Response);
            Assert.Null(Op(store, "Ping").Request);
            Assert.Contains(import.ErrorMessages, m => m.StartsWith("Type 'System.IDisposable' can not be used as a MessagePart."));
            // 6 = GetOrderRequest + GetOrderResponse + GetOrder + CancelRequest + Cancel + Ping,
            // the same elements, in order, as the ElementImported list.
            Assert.Equal(6, import.CreatedCount);
            Assert.Equal(6, import.ImportedCount);
            Assert.Equal(new[] { "GetOrderRequest", "GetOrderResponse", "GetOrder", "CancelRequest", "Cancel", "Ping" }, imported);
        }

        [Fact]
        public void ExistingElementsAreKeptUnlessOverwriteIsSet()
        {
            Store store = CreateStore("OrderService");
            Import(store, new ImportFromAssembyOptions());
            // Store changes must run inside a committed transaction.
            using (Transaction t = store.TransactionManager.BeginTransaction())
            {
                Op(store, "Ping").Action = "custom";
                ((Message)Op(store, "GetOrder").Request).MessageParts[0].Delete();
                t.Commit();
            }

            // Default options: both edits survive. All 6 elements count as imported, but none as
            // created or updated.
            ImportFromAssembly kept = Import(store, new ImportFromAssembyOptions());
            Assert.Equal("custom", Op(store, "Ping").Action);
            Assert.Single(Parts(Op(store, "GetOrder").Request));
            Assert.Equal(0, kept.CreatedCount + kept.UpdatedCount);
            Assert.Equal(6, kept.ImportedCount);

            // With overwrite, the action and the deleted part come back, and all 6 elements count
            // as updated.
            ImportFromAssembly overwritten = Import(store, new ImportFromAssembyOptions { OverwriteSettingsForExistingElements = true });
            Assert.Equal("http://example.org/services/OrderService/Ping", Op(store, "Ping").Action);
            Assert.Equal(2, Parts(Op(store, "GetOrder").Request).Count());
            Assert.Equal(6, overwritten.UpdatedCount);
        }

        [Fact]
        public void RemovesOperationsWithoutMethodAndUnreferencedMessages()
        {
            Store store = CreateStore("OrderService");
            using (Transaction t = store.TransactionManager.BeginTransaction())
            {
                // The operation is added to both the contract and the model's own Operations list,
                // matching how imported operations are stored. The import interface has no Old
                // method.
                Operation old = (Operation)store.ElementFactory.CreateElement(Operation.DomainClassId);
                old.Name = "Old";
                Model(store).ServiceContracts[0].Operations.Add(old);
                Model(store).Operations.Add(old);
                Message orphan = (Message)store.ElementFactory.CreateElement(Message.DomainClassId);
                orphan.Name = "Orphan";
                // The orphan message is linked to no operation.
                Model(store).Messages.Add(orphan);
                t.Commit();
            }
            Import(store, new ImportFromAssembyOptions());
            // Without the remove options, both extras stay.
            Assert.NotNull(Op(store, "Old"));
            Assert.Contains(Model(store).Messages, m => m.Name == "Orphan");

            Import(store, new ImportFromAssembyOptions { RemoveInexistentOperations = true, RemoveUnreferencedMessages = true });
            Assert.Null(Op(store, "Old"));
            Assert.DoesNotContain(Model(store).Operations, o => o.Name == "Old");
            Assert.DoesNotContain(Model(store).Messages, m => m.Name == "Orphan");
            // 3 = GetOrderRequest, GetOrderResponse and CancelRequest; Ping's request is not kept.
            Assert.Equal(3, Model(store).Messages.Count);
        }

        [Fact]
        public void OptionsSetDummyRequestReplyActionOneWayAndWrapped()
        {
            Store store = CreateStore("OrderService");
            Import(store, new ImportFromAssembyOptions
            {
                GenerateDummyRequestForMethodsWithoutParameters = true,
                SetReplyActionSameAsAction = true,
                SetIsOneWayDependingOnResponse = true,
                SetIsWrappedDependingOnMessagePartCount = true
            });
            Operation ping = Op(store, "Ping"), getOrder = Op(store, "GetOrder");
            // The dummy request for the parameterless Ping is named PingRequest and has no parts.
            Assert.Equal("PingRequest", ping.Request.Name);
            Assert.Empty(Parts(ping.Request));
            // With SetIsOneWayDependingOnResponse, Ping (no response) is one-way and GetOrder
            // (with response) is not.
            Assert.True(ping.IsOneWay);
            Assert.False(getOrder.IsOneWay);
            Assert.Equal(getOrder.Action, getOrder.ReplyAction);
            // With these options, the two-part GetOrder request is unwrapped and the empty
            // PingRequest is wrapped.
            Assert.False(getOrder.Request.IsWrapped);
            Assert.True(ping.Request.IsWrapped);
        }

        [Fact]
        public void FaultContractIsAddedToEachOperationOrWarnedAbout()
        {
            Store store = CreateStore("OrderService");
            Import(store, new ImportFromAssembyOptions { DataContractsFileName = DataContractsFile, FaultContractName = "OrderFault" });
            // Each of the 3 operations gets exactly one fault, of type OrderFault.
            Assert.All(Model(store).Operations, o => Assert.Equal("OrderFault", ((DataContractFault)o.Faults.Single()).Type.ElementName));

            // A fresh store, so no faults are left from the first import.
            store = CreateStore("OrderService");
            ImportFromAssembly import = Import(store, new ImportFromAssembyOptions { DataContractsFileName = DataContractsFile, FaultContractName = "Missing" });
            Assert.All(Model(store).Operations, o => Assert.Empty(o.Faults));
            // An unknown fault name adds no fault and reports each operation; Ping's message is
            // checked.
            Assert.Contains("Fault contract Missing for operation Ping not found in current RENVEVIK project.", import.ErrorMessages);
        }

        [Fact]
        public void ErrorsLeaveTheModelUnchanged()
        {
            Store store = CreateStore("OrderService", "Other");
            // An unknown type gives exactly one error, naming the type and the assembly path.
            ImportFromAssembly import = Import(store, new ImportFromAssembyOptions(), "Tests.Nope");
            Assert.Equal(new[] { "Type Tests.Nope not found in assembly " + typeof(Order).Assembly.Location }, import.ErrorMessages);
            import = Import(store, new ImportFromAssembyOptions(), contract: "Nope");
            Assert.StartsWith("Service contract Nope not found", import.ErrorMessages.Single());

            string broken = Path.GetTempFileName();
            // Truncated XML makes the data-contracts file unreadable: one error, and nothing is
            // added. FindElements confirms no Operation exists anywhere in the store, even outside
            // the model's lists.
            File.WriteAllText(broken, "<dataContractModel>");
            import = Import(store, new ImportFromAssembyOptions { DataContractsFileName = broken });
            Assert.Single(import.ErrorMessages);
            Assert.Empty(Model(store).Operations);
            Assert.Empty(Model(store).Messages);
            Assert.Empty(store.ElementDirectory.FindElements<Operation>());
        }

        [Fact]
        public void GetServiceContractFallsBackToTheOnlyContract()
        {
            // A single contract is returned whatever name is asked for; with two, an unknown name
            // gives null.
            Assert.Equal("OrderService", ServiceFactoryModelHelper.GetServiceContract(CreateStore("OrderService"), "Nope").Name);
            Assert.Null(ServiceFactoryModelHelper.GetServiceContract(CreateStore("OrderService", "Other"), "Nope"));
        }

        [Fact]
        public void GetDataTypesToImportFromAppliesTheSelector()
        {
            string assembly = typeof(Order).Assembly.Location;
            // The selector filters the exported types: interfaces only excludes the class Order,
            // and an always-true selector keeps it.
            List<string> interfaces = ImportFromAssembly.GetDataTypesToImportFrom(assembly, t => t.IsInterface).Select(t => t.Name).ToList();
            Assert.Contains("IOrderService", interfaces);
            Assert.DoesNotContain("Order", interfaces);
            Assert.Contains("Order", ImportFromAssembly.GetDataTypesToImportFrom(assembly, t => true).Select(t => t.Name));
            Assert.Equal("OrderService", ImportFromAssembly.GetServiceContractNameFromTypeName(typeof(IOrderService)));
            Assert.Equal("Order", ImportFromAssembly.GetServiceContractNameFromTypeName(typeof(Order)));
        }

        [Fact]
        public void SettingsAreKeptPerProject()
        {
            // A store with no contracts is enough for settings.
            Store store = CreateStore();
            new VSSettingsHelper(store, "ServiceFactory", false).Set("AutoLayout", true);
            bool value;
            Assert.True(new VSSettingsHelper(store, "ServiceFactory", false).TryGet("AutoLayout", out value));
            Assert.True(value);
            // The same key written with false is not found when true is passed, so the two flags
            // read different scopes.
            Assert.False(new VSSettingsHelper(store, "ServiceFactory", true).TryGet("AutoLayout", out value));
        }
    }
}
