// Stand-in for the DSL store of Visual Studio's modeling SDK (Microsoft.VisualStudio.Modeling),
// which no registry serves: only the members this project calls. Elements, their properties and
// their links live in memory; a transaction disposed without Commit undoes what was done in it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.VisualStudio.Modeling
{
    public class Store : IServiceProvider, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        internal readonly List<ModelElement> Elements = new List<ModelElement>();
        internal readonly List<IUndoableList> Collections = new List<IUndoableList>();

        /// <summary>
        /// The domain model types are ignored here. The real store loads those domain models and so
        /// learns their domain classes.
        /// </summary>
        public Store(params Type[] domainModelTypes)
        {
            TransactionManager = new TransactionManager();
            ElementFactory = new ElementFactory(this);
            ElementDirectory = new ElementDirectory(this);
        }

        public Store(IServiceProvider serviceProvider, params Type[] domainModelTypes) : this(domainModelTypes)
        {
            this.serviceProvider = serviceProvider;
        }

        public TransactionManager TransactionManager { get; private set; }

        public ElementFactory ElementFactory { get; private set; }

        public ElementDirectory ElementDirectory { get; private set; }

        public object GetService(Type serviceType)
        {
            return serviceProvider == null ? null : serviceProvider.GetService(serviceType);
        }

        /// <summary>
        /// This stub's Dispose does nothing. The real store releases its contents when it is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class TransactionManager
    {
        internal Transaction Current;

        public Transaction BeginTransaction()
        {
            return BeginTransaction(string.Empty);
        }

        public Transaction BeginTransaction(string name)
        {
            return Current = new Transaction(this, Current, name);
        }

        /// <summary>Keeps how to undo a change while a transaction is open.</summary>
        internal void Record(Action undo)
        {
            // With no open transaction, this stub applies the change and merely records no undo
            // for it. The real store rejects changes made outside a transaction and throws.
            if (Current != null) Current.Undo.Add(undo);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        private readonly Transaction parent;
        private bool done;
        internal readonly List<Action> Undo = new List<Action>();

        internal Transaction(TransactionManager manager, Transaction parent, string name)
        {
            this.manager = manager;
            this.parent = parent;
            Name = name;
        }

        public string Name { get; private set; }

        public void Commit()
        {
            if (parent != null) parent.Undo.AddRange(Undo);
            Undo.Clear();
            End();
        }

        public void Dispose()
        {
            if (done) return;
            for (int i = Undo.Count - 1; i >= 0; i--) Undo[i]();
            End();
        }

        private void End()
        {
            done = true;
            manager.Current = parent;
        }
    }

    public class ElementFactory
    {
        private static Dictionary<Guid, Type> domainClasses;
        private readonly Store store;

        internal ElementFactory(Store store)
        {
            this.store = store;
        }

        /// <summary>Creates an element of the domain class whose static DomainClassId is given.</summary>
        public ModelElement CreateElement(Guid domainClassId)
        {
            if (domainClasses == null)
            {
                // Unlike the real store, which resolves domain classes from its loaded domain
                // models, this stub looks them up by reflection. It reads the static DomainClassId
                // fields of the concrete ModelElement types in this assembly, and an unknown id
                // throws KeyNotFoundException.
                domainClasses = typeof(ModelElement).Assembly.GetTypes()
                    .Where(t => typeof(ModelElement).IsAssignableFrom(t) && !t.IsAbstract && t.GetField("DomainClassId") != null)
                    .ToDictionary(t => (Guid)t.GetField("DomainClassId").GetValue(null));
            }
            ModelElement element = (ModelElement)Activator.CreateInstance(domainClasses[domainClassId]);
            element.Store = store;
            store.Elements.Add(element);
            store.TransactionManager.Record(() => store.Elements.Remove(element));
            return element;
        }
    }

    public class ElementDirectory
    {
        private readonly Store store;

        internal ElementDirectory(Store store)
        {
            this.store = store;
        }

        public IEnumerable<T> FindElements<T>() where T : ModelElement
        {
            return store.Elements.OfType<T>().ToList();
        }
    }

    /// <summary>Base of all domain classes; property values are kept so that a rollback can restore them.</summary>
    public abstract class ModelElement
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Store Store { get; internal set; }

        protected T GetValue<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        protected void SetValue<T>(string name, T value)
        {
            object old;
            bool had = values.TryGetValue(name, out old);
            values[name] = value;
            if (Store != null) Store.TransactionManager.Record(() => { if (had) values[name] = old; else values.Remove(name); });
        }

        /// <summary>A collection of elements linked to this one.</summary>
        protected LinkedElementCollection<T> Links<T>(string name) where T : ModelElement
        {
            object value;
            if (!values.TryGetValue(name, out value)) values[name] = value = new LinkedElementCollection<T>(this);
            return (LinkedElementCollection<T>)value;
        }

        /// <summary>Removes the element from the store and from every collection that links it.</summary>
        public void Delete()
        {
            foreach (IUndoableList collection in Store.Collections) collection.RemoveElement(this);
            Store.Elements.Remove(this);
            Store.TransactionManager.Record(() => Store.Elements.Add(this));
        }
    }

    internal interface IUndoableList
    {
        void RemoveElement(ModelElement element);
    }

    public class LinkedElementCollection<T> : IEnumerable<T>, IUndoableList where T : ModelElement
    {
        private readonly List<T> items = new List<T>();
        private readonly ModelElement owner;

        internal LinkedElementCollection(ModelElement owner)
        {
            this.owner = owner;
            if (owner.Store != null) owner.Store.Collections.Add(this);
        }

        public int Count { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } }

        public void Add(T element)
        {
            items.Add(element);
            Record(() => items.Remove(element));
        }

        public bool Remove(T element)
        {
            int index = items.IndexOf(element);
            if (index < 0) return false;
            items.RemoveAt(index);
            Record(() => items.Insert(index, element));
            return true;
        }

        public T Find(Predicate<T> match)
        {
            return items.Find(match);
        }

        void IUndoableList.RemoveElement(ModelElement element)
        {
            T item = element as T;
            if (item != null) Remove(item);
        }

        private void Record(Action undo)
        {
            if (owner.Store != null) owner.Store.TransactionManager.Record(undo);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
