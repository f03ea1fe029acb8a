using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Description;
using System.Xml.Schema;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using VelriMex.ServiceFactory.ImportWsdl;
using WsdlDescription = System.Web.Services.Description.ServiceDescription;

namespace DesignerExample
{
    /// <summary>
    /// Does the modeling designer's part around this project's designer steps:
    /// DesignerExample import-wsdl FILE
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "import-wsdl")
            {
                Store store = CreateModelStore(null);
                ImportWsdl(store, Path.GetFullPath(args[1]));
                PrintModel(store);
                return 0;
            }
            Console.Error.WriteLine("usage: DesignerExample import-wsdl FILE");
            return 2;
        }

        /// <summary>A store holding an empty service contract model.</summary>
        public static Store CreateModelStore(IServiceProvider services)
        {
            Store store = new Store(services, typeof(ServiceContractModel));
            using (Transaction transaction = store.TransactionManager.BeginTransaction())
            {
                store.ElementFactory.CreateElement(ServiceContractModel.DomainClassId);
                transaction.Commit();
            }
            return store;
        }

        private static void ImportWsdl(Store store, string fileName)
        {
            WsdlDescription description = WsdlDescription.Read(fileName, true);
            MetadataSet metadata = new MetadataSet();
            metadata.MetadataSections.Add(MetadataSection.CreateFromServiceDescription(description));
            XmlSchemaSet schemas = new XmlSchemaSet();
            foreach (XmlSchema schema in description.Types.Schemas)
            {
                schema.SourceUri = fileName;
                schemas.Add(schema);
                metadata.MetadataSections.Add(MetadataSection.CreateFromSchema(schema));
            }
            ServiceContractModelGenerator generator = new ServiceContractModelGenerator(store, schemas);
            generator.ModelCanceling += (sender, e) =>
            {
                Console.WriteLine(e.Message);
                Console.Write("Go on? (y/n) ");
                e.Cancel = Console.ReadLine() != "y";
            };
            generator.ModelUpdated += (sender, e) => Console.WriteLine("Updated: " + e.Data);
            generator.Generate(new WsdlImporter(metadata));
        }

        public static void PrintModel(Store store)
        {
            ServiceContractModel model = store.ElementDirectory.FindElements<ServiceContractModel>().First();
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
                Message typed = message as Message;
                if (typed != null)
                    foreach (MessagePart part in typed.MessageParts)
                        Console.WriteLine("  Part " + part.Name + " " + Describe(part));
            }
            Console.WriteLine("SerializerType " + model.SerializerType);
        }

        private static string Name(MessageBase message)
        {
            return message == null ? "-" : message.Name;
        }

        /// <summary>The element or type that an element refers to.</summary>
        private static string Describe(ModelElement element)
        {
            var property = element.GetType().GetProperty("Element") ?? element.GetType().GetProperty("Type");
            return property == null ? "" : property.Name.ToLowerInvariant() + "=" + property.GetValue(element, null);
        }
    }
}
