/*
 * Static helpers over the Visual Studio modeling store for the service contract and data contract
 * models. They find the service contract model and its contracts in a store, and create stores.
 * They load a data contract model file inside a transaction and build model bus references to a
 * data contract model and to one named contract in it. They also create an extender object for an
 * element that has an extension provider. The methods keep no state of their own, and each works
 * on the store, reference or element it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceFactory.ServiceContracts;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Integration;
using Microsoft.Practices.ServiceFactory.DataContracts;
using Microsoft.Practices.ServiceFactory.DataContracts.ModelBusAdapters;
using Microsoft.Practices.Modeling.ExtensionProvider.Helpers;
using Microsoft.VisualStudio.Modeling.Diagrams;
using Microsoft.Practices.Modeling.ExtensionProvider.Extension;
using Microsoft.Practices.Modeling.Dsl.Integration.Helpers;

namespace RENVEVIK.ServiceFactory
{
    public static class ServiceFactoryModelHelper
    {
        #region Public methods

        public static ServiceContractModel GetServiceContractModel(Store store)
        {
            return DomainModelHelper.GetElement<ServiceContractModel>(store);
        }
        
        public static IEnumerable<ServiceContract> GetServiceContracts(ServiceContractModel model)
        {
            // ToList copies the contracts into a new list, so later changes to the model's
            // collection do not show up in the returned sequence.
            return model.ServiceContracts.ToList();
        }

        public static IEnumerable<ServiceContract> GetServiceContracts(Store store)
        {
            return GetServiceContractModel(store).ServiceContracts.ToList();
        }
        
        public static ServiceContract GetServiceContract(Store store, string serviceContractName)
        {
            ServiceContractModel serviceContractModel = GetServiceContractModel(store);
            // The first attempt is an exact, case-sensitive name match.
            ServiceContract serviceContract = serviceContractModel.ServiceContracts.Find(
                sc => sc.Name == serviceContractName);
            // With no match, a model holding exactly one contract returns that contract whatever
            // the name; with zero, two or more contracts the result is null. For example, asking
            // for a missing name in a model with a single contract still returns that contract.
            return serviceContract ?? (serviceContractModel.ServiceContracts.Count == 1
                                           ? serviceContractModel.ServiceContracts[0]
                                           : null);
        }

        public static Store CreateStore<T>()
        {
            // The type argument is handed to the Store constructor as the domain model type to
            // load.
            return new Store(typeof (T));
        }

        public static DataContractModel LoadDataContractModel(Store store, string fileName)
        {
            DataContractModel model = null;
            // Loading runs inside a transaction that is committed only after LoadModel returns; if
            // LoadModel throws, the transaction is disposed without a commit.
            using (Transaction transaction = store.TransactionManager.BeginTransaction("Load model"))
            {
                model = DataContractDslSerializationHelper.Instance.LoadModel(store, fileName, null, null, null);
 
                transaction.Commit();
            }
            return model;
        }

        public static ModelBusReference LoadDataContractModelReference(Store store, string fileName)
        {
            // The model bus service is taken from the store, and the adapter manager named by the
            // id string creates a reference to the given file; the manager is disposed once the
            // reference is made.
            IModelBus modelBus = store.GetService(typeof(SModelBus)) as IModelBus;
            using(ModelBusAdapterManager manager = modelBus.GetAdapterManager("Microsoft.Practices.ServiceFactory.DataContracts.DataContractDslAdapter"))
            {
                return manager.CreateReference(fileName);
            }
        }

        public static ModelBusReference LoadDataContractReference(Store store, ModelBusReference dataContractModelReference, string name)
        {
            ModelBusReference reference = null;
            // The adapter is opened from the model reference and disposed after the lookup.
            using (DataContractDslAdapter adapter = dataContractModelReference.ModelBus.CreateAdapter(dataContractModelReference)
                                      as DataContractDslAdapter)
            {
                DataContractModel rootModel = adapter.ModelRoot;
                // The first contract whose name matches exactly is used; if none matches, the
                // method returns null.
                Contract contract = rootModel.Contracts.Where(myContract => myContract.Name == name).FirstOrDefault();
                if (contract != null)
                {
                    reference = adapter.GetElementReference(contract);
                }
            }
            return reference;
        }

        // Create the Extender of an element
        public static Object CreateObjectExtender<T>(T extensibleObject) where T : ModelElement, IExtensibleObject
        {
            // Returns null when the element has no extension provider; otherwise the helper builds
            // the extender from that provider for the element.
            var helper = new ExtensionProviderHelper(extensibleObject);

            if (helper != null &&
                extensibleObject.ExtensionProvider != null)
            {
                return helper.CreateObjectExtender(extensibleObject.ExtensionProvider, extensibleObject);
            }
            else
            {
                return null;
            }
        }


        #endregion
    }
}
