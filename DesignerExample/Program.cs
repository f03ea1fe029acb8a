/*
 * Runs the service contract designer's import steps from the console and stands in for the
 * designer around them. Main picks a mode from its arguments. In import-assembly mode it builds a
 * model store holding the named contracts and a dictionary of designer services, composes the
 * command extension over a selection context on that store, then queries and executes the command.
 * In import-wsdl mode it builds a bare store and feeds a WSDL file through a WSDL importer and a
 * model generator. Both modes end by printing the store's model, so the store is created before
 * any other step.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel.Description;
using System.Xml.Schema;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Diagrams;
using Microsoft.VisualStudio.Modeling.Diagrams.ExtensionEnablement;
using Microsoft.VisualStudio.Modeling.ExtensionEnablement;
using Microsoft.VisualStudio.Modeling.Integration;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell.Interop;
using RENVEVIK.ServiceFactory.ImportFromAssembly;
using VelriMex.ServiceFactory.ImportWsdl;
using WsdlDescription = System.Web.Services.Description.ServiceDescription;

namespace DesignerExample
{
    /// <summary>
    /// Does the modeling designer's part around this project's designer steps:
    /// DesignerExample import-wsdl FILE | import-assembly CONTRACT...
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // At least one contract name must follow the mode, and each name becomes a service
            // contract in the store the command sees.
            if (args.Length > 1 && args[0] == "import-assembly")
            {
                // Settings written by the command persist between runs in this file under the
                // user's application data folder.
                string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DesignerExample.settings.xml");
                Store store = CreateModelStore(CreateDesignerServices(settingsFile), args.Skip(1).ToArray());
                // The selection context carries the store and a client view on a fresh diagram, so
                // IsDiagramSelected reports true.
                ICommandExtension command = ComposeCommand(new SelectionContext { CurrentStore = store, DiagramClientView = new DiagramClientView(new Diagram()) });
                MenuCommand menuCommand = new MenuCommand();
                // QueryStatus fills Visible and Enabled on the menu command; the status is
                // printed, but Execute runs whatever it reports.
                command.QueryStatus(menuCommand);
                Console.WriteLine(command.Text + ": Visible=" + menuCommand.Visible + " Enabled=" + menuCommand.Enabled);
                command.Execute(menuCommand);
                PrintModel(store);
                return 0;
            }
            // Exactly one file argument is allowed, and its path is made absolute before reading.
            if (args.Length == 2 && args[0] == "import-wsdl")
            {
                // Null binds to the services parameter and the contract list is empty, so the
                // store has no designer services and the model starts with no contracts.
                Store store = CreateModelStore(null);
                ImportWsdl(store, Path.GetFullPath(args[1]));
                PrintModel(store);
                return 0;
            }
            Console.Error.WriteLine("usage: DesignerExample import-wsdl FILE | import-assembly CONTRACT...");
            // Exit code 2 marks a usage error; both modes return 0 once they finish.
            return 2;
        }

        /// <summary>A store holding a service contract model with the named service contracts.</summary>
        public static Store CreateModelStore(IServiceProvider services, params string[] serviceContractNames)
        {
            // The store is built with the service contract domain model, and the given services
            // answer the store's GetService calls.
            Store store = new Store(services, typeof(ServiceContractModel));
            // Creating elements needs an open transaction, which is committed once the root and
            // every contract exist.
            using (Transaction transaction = store.TransactionManager.BeginTransaction())
            {
                // There is one root model element per store; PrintModel later finds it as the
                // first ServiceContractModel.
                ServiceContractModel model = (ServiceContractModel)store.ElementFactory.CreateElement(ServiceContractModel.DomainClassId);
                foreach (string name in serviceContractNames)
                {
                    ServiceContract contract = (ServiceContract)store.ElementFactory.CreateElement(ServiceContract.DomainClassId);
                    contract.Name = name;
                    contract.Namespace = "http://example.org/services";
                    model.ServiceContracts.Add(contract);
                }
                transaction.Commit();
            }
            return store;
        }

        /// <summary>The services that the designer's store hands out.</summary>
        public static IServiceProvider CreateDesignerServices(string settingsFile)
        {
            // The project item's key is the EnvDTE.ProjectItem type found in the command's
            // assembly, where that interop type is embedded, so lookups made there with its own
            // type match; if the assembly holds no such type, the null key makes the initializer
            // throw.
            return new Services
            {
                { typeof(SModelBus), new ModelBus() },
                { typeof(SVsStatusbar), new ConsoleStatusbar() },
                { typeof(WritableSettingsStore), new WritableSettingsStore(settingsFile) },
                { typeof(DslDesignerCommand).Assembly.GetType("EnvDTE.ProjectItem"), ProjectItem.Create() }
            };
        }

        /// <summary>
        /// A type-keyed dictionary serves as the store's service provider; adding the same type
        /// twice throws.
        /// </summary>
        private class Services : System.Collections.Generic.Dictionary<Type, object>, IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                object service;
                // Unregistered service types yield null rather than an exception.
                return TryGetValue(serviceType, out service) ? service : null;
            }
        }

        /// <summary>Composes the designer's command extensions of RENVEVIK.ImportFromAssembly as the designer does.</summary>
        public static ICommandExtension ComposeCommand(IVsSelectionContext selectionContext)
        {
            // The catalog covers only the command's assembly, so only its exports are found.
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(DslDesignerCommand).Assembly));
            // Registers the selection context as an export, so parts that import
            // IVsSelectionContext receive this instance.
            container.ComposeExportedValue(selectionContext);
            // Throws unless the catalog holds exactly one ICommandExtension export.
            return container.GetExportedValue<ICommandExtension>();
        }

        public class SelectionContext : IVsSelectionContext
        {
            public Store CurrentStore { get; set; }

            public DiagramClientView DiagramClientView { get; set; }

            /// <summary>
            /// True whenever a client view is set, and Main always sets one.
            /// </summary>
            public bool IsDiagramSelected()
            {
                return DiagramClientView != null;
            }
        }

        /// <summary>
        /// A plain holder that QueryStatus writes and Main reads back.
        /// </summary>
        public class MenuCommand : IMenuCommand
        {
            public bool Visible { get; set; }

            public bool Enabled { get; set; }
        }

        /// <summary>
        /// The model file's item in the designer's project. RENVEVIK.ImportFromAssembly's EnvDTE interfaces are embedded
        /// interop types that other assemblies cannot name, so the item and its project are proxies.
        /// </summary>
        public class ProjectItem : RealProxy
        {
            /// <summary>
            /// The assembly whose embedded EnvDTE types the proxies impersonate.
            /// </summary>
            private static readonly Assembly Interop = typeof(DslDesignerCommand).Assembly;

            public ProjectItem(string typeName) : base(Interop.GetType(typeName))
            {
            }

            public static object Create()
            {
                // Callers receive the transparent proxy, which routes every member call to Invoke.
                return new ProjectItem("EnvDTE.ProjectItem").GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Only get_ContainingProject yields another proxy, typed as EnvDTE.Project; every
                // other call, such as reading the project's unique name, returns the fixed project
                // path, so a settings collection keyed by project ends in
                // DesignerExample\DesignerExample.csproj.
                object result = call.MethodName == "get_ContainingProject"
                    ? new ProjectItem("EnvDTE.Project").GetTransparentProxy()
                    : "DesignerExample\\DesignerExample.csproj";
                // No out arguments are returned, and the call context is passed back unchanged.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static void ImportWsdl(Store store, string fileName)
        {
            WsdlImporter importer;
            ServiceContractModelGenerator generator = CreateGenerator(store, fileName, out importer);
            // Any answer other than y cancels the generation, including end of input, where
            // ReadLine gives null.
            generator.ModelCanceling += (sender, e) =>
            {
                Console.WriteLine(e.Message);
                Console.Write("Go on? (y/n) ");
                e.Cancel = Console.ReadLine() != "y";
            };
            generator.ModelUpdated += (sender, e) => Console.WriteLine("Updated: " + e.Data);
            // Both handlers are attached before Generate, so no event raised during generation is
            // missed.
            generator.Generate(importer);
        }

        /// <summary>
        /// Reads the WSDL file and its inline schemas, each with the file as its source, into a
        /// WSDL importer and a generator for the store, as the designer's WSDL import step does.
        /// </summary>
        public static ServiceContractModelGenerator CreateGenerator(Store store, string fileName, out WsdlImporter importer)
        {
            // The second argument asks the reader to validate the document as it reads.
            WsdlDescription description = WsdlDescription.Read(fileName, true);
            MetadataSet metadata = new MetadataSet();
            metadata.MetadataSections.Add(MetadataSection.CreateFromServiceDescription(description));
            XmlSchemaSet schemas = new XmlSchemaSet();
            // Each inline schema goes into the schema set for the generator and also into the
            // metadata as its own section, next to the WSDL section.
            foreach (XmlSchema schema in description.Types.Schemas)
            {
                // The source is set before the schema is added, which ties each schema to the WSDL
                // file's path.
                schema.SourceUri = fileName;
                schemas.Add(schema);
                metadata.MetadataSections.Add(MetadataSection.CreateFromSchema(schema));
            }
            importer = new WsdlImporter(metadata);
            return new ServiceContractModelGenerator(store, schemas);
        }

        public static void PrintModel(Store store)
        {
            // First throws if the store holds no ServiceContractModel; CreateModelStore always
            // creates one.
            ServiceContractModel model = store.ElementDirectory.FindElements<ServiceContractModel>().First();
            // Services are listed first, with an empty name when no contract is linked.
            foreach (Service service in model.Services)
                Console.WriteLine("Service " + service.Name + " -> " + (service.ServiceContract == null ? "" : service.ServiceContract.Name));
            foreach (ServiceContract contract in model.ServiceContracts)
            {
                Console.WriteLine("ServiceContract " + contract.Name + " (" + contract.Namespace + ")");
                foreach (Operation operation in contract.Operations)
                {
                    Console.WriteLine("  Operation " + operation.Name + " action=" + operation.Action + " replyAction=" + operation.ReplyAction
                        + " oneWay=" + operation.IsOneWay + " request=" + Name(operation.Request) + " response=" + Name(operation.Response));
                    foreach (Fault fault in operation.Faults)
                        Console.WriteLine("    Fault " + fault.Name + " " + Describe(fault));
                }
            }
            foreach (MessageBase message in model.Messages)
            {
                Console.WriteLine("Message " + message.Name + " wrapped=" + message.IsWrapped + " " + Describe(message));
                // Only the Message kind of MessageBase has parts to list.
                Message typed = message as Message;
                if (typed != null)
                    foreach (MessagePart part in typed.MessageParts)
                        Console.WriteLine("  Part " + part.Name + " " + Describe(part));
            }
            Console.WriteLine("SerializerType " + model.SerializerType);
        }

        private static string Name(MessageBase message)
        {
            // A dash marks an operation that has no request or no response.
            return message == null ? "-" : message.Name;
        }

        /// <summary>The element or type that an element refers to.</summary>
        private static string Describe(ModelElement element)
        {
            // Reflection looks for a property named Element first and then Type, so a part whose
            // Type is System.Int32 prints type=System.Int32.
            var property = element.GetType().GetProperty("Element") ?? element.GetType().GetProperty("Type");
            // Elements with neither property are described as an empty string.
            return property == null ? "" : property.Name.ToLowerInvariant() + "=" + property.GetValue(element, null);
        }
    }
}
