// Stand-in for the model bus of Visual Studio's modeling SDK (Microsoft.VisualStudio.Modeling.Integration,
// served by no registry): references to models and their elements, opened through adapters.
using System;
using Microsoft.Practices.ServiceFactory.DataContracts.ModelBusAdapters;

namespace Microsoft.VisualStudio.Modeling.Integration
{
    /// <summary>The service type under which the store hands out the model bus.</summary>
    public class SModelBus
    {
    }

    public interface IModelBus
    {
        ModelBusAdapterManager GetAdapterManager(string adapterId);

        ModelBusAdapter CreateAdapter(ModelBusReference reference);
    }

    /// <summary>The designer's model bus; it knows the data contract adapter.</summary>
    public class ModelBus : IModelBus
    {
        public ModelBusAdapterManager GetAdapterManager(string adapterId)
        {
            if (adapterId != DataContractDslAdapter.AdapterId) throw new ArgumentException("No adapter " + adapterId, "adapterId");
            return new DataContractDslAdapterManager(this);
        }

        public ModelBusAdapter CreateAdapter(ModelBusReference reference)
        {
            using (ModelBusAdapterManager manager = GetAdapterManager(reference.AdapterId))
            {
                return manager.CreateAdapter(reference);
            }
        }
    }

    /// <summary>Points at a model file, or at an element of it when ElementName is set.</summary>
    public class ModelBusReference
    {
        public ModelBusReference(IModelBus modelBus, string adapterId, string modelLocation, string elementName)
        {
            ModelBus = modelBus;
            AdapterId = adapterId;
            ModelLocation = modelLocation;
            ElementName = elementName;
        }

        public IModelBus ModelBus { get; private set; }

        public string AdapterId { get; private set; }

        public string ModelLocation { get; private set; }

        public string ElementName { get; private set; }

        public override string ToString()
        {
            return ElementName == null ? ModelLocation : ElementName + " in " + ModelLocation;
        }
    }

    public abstract class ModelBusAdapterManager : IDisposable
    {
        protected ModelBusAdapterManager(IModelBus modelBus)
        {
            ModelBus = modelBus;
        }

        public IModelBus ModelBus { get; private set; }

        public abstract ModelBusReference CreateReference(params object[] modelLocatorInfo);

        public abstract ModelBusAdapter CreateAdapter(ModelBusReference reference);

        public void Dispose()
        {
        }
    }

    public abstract class ModelBusAdapter : IDisposable
    {
        public abstract ModelBusReference GetElementReference(ModelElement element);

        public void Dispose()
        {
        }
    }
}
