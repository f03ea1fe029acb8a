using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Schema;
using System.ServiceModel.Description;
using Microsoft.Practices.Modeling.CodeGeneration;
using Microsoft.Practices.Modeling.Common;
using Microsoft.Practices.Modeling.Common.Logging;
using Microsoft.Practices.Modeling.Dsl.Integration.Helpers;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.Practices.ServiceFactory.Description;
using Microsoft.VisualStudio.Modeling;

using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using VelriMex.ServiceFactory.ImportWsdl.Properties;

using Service = Microsoft.Practices.ServiceFactory.ServiceContracts.Service;
using Operation = Microsoft.Practices.ServiceFactory.ServiceContracts.Operation;
using Message = System.Web.Services.Description.Message;
using MessagePart = System.Web.Services.Description.MessagePart;
using ServiceDescription = System.Web.Services.Description.ServiceDescription;
namespace VelriMex.ServiceFactory.ImportWsdl
{
    /// <summary>
    /// Creates model elements from the WSDL document
    /// </summary>
    public class ServiceContractModelGenerator
    {
        #region Constants

        private const string FaultSuffix = "Fault";

        #endregion

        #region Attributes

        private Store scStore;
        private XmlSchemaSet schemas;

        #endregion

        #region Events

        /// <summary>
        /// Occur just before the wsdl importer will create a new model.        
        /// Creating a new model could produce unwanted overwrites elements.
        /// The event will enable the caller to cancel the method before this destructive operation.        
        /// </summary>
        public event EventHandler<MessageCancelEventArgs> ModelCanceling;

