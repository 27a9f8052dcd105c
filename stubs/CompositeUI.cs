using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>
    /// Lifecycle state of a work item.
    /// </summary>
    public enum WorkItemStatus
    {
        Active,
        Inactive,
        Terminated
    }

    /// <summary>
    /// Marks a property or constructor parameter that the builder fills from the work item's services
    /// (searched upward); a <see cref="WorkItem"/> resolves to the building work item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }

    /// <summary>
    /// Told of every activation change of a work item.
    /// </summary>
    public interface IWorkItemActivationService
    {
        void ChangeStatus(WorkItem workItem);
    }

    /// <summary>
    /// A container of state, services, commands and built objects; work items form a tree under the root.
    /// </summary>
    public class WorkItem
    {
        #region Fields
        private WorkItemStatus status = WorkItemStatus.Inactive;
        // The topic table lives on the root only, so every work item of the tree shares it.
        private Dictionary<string, EventTopic> topics;
        #endregion

        #region Constructor
        public WorkItem()
        {
            this.Items = new ManagedObjectCollection<object>(this);
            this.WorkItems = new ManagedObjectCollection<WorkItem>(this);
            this.Services = new ServiceCollection(this);
            this.Commands = new CommandCollection(this);
            this.State = new State();
            this.UIExtensionSites = new UIExtensionSiteCollection(this);
            this.Workspaces = new WorkspaceCollection(this);
        }
        #endregion

        #region Properties
        public ManagedObjectCollection<object> Items { get; private set; }

        public ManagedObjectCollection<WorkItem> WorkItems { get; private set; }

        public ServiceCollection Services { get; private set; }

        public CommandCollection Commands { get; private set; }

        public State State { get; private set; }

        public UIExtensionSiteCollection UIExtensionSites { get; private set; }

        public WorkspaceCollection Workspaces { get; private set; }

        public WorkItem Parent { get; private set; }

        public WorkItem RootWorkItem
        {
            get { return this.Parent == null ? this : this.Parent.RootWorkItem; }
        }

        public WorkItemStatus Status
        {
            get { return this.status; }
        }

        internal Dictionary<string, EventTopic> Topics
        {
            get
            {
                WorkItem root = this.RootWorkItem;
                return root.topics ?? (root.topics = new Dictionary<string, EventTopic>());
            }
        }
        #endregion

        #region Events
        public event EventHandler Activated;

        public event EventHandler Deactivated;
        #endregion

        #region Lifecycle
        public void Run()
        {
            this.OnRunStarted();
        }

        protected virtual void OnRunStarted()
        {
        }

        /// <summary>
        /// Raises Activated only on a real change; an already active work item is just reported
        /// again to the activation service, which makes it the active one.
        /// </summary>
        public void Activate()
        {
            if (this.status == WorkItemStatus.Terminated)
            {
                throw new InvalidOperationException("The work item is terminated.");
            }

            bool changed = this.status != WorkItemStatus.Active;
            this.status = WorkItemStatus.Active;
            this.NotifyActivationService();
            if (changed)
            {
                this.Activated?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Deactivate()
        {
            if (this.status != WorkItemStatus.Active)
            {
                return;
            }

            this.status = WorkItemStatus.Inactive;
            this.NotifyActivationService();
            this.Deactivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Terminates the children, tears down and disposes every item, releases the state and
        /// leaves the parent.
        /// </summary>
        public void Terminate()
        {
            if (this.status == WorkItemStatus.Terminated)
            {
                throw new InvalidOperationException("The work item is already terminated.");
            }

            foreach (WorkItem child in this.WorkItems.All().Cast<WorkItem>())
            {
                child.Terminate();
            }

            // Set first, so the broker stops delivering to this work item during the teardown.
            this.status = WorkItemStatus.Terminated;
            BuiltItem[] built = this.Items.TakeAll();
            foreach (BuiltItem entry in built)
            {
                Builder.TearDown(entry);
            }

            for (int i = built.Length - 1; i >= 0; i--)
            {
                (built[i].Item as IDisposable)?.Dispose();
            }

            this.State.Clear();
            if (this.Parent != null)
            {
                this.Parent.WorkItems.Detach(this);
            }

            this.NotifyActivationService();
        }

        /// <summary>
        /// Called once the builder has placed this work item under its parent.
        /// </summary>
        internal void Attach(WorkItem parent)
        {
            this.Parent = parent;
            this.OnAttached();
        }

        internal virtual void OnAttached()
        {
        }

        internal object Resolve(Type type)
        {
            if (typeof(WorkItem).IsAssignableFrom(type) && type.IsInstanceOfType(this))
            {
                return this;
            }

            return this.Services.Get(type, true);
        }

        private void NotifyActivationService()
        {
            this.Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
        }
        #endregion
    }

    /// <summary>
    /// Keeps one branch of the work-item tree active and remembers the work item activated last.
    /// </summary>
    public class WorkItemActivationService : IWorkItemActivationService
    {
        // The service itself activates and deactivates work items; their reports are ignored meanwhile.
        private bool changing;

        public WorkItem ActiveWorkItem { get; private set; }

        public void ChangeStatus(WorkItem workItem)
        {
            if (this.changing)
            {
                return;
            }

            this.changing = true;
            try
            {
                if (workItem.Status == WorkItemStatus.Active)
                {
                    // The previous branch is switched off down to the common ancestor; the new
                    // work item's ancestors stay (or become) active.
                    for (WorkItem w = this.ActiveWorkItem; w != null && !IsSelfOrAncestor(w, workItem); w = w.Parent)
                    {
                        w.Deactivate();
                    }

                    var ancestors = new List<WorkItem>();
                    for (WorkItem w = workItem.Parent; w != null; w = w.Parent)
                    {
                        ancestors.Insert(0, w);
                    }

                    foreach (WorkItem ancestor in ancestors.Where(a => a.Status == WorkItemStatus.Inactive))
                    {
                        ancestor.Activate();
                    }

                    this.ActiveWorkItem = workItem;
                }
                else if (this.ActiveWorkItem == workItem)
                {
                    WorkItem fallback = workItem.Parent;
                    while (fallback != null && fallback.Status == WorkItemStatus.Terminated)
                    {
                        fallback = fallback.Parent;
                    }

                    this.ActiveWorkItem = fallback;
                }
            }
            finally
            {
                this.changing = false;
            }
        }

        private static bool IsSelfOrAncestor(WorkItem candidate, WorkItem workItem)
        {
            for (WorkItem w = workItem; w != null; w = w.Parent)
            {
                if (w == candidate)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Key/value state of one work item; a missing key reads as null.
    /// </summary>
    public class State
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object value;
                return this.values.TryGetValue(key, out value) ? value : null;
            }
            set { this.values[key] = value; }
        }

        internal Dictionary<string, object> Snapshot()
        {
            return new Dictionary<string, object>(this.values);
        }

        internal void Restore(Dictionary<string, object> snapshot)
        {
            this.values = new Dictionary<string, object>(snapshot);
        }

        internal void Clear()
        {
            this.values.Clear();
        }
    }

    /// <summary>
    /// Services of a work item; lookups search the ancestors too.
    /// </summary>
    public class ServiceCollection
    {
        private readonly WorkItem workItem;
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public void Add<TService>(TService serviceInstance)
        {
            this.Add(typeof(TService), serviceInstance);
        }

        public void Add(Type serviceType, object serviceInstance)
        {
            if (this.services.ContainsKey(serviceType))
            {
                throw new ArgumentException("A service of this type is already registered: " + serviceType);
            }

            this.services.Add(serviceType, serviceInstance);
        }

        /// <summary>
        /// Builds the service in this work item (it takes part in its injection, events and lifetime)
        /// and registers it under its own type.
        /// </summary>
        public TService AddNew<TService>()
        {
            return this.AddNew<TService, TService>();
        }

        public TService AddNew<TService, TRegisterAs>() where TService : TRegisterAs
        {
            var service = (TService)this.workItem.Items.AddNew(typeof(TService), null);
            this.Add(typeof(TRegisterAs), service);
            return service;
        }

        public TService Get<TService>()
        {
            return (TService)this.Get(typeof(TService), false);
        }

        public TService Get<TService>(bool ensureExists)
        {
            return (TService)this.Get(typeof(TService), ensureExists);
        }

        public object Get(Type serviceType, bool ensureExists)
        {
            for (WorkItem w = this.workItem; w != null; w = w.Parent)
            {
                object service;
                if (w.Services.services.TryGetValue(serviceType, out service))
                {
                    return service;
                }
            }

            if (ensureExists)
            {
                throw new InvalidOperationException("Service not registered: " + serviceType);
            }

            return null;
        }
    }

    /// <summary>
    /// Objects built into a work item; each takes part in the work item's injection, events,
    /// commands and lifetime.
    /// </summary>
    public class ManagedObjectCollection<TItem> where TItem : class
    {
        private readonly WorkItem workItem;
        private readonly List<BuiltItem> entries = new List<BuiltItem>();

        internal ManagedObjectCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public TTypeToBuild AddNew<TTypeToBuild>() where TTypeToBuild : TItem
        {
            return (TTypeToBuild)this.AddNew(typeof(TTypeToBuild), null);
        }

        public TTypeToBuild AddNew<TTypeToBuild>(string id) where TTypeToBuild : TItem
        {
            return (TTypeToBuild)this.AddNew(typeof(TTypeToBuild), id);
        }

        /// <summary>
        /// Builds up an existing object.
        /// </summary>
        public void Add(TItem item)
        {
            this.Add(item, null);
        }

        public void Add(TItem item, string id)
        {
            if (this.entries.Any(e => e.Item == item))
            {
                return;
            }

            this.CheckId(id);
            this.Build(item, id);
        }

        /// <summary>
        /// Local lookup by id; null when absent.
        /// </summary>
        public TTypeToGet Get<TTypeToGet>(string id) where TTypeToGet : TItem
        {
            BuiltItem entry = this.entries.FirstOrDefault(e => e.Id != null && e.Id == id);
            return entry == null ? default(TTypeToGet) : (TTypeToGet)entry.Item;
        }

        /// <summary>
        /// Tears the object down and forgets it; the caller disposes it.
        /// </summary>
        public void Remove(TItem item)
        {
            BuiltItem entry = this.entries.FirstOrDefault(e => e.Item == item);
            if (entry != null)
            {
                this.entries.Remove(entry);
                Builder.TearDown(entry);
            }
        }

        internal object AddNew(Type type, string id)
        {
            this.CheckId(id);
            return this.Build(Builder.Construct(this.workItem, type), id);
        }

        internal IEnumerable<object> All()
        {
            return this.entries.Select(e => e.Item).ToArray();
        }

        internal BuiltItem[] TakeAll()
        {
            BuiltItem[] all = this.entries.ToArray();
            this.entries.Clear();
            return all;
        }

        internal void Detach(TItem item)
        {
            this.entries.RemoveAll(e => e.Item == item);
        }

        private void CheckId(string id)
        {
            if (id != null && this.entries.Any(e => e.Id == id))
            {
                throw new ArgumentException("An item with this id already exists: " + id);
            }
        }

        private object Build(object item, string id)
        {
            var entry = new BuiltItem(item, id);
            Builder.BuildUp(this.workItem, entry);
            this.entries.Add(entry);
            return item;
        }
    }

    /// <summary>
    /// Workspaces registered by name; a lookup searches the ancestors, so the host's workspaces on
    /// the root are reachable from every work item.
    /// </summary>
    public class WorkspaceCollection
    {
        private readonly WorkItem workItem;
        private readonly Dictionary<string, IWorkspace> workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public void Add(IWorkspace workspace, string name)
        {
            this.workspaces.Add(name, workspace);
        }

        public IWorkspace this[string name]
        {
            get
            {
                for (WorkItem w = this.workItem; w != null; w = w.Parent)
                {
                    IWorkspace workspace;
                    if (w.Workspaces.workspaces.TryGetValue(name, out workspace))
                    {
                        return workspace;
                    }
                }

                throw new ArgumentException("No workspace named " + name);
            }
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Services
{
    // Callers import this namespace; an imported namespace must hold a type.
    internal static class NamespaceMarker
    {
    }
}
