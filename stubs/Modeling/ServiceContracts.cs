// Stand-in for the service contract model of the service-contract designer
// (Microsoft.Practices.ServiceFactory.ServiceContracts, served by no registry): the domain classes
// with the properties this project sets and reads.
using System;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Integration;

namespace Microsoft.Practices.ServiceFactory.ServiceContracts
{
    public enum SerializerType { DataContractSerializer, XmlSerializer }

    public enum BindingStyle { Document, Rpc }

    public abstract class NamedElement : ModelElement
    {
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }

        public string Remarks { get { return GetValue<string>("Remarks"); } set { SetValue("Remarks", value); } }
    }

    public class ServiceContractModel : NamedElement
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a01");

        public SerializerType SerializerType { get { return GetValue<SerializerType>("SerializerType"); } set { SetValue("SerializerType", value); } }

        public LinkedElementCollection<Service> Services { get { return Links<Service>("Services"); } }

        public LinkedElementCollection<ServiceContract> ServiceContracts { get { return Links<ServiceContract>("ServiceContracts"); } }

        public LinkedElementCollection<Operation> Operations { get { return Links<Operation>("Operations"); } }

        public LinkedElementCollection<MessageBase> Messages { get { return Links<MessageBase>("Messages"); } }
    }

    public class Service : NamedElement
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a02");

        public string Namespace { get { return GetValue<string>("Namespace"); } set { SetValue("Namespace", value); } }

        public ServiceContract ServiceContract { get { return GetValue<ServiceContract>("ServiceContract"); } set { SetValue("ServiceContract", value); } }
    }

    public class ServiceContract : NamedElement
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a03");

        public string Namespace { get { return GetValue<string>("Namespace"); } set { SetValue("Namespace", value); } }

        public LinkedElementCollection<Operation> Operations { get { return Links<Operation>("Operations"); } }
    }

    public class Operation : NamedElement
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a04");

        public string Action { get { return GetValue<string>("Action"); } set { SetValue("Action", value); } }

        public string ReplyAction { get { return GetValue<string>("ReplyAction"); } set { SetValue("ReplyAction", value); } }

        public bool IsOneWay { get { return GetValue<bool>("IsOneWay"); } set { SetValue("IsOneWay", value); } }

        public MessageBase Request { get { return GetValue<MessageBase>("Request"); } set { SetValue("Request", value); } }

        public MessageBase Response { get { return GetValue<MessageBase>("Response"); } set { SetValue("Response", value); } }

        public LinkedElementCollection<Fault> Faults { get { return Links<Fault>("Faults"); } }
    }

    public abstract class MessageBase : NamedElement
    {
        public string Namespace { get { return GetValue<string>("Namespace"); } set { SetValue("Namespace", value); } }

        public bool IsWrapped { get { return GetValue<bool>("IsWrapped"); } set { SetValue("IsWrapped", value); } }
    }

    /// <summary>A message given by one schema element.</summary>
    public class XsdMessage : MessageBase
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a05");

        public string Element { get { return GetValue<string>("Element"); } set { SetValue("Element", value); } }
    }

    /// <summary>A message made of parts.</summary>
    public class Message : MessageBase
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a06");

        public LinkedElementCollection<MessagePart> MessageParts { get { return Links<MessagePart>("MessageParts"); } }
    }

    public abstract class MessagePart : NamedElement
    {
    }

    public class PrimitiveMessagePart : MessagePart
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a07");

        public string Type { get { return GetValue<string>("Type"); } set { SetValue("Type", value); } }
    }

    public abstract class Fault : NamedElement
    {
    }

    /// <summary>A fault given by one schema element.</summary>
    public class XsdElementFault : Fault
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a08");

        public string Element { get { return GetValue<string>("Element"); } set { SetValue("Element", value); } }
    }

    /// <summary>A message part whose type is a data contract of a data contract model.</summary>
    public class DataContractMessagePart : MessagePart
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a09");

        public ModelBusReference Type { get { return GetValue<ModelBusReference>("Type"); } set { SetValue("Type", value); } }
    }

    /// <summary>A fault whose type is a fault contract of a data contract model.</summary>
    public class DataContractFault : Fault
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a0a");

        public ModelBusReference Type { get { return GetValue<ModelBusReference>("Type"); } set { SetValue("Type", value); } }
    }
}
