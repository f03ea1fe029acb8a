// Stand-in for the data contract model of the service factory's data contract designer
// (Microsoft.Practices.ServiceFactory.DataContracts, served by no registry) and its model bus
// adapter. A data contract file is read in this plain XML form:
//   <dataContractModel>
//     <dataContract name="DemandRequest" />
//     <faultContract name="DemandNotEstablishedFault" />
//   </dataContractModel>
using System;
using System.Xml.Linq;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Integration;

namespace Microsoft.Practices.ServiceFactory.DataContracts
{
    /// <summary>The domain model of data contract stores.</summary>
    public class DataContractDslDomainModel
    {
    }

    public class DataContractModel : ModelElement
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a11");

        public LinkedElementCollection<Contract> Contracts { get { return Links<Contract>("Contracts"); } }
    }

    public abstract class Contract : ModelElement
    {
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }
    }

    /// <summary>A data contract, the type of a message part.</summary>
    public class DataContract : Contract
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a12");
    }

    public class FaultContract : Contract
    {
        public static readonly Guid DomainClassId = new Guid("6f0b1b37-3c1a-4d53-9b39-1c3b0d6b1a13");
    }

    public class DataContractDslSerializationHelper
    {
        public static readonly DataContractDslSerializationHelper Instance = new DataContractDslSerializationHelper();

        /// <summary>Reads a data contract file into the store; the store's transaction is the caller's.</summary>
        public DataContractModel LoadModel(Store store, string fileName, object schemaResolver, object validationController, object serializerLocator)
        {
            // This stub ignores the schema resolver, the validation controller and the serializer
            // locator. The DSL's generated serialization helper uses them to check the file
            // against its schema and to validate the model as it loads.
            DataContractModel model = (DataContractModel)store.ElementFactory.CreateElement(DataContractModel.DomainClassId);
            foreach (XElement element in XDocument.Load(fileName).Root.Elements())
            {
                Guid domainClassId = element.Name.LocalName == "faultContract" ? FaultContract.DomainClassId : DataContract.DomainClassId;
                Contract contract = (Contract)store.ElementFactory.CreateElement(domainClassId);
                contract.Name = (string)element.Attribute("name");
                model.Contracts.Add(contract);
            }
            return model;
        }
    }
}

namespace Microsoft.Practices.ServiceFactory.DataContracts.ModelBusAdapters
{
    /// <summary>Opens a data contract file for the model bus.</summary>
    public class DataContractDslAdapter : ModelBusAdapter
    {
        public const string AdapterId = "Microsoft.Practices.ServiceFactory.DataContracts.DataContractDslAdapter";
        private readonly ModelBusReference reference;

        public DataContractDslAdapter(ModelBusReference reference)
        {
            this.reference = reference;
            Store store = new Store(typeof(DataContractDslDomainModel));
            using (Transaction transaction = store.TransactionManager.BeginTransaction())
            {
                ModelRoot = DataContractDslSerializationHelper.Instance.LoadModel(store, reference.ModelLocation, null, null, null);
                transaction.Commit();
            }
        }

        public DataContractModel ModelRoot { get; private set; }

        public override ModelBusReference GetElementReference(ModelElement element)
        {
            return new ModelBusReference(reference.ModelBus, AdapterId, reference.ModelLocation, ((Contract)element).Name);
        }
    }

    public class DataContractDslAdapterManager : ModelBusAdapterManager
    {
        public DataContractDslAdapterManager(IModelBus modelBus) : base(modelBus)
        {
        }

        public override ModelBusReference CreateReference(params object[] modelLocatorInfo)
        {
            return new ModelBusReference(ModelBus, DataContractDslAdapter.AdapterId, (string)modelLocatorInfo[0], null);
        }

        public override ModelBusAdapter CreateAdapter(ModelBusReference reference)
        {
            return new DataContractDslAdapter(reference);
        }
    }
}