        /// <summary>
        /// Occur once the model was updated
        /// </summary>
        public event EventHandler<EventArgs<string>> ModelUpdated;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instances of the class.
        /// </summary>
        /// <param name="scStore">Destination model store</param>
        /// <param name="schemas">Optional schemas which are resolved lazly during generation.</param>
        public ServiceContractModelGenerator(Store scStore, XmlSchemaSet schemas)
        {
            Guard.ArgumentNotNull(scStore, "scStore");
            Guard.ArgumentNotNull(schemas, "schemas");

            this.scStore = scStore;
            this.schemas = schemas;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Iterates the wsdl document and creates the model elements.
        /// </summary>
        /// <param name="importer">The wsdl importer</param>
        public void Generate(WsdlImporter importer)
        {
            Guard.ArgumentNotNull(importer, "importer");

            // One transaction covers every document. Any return before Commit leaves it
            // uncommitted, and the Modeling SDK rolls back an uncommitted transaction on dispose,
            // so nothing from this call stays in the store.
            using (Transaction t = scStore.TransactionManager.BeginTransaction())
            {
                ServiceContractModel scModel = StoreUtility.GetElement<ServiceContractModel>(scStore);
                // If there is no model, no documents, or CanGenerate says no, the block is skipped
                // and nothing is committed. That also discards a serializer change CanGenerate may
                // have made.
                if (scModel != null && 
                    importer.WsdlDocuments.Count > 0 && 
                    CanGenerate(importer, scModel))
                {
                    foreach (ServiceDescription desc in importer.WsdlDocuments)
                    {
                        // Create the Services, Service Contracts and Operations contracts of the WSDL file
                        // If the importer is cancelled, we rollback the model

                        if (CancelOnValidationWarnings(desc.ValidationWarnings))
                        {
                            // Cancelling here discards the elements already built from earlier
                            // documents as well, because they share the transaction.
                            return;
                        }

                        foreach (System.Web.Services.Description.Service service in desc.Services)
                        {
                            Service scService = CreateService(service);

                            // Port types are read per document, not per service. Each service in a
                            // document therefore builds fresh contracts for the same port types,
                            // and each one replaces the same-named contract added for the previous
                            // service.
                            foreach (PortType portType in GetPortTypes(desc))
                            {
                                ServiceContract scServiceContract = CreateServiceContract(portType);

                                // We don't create binding contract for now. In the future, this will
                                // be an option for the end-user if he wants to use WSDL Bindings or
                                // SvcUtil attributes.
                                foreach (System.Web.Services.Description.Operation operation in portType.Operations)
                                {
                                    Operation scOperation = CreateOperationContract(operation);

                                    // If the same operation already exists, we replace it. This will occur
                                    // when the service is consumed by two different service contracts, including the 
                                    // same operations
                                    AddLinkedElement<Operation>(scModel.Operations, scOperation);

                                    scServiceContract.Operations.Add(scOperation);
                                    RaiseModelUpdatedEvent(scOperation.Name);
                                }

                                AddLinkedElement<ServiceContract>(scModel.ServiceContracts, scServiceContract);

                                // A service holds one contract, so with several port types the
                                // last one assigned remains.
                                scService.ServiceContract = scServiceContract;
                                RaiseModelUpdatedEvent(scServiceContract.Name);
                            }

                            AddLinkedElement<Service>(scModel.Services, scService);
                            RaiseModelUpdatedEvent(scService.Name);
                        }
                    }

                    t.Commit();
                }
            }
        }

        private Service CreateService(System.Web.Services.Description.Service descService)
        {
            Service scService = (Service)scStore.ElementFactory.CreateElement(Service.DomainClassId);
            scService.Name = Utility.ToPascalCase(descService.Name);
            scService.Namespace = descService.ServiceDescription.TargetNamespace;
            scService.Remarks = descService.Documentation;
            return scService;
        }

        private ServiceContract CreateServiceContract(PortType portType)
        {
            ServiceContract contract = (ServiceContract)scStore.ElementFactory.CreateElement(ServiceContract.DomainClassId);
            contract.Name = Utility.ToPascalCase(portType.Name);
            contract.Namespace = portType.ServiceDescription.TargetNamespace;
            contract.Remarks = portType.Documentation;
            return contract;
        }

        private Operation CreateOperationContract(System.Web.Services.Description.Operation operation)
        {
            Operation contract = (Operation)scStore.ElementFactory.CreateElement(Operation.DomainClassId);
            contract.Name = Utility.ToPascalCase(operation.Name);
            contract.Action = GetAction(operation);
            contract.Remarks = operation.Documentation;

            // Create an element fault for each operation fault
            foreach (OperationFault descFault in operation.Faults)
            {
                XsdElementFault scFault = (XsdElementFault)scStore.ElementFactory.CreateElement(XsdElementFault.DomainClassId);

                // Building the element moniker removes the namespace usage,
                // resulting in an exception when the element is unqualified.
                // So we need to get the name of the fault after it has been resolved.
                string name = descFault.Message.Name;
                string ns = descFault.Message.Namespace;

                // Sometimes the OperationFault refers to a message with
                // conventional name with the Fault suffix, such as MyMethodFault. 
                // Sometimes the underlying message referenced only by part.
                // In the case where part is used, the name of the fault used 
                // by consumers is the name of the element in the part. 
                // If we don't do this, an unexpected fault type name gets generated, 
                // such as MyMethodMyMethodFaultFault
                if (operation.PortType.ServiceDescription.Messages[descFault.Message.Name]  != null &&
                    operation.PortType.ServiceDescription.Messages[descFault.Message.Name].Parts.Count > 0)
                {
                    MessagePart part = operation.PortType.ServiceDescription.Messages[descFault.Message.Name].Parts[0];
                    name = part.Element.Name;
                    ns = part.Element.Namespace;
                }
                // BuildElementMoniker rewrites name through ref: to the resolved type name on
                // success, to null on failure. This copy keeps the lookup name for the retry
                // below.
                string faultName = name;
                scFault.Element = BuildElementMoniker(ref name, ns);

                // .NET WSDL generator adds the Fault suffix to the message name.
                // If the fault element is not resolved, normalize the name.
                if (scFault.Element == null)
                {
                    // For example, "GetOrderFault" is retried as "GetOrder".
                    name = NormalizeFaultName(faultName);
                    scFault.Element = BuildElementMoniker(ref name, ns);
                }

                // .NET doesn't set the element if the fault is unqualified,
                // which typically occurs when the fault is simple string
                // message Faultxxx { xsd:string }. In this case, we cannot 
                // properly generate the fault and should skip.
                if (name == null)
                {
                    Logger.Write(
                        string.Format(CultureInfo.CurrentCulture, 
                        Resources.FaultElementNotResolved, descFault.Message.Name), 
                        System.Diagnostics.TraceEventType.Warning);
                    continue;
                }

                scFault.Name = Utility.ToPascalCase(name);
                scFault.Remarks = descFault.Documentation;
                contract.Faults.Add(scFault);
            }

            // Create the input and output messages
            foreach (OperationMessage operationMessage in operation.Messages)
            {
                // An empty qualified name means the operation message references no message, so no
                // request or response is set for it.
                if (!operationMessage.Message.IsEmpty)
                {
                    if (operationMessage is OperationInput)
                    {
                        contract.Request = CreateMessageContract(operationMessage);
                    }
                    else if (operationMessage is OperationOutput)
                    {
                        contract.Response = CreateMessageContract(operationMessage);
                    }
                }
            }

            // Skipped faults are not counted. An operation whose only faults failed to resolve
            // with a request and no response is marked one-way.
            contract.IsOneWay = contract.Request != null && contract.Response == null && contract.Faults.Count == 0;

            return contract;
        }

        private MessageBase CreateMessageContract(OperationMessage operationMessage)
        {
            Message message = GetMessage(operationMessage.Message, operationMessage.Operation.PortType.ServiceDescription);
            MessageBase contract = null;

            if (message != null)
            {                
                string name = message.Name;                
                string elementName = null;
                string element = CreateElement(message, ref elementName);
                // This lookup runs before anything is created. When a message is found it is
                // returned as it is, and its Remarks stay unchanged.
                contract = FindExisting(name, operationMessage.Message.Namespace);

                // Create a message contract only if the message references an element.
                if (!string.IsNullOrWhiteSpace(element) && contract == null)
                {
                    // elementName is non-empty only when the schema lookup resolved a complex
                    // type. Otherwise the message is built from primitive parts.
                    if (!string.IsNullOrEmpty(elementName))
                    {
                        XsdMessage scMessage = (XsdMessage)scStore.ElementFactory.CreateElement(XsdMessage.DomainClassId);
                        scMessage.Name = Utility.ToPascalCase(name);
                        scMessage.Namespace = operationMessage.Message.Namespace;
                        scMessage.Element = element;
                        scMessage.IsWrapped = false;
                        AddNewMessage(scMessage);
                        contract = scMessage;
                    }
                    else
                    {
                        Microsoft.Practices.ServiceFactory.ServiceContracts.Message scMessage =
                            (Microsoft.Practices.ServiceFactory.ServiceContracts.Message)scStore.ElementFactory.CreateElement(Microsoft.Practices.ServiceFactory.ServiceContracts.Message.DomainClassId);
                        scMessage.Name = Utility.ToPascalCase(name);
                        scMessage.Namespace = operationMessage.Message.Namespace;
                        foreach (MessagePart part in message.Parts)
                        {
                            PrimitiveMessagePart scPart =
                                (PrimitiveMessagePart)scStore.ElementFactory.CreateElement(PrimitiveMessagePart.DomainClassId);
                            scPart.Name = part.Name;
                            // CreatePrimitiveElement returns null for types outside the XML Schema
                            // namespace, so a part's Type can be null.
                            scPart.Type = CreatePrimitiveElement(part.Type.Name, part.Type.Namespace);
                            scMessage.MessageParts.Add(scPart);
                        }
                        AddNewMessage(scMessage);
                        contract = scMessage;
                    }
                    contract.Remarks = operationMessage.Documentation;
                }
            }
            return contract;
        }
        
        private void AddNewMessage(MessageBase message)
        {
            ServiceContractModel model = DomainModelHelper.GetElement<ServiceContractModel>(scStore);
            if (model != null)
            {
                AddLinkedElement<MessageBase>(model.Messages, message);
                RaiseModelUpdatedEvent(message.Name);
            }
        }

        private void AddLinkedElement<T>(LinkedElementCollection<T> collection, T element)
            where T : ModelElement
        {
            RemoveDuplicateElement<T>(collection, element);
            collection.Add(element);
        }

        private bool RemoveDuplicateElement<T>(LinkedElementCollection<T> collection, T element)
            where T : ModelElement
        {
            T existing = default(T);

            string name = GetNameProperty(element);
            if (!string.IsNullOrEmpty(name))
            {
                // Only the first same-named element is removed. Elements whose Name is null or
                // empty never replace anything.
                existing = collection.Find(match => name.Equals(GetNameProperty(match), StringComparison.OrdinalIgnoreCase));
            }

            if (existing != null)
            {
                collection.Remove(existing);
                return true;
            }

            return false;
        }

        private string GetNameProperty(ModelElement element)
        {
            // The name is read by reflection so one routine serves every element type. Types
            // without a string Name are never treated as duplicates.
            PropertyInfo p = element.GetType().GetProperty("Name");
            if (p == null) return null;

            return p.GetValue(element, null) as string;
        }

        /// <summary>
        /// Only the first part is examined. On return, name holds the resolved type name, or null
        /// if the schema lookup failed.
        /// </summary>
        private string CreateElement(Message message, ref string name)
        {
            string element = null;
            string ns = null;

            if (message.Parts.Count > 0)
            {
                // If the message is defined with a simple type instead of a complex type,
                // the element name is empty but the type name contains the element name.
                // We capture this sepecial case and extract the name from the type instead.
                name = !string.IsNullOrEmpty(message.Parts[0].Element.Name) ? message.Parts[0].Element.Name : 
                    message.Parts[0].Type.Name;
                ns = !string.IsNullOrEmpty(message.Parts[0].Element.Namespace) ? message.Parts[0].Element.Namespace :
                    message.Parts[0].Type.Namespace;
                
                element = BuildElementMoniker(ref name, ns);
                // The primitive fallback is tried only when the first part declares a type rather
                // than an element.
                if (string.IsNullOrEmpty(element) && !message.Parts[0].Type.IsEmpty)
                {
                    element = CreatePrimitiveElement(name, ns);
                }
            }

            return element;
        }

        private string CreatePrimitiveElement(string name, string ns)
        {
            string element = null;

            // For primtive types supported by SvcUtil (e.g. xsd:)
            if (ns == XmlSchema.Namespace)
            {
                // For example, the type name "string" in the XML Schema namespace becomes
                // "xsd:string". Any other namespace yields null.
                element = "xsd:" + name;
            }

            return element;
        }

        /// <summary>
        /// This only searches for MessageContract, no other types of messages are searched.
        /// </summary>
        private MessageBase FindExisting(string name, string ns)
        {
            // Every MessageBase in the store is searched, not just those linked to the model. Name
            // and namespace are compared exactly and case-sensitively, and the first match wins.
            foreach (MessageBase message in scStore.ElementDirectory.FindElements<MessageBase>())
            {
                if (message.Name == name && message.Namespace == ns)
                {
                    return message;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no schema defines the name. The caller's name is then null too.
        /// </summary>
        private string BuildElementMoniker(ref string name, string ns)
        {
            string source = GetSchemaSourceUriFromElementName(ref name, ns);
            if (!string.IsNullOrEmpty(source))
            {
                XmlSchemaElementMoniker elementMoniker = new XmlSchemaElementMoniker(source, name);
                return elementMoniker.ToString();
            }
            return source;
        }

        /// <summary>
        /// Get the SchemaSourceUri from the Element.
        /// Veriy that the resolved element is defined in a complex type with a sequence or a choice.
        /// Reset the element name to the type name containing the sequence or choice element.
        /// </summary>
        private string GetSchemaSourceUriFromElementName(ref string name, string ns)
        {
            XmlQualifiedName xmlName = new XmlQualifiedName(name, ns);
            // Schemas are tried in set order and the first qualifying match wins.
            foreach (XmlSchema schemaFromSourceUri in schemas.Schemas())
            {
                if (schemaFromSourceUri.Elements.Contains(xmlName))
                {
                    XmlSchemaElement elementFromSourceUri = schemaFromSourceUri.Elements[xmlName] as XmlSchemaElement;

                    // ElementSchemaType is filled only once the schema set is compiled. SchemaType
                    // covers an inline anonymous type in an uncompiled schema.
                    XmlSchemaComplexType complexType = (elementFromSourceUri.ElementSchemaType ?? elementFromSourceUri.SchemaType) as XmlSchemaComplexType;
                    if (complexType != null && complexType.Particle != null && complexType.ContentType != XmlSchemaContentType.Empty)
                    {
                        // For example, an element GetOrder of named type GetOrderRequest yields
                        // "GetOrderRequest". An anonymous type yields "GetOrder".
                        name = complexType.Name ?? elementFromSourceUri.Name;
                        return schemaFromSourceUri.SourceUri;
                    }
                    else
                    {
                        // The search switches to the element's declared type. xmlName stays
                        // switched for the type check below and for all later schemas.
                        xmlName = elementFromSourceUri.SchemaTypeName;
                    }
                }
                if (schemaFromSourceUri.SchemaTypes.Contains(xmlName))
                {
                    XmlSchemaComplexType complexType = schemaFromSourceUri.SchemaTypes[xmlName] as XmlSchemaComplexType;
                    if (complexType != null && complexType.Particle != null && complexType.ContentType != XmlSchemaContentType.Empty)
                    {
                        name = complexType.Name ?? xmlName.ToString();
                        return schemaFromSourceUri.SourceUri;
                    }
                }
            }
            // A null name is the failure signal that callers test.
            name = null;
            return null;
        }

        /// <summary>
        /// Fault suffix is added whenever a fault contract is generated by WSDL.exe for a named message.
        /// We need to ensure that we remove the suffix to restore the original message name
        /// </summary>
        private string NormalizeFaultName(string name)
        {
            // The comparison is ordinal and case-sensitive. "MyMethodFault" becomes "MyMethod",
            // and a bare "Fault" becomes an empty string. Because the name ends with the suffix,
            // the last index is where the suffix starts.
            if (name.EndsWith(FaultSuffix, StringComparison.InvariantCulture))
            {
                return name.Remove(name.LastIndexOf(FaultSuffix, StringComparison.InvariantCulture));
            }
            return name;
        }

        /// <summary>
        /// Checks if the generation is possible with the current model (e.g. Serializer = XmlSerializer or DataContractSerializer) 
        /// If not, asks the user if he wants to skip the generation (e.g. not generating service contracts, messages, etc)
        /// </summary>
        private bool CanGenerate(WsdlImporter importer, ServiceContractModel model)
        {
            // Can always generate with XmlSerializer
            if (model.SerializerType == SerializerType.XmlSerializer)
                return true;

            // Can't always generate with DataContractSerializer
            XmlSchemaTypeGenerator generator = new XmlSchemaTypeGenerator(false);
            try
            {
                // Zero types (primitive parts only) can be generated too.
                // Exceptions other than InvalidDataContractException propagate.
                generator.GenerateTypes(importer);
                return true;
            }
            catch (InvalidDataContractException ex)
            {
                if (!ShouldCancelProcess(new MessageCancelEventArgs(ex.Message)))
                {
                    // Generating for DataContractSerializer is not possible, fallback to XmlSerializer for generation
                    model.SerializerType = SerializerType.XmlSerializer;
                    generator = new XmlSchemaTypeGenerator(true);
                    // An exception from this second attempt is not caught.
                    generator.GenerateTypes(importer);
                    return true;
                }
                return false;
            }
        }

        private bool ShouldCancelProcess(MessageCancelEventArgs args)
        {
            // With no subscriber the import never cancels, and validation warnings and serializer
            // problems are ignored. All handlers share one args object, so the value left by the
            // last handler decides.
            if (ModelCanceling != null)
            {
                ModelCanceling(this, args);
                return args.Cancel;
            }
            return false;
        }

        private bool CancelOnValidationWarnings(StringCollection warnings)
        {
            // Each warning raises its own event. The first one answered with cancel stops the
            // loop.
            foreach (string warning in warnings)
            {
                if (ShouldCancelProcess(
                    new MessageCancelEventArgs(
                        String.Format(CultureInfo.CurrentCulture, Resources.ValidationWarnings, warning))))
                {
                    return true;
                }
            }

            return false;
        }

        private void RaiseModelUpdatedEvent(string message)
        {
            if (ModelUpdated != null)
            {
                ModelUpdated(this, new EventArgs<string>(message));
            }
        }

        #endregion

        #region Helper Functions

        private BindingCollection GetBindings(ServiceDescription description)
        {
            // If it comes from a wsdlHttpGetAddress, the WsdlImporter will import
            // the Service Description with an empty type, and include the 
            // service description in the ServiceDescriptions collection. So we
            // need to look one level deeper.
            if (description.Bindings.Count > 0)
            {
                return description.Bindings;
            }
            foreach (ServiceDescription desc in description.ServiceDescriptions)
            {
                if (desc.Bindings.Count > 0)
                {
                    return desc.Bindings;
                }
            }
            // If no nested description has bindings, the outer empty collection is returned, so
            // callers can always enumerate the result.
            return description.Bindings;
        }

        private PortTypeCollection GetPortTypes(ServiceDescription description)
        {
            // If it comes from a wsdlHttpGetAddress, the WsdlImporter will import
            // the Service Description with an empty type, and include the 
            // service description in the ServiceDescriptions collection. So we
            // need to look one level deeper.
            if (description.PortTypes.Count > 0)
            {
                return description.PortTypes;
            }
            foreach (ServiceDescription desc in description.ServiceDescriptions)
            {
                if (desc.PortTypes.Count > 0)
                {
                    return desc.PortTypes;
                }
            }
            return description.PortTypes;
        }

        private MessageCollection GetMessages(ServiceDescription description)
        {
            // If it comes from a wsdlHttpGetAddress, the WsdlImporter will import
            // the Service Description with an empty type, and include the 
            // service description in the ServiceDescriptions collection. So we
            // need to look one level deeper.
            if (description.Messages.Count > 0)
            {
                return description.Messages;
            }
            foreach (ServiceDescription desc in description.ServiceDescriptions)
            {
                if (desc.Messages.Count > 0)
                {
                    return desc.Messages;
                }
            }
            return description.Messages;
        }

        private Message GetMessage(XmlQualifiedName message, ServiceDescription description)
        {
            // Messages are matched by local name only. The namespace of the reference is not
            // compared.
            if (message.IsEmpty) return null;
            foreach (Message msg in GetMessages(description))
            {
                if (msg.Name == message.Name)
                {
                    return msg;
                }
            }
            return null;
        }

        private string GetAction(System.Web.Services.Description.Operation operation)
        {
            // SoapAction is a child of OperationBinding. To get the value
            // of the operation we have to find the corresponding operation binding
            // which will give us access to the SoapAction extension.
            foreach (Binding binding in GetBindings(operation.PortType.ServiceDescription))
            {
                foreach (OperationBinding opb in binding.Operations)
                {
                    // The first binding that has an operation of this name decides. If it carries
                    // no SoapOperationBinding, the action is null and no other binding is tried.
                    if (opb.Name == operation.Name)
                    {
                        SoapOperationBinding opbind = opb.Extensions.Find(typeof(SoapOperationBinding)) as SoapOperationBinding;
                        return opbind != null ? opbind.SoapAction : null;
                    }
                }
            }
            return null;
        }

        private BindingStyle GetBindingStyle(System.Web.Services.Description.Service service)
        {
            // Bindings which are imported from a wsdlHttpGetAddress are disconnected
            // from other services. We need to check both relations.
            BindingCollection bindings = GetBindings(service.ServiceDescription);
            foreach (Port port in service.Ports)
            {
                // Only the first port whose binding carries a SoapBinding decides the style. Ports
                // without one are passed over, and Document is the default.
                if (bindings[port.Binding.Name] != null)
                {
                    SoapBinding soapBinding = bindings[port.Binding.Name].Extensions.Find(typeof(SoapBinding)) as SoapBinding;
                    if (soapBinding != null)
                    {
                        if (soapBinding.Style == SoapBindingStyle.Rpc)
                        {
                            return BindingStyle.Rpc;
                        }
                        break;
                    }
                }
            }

            return BindingStyle.Document;
        }
        #endregion Helper Functions
    }
}
