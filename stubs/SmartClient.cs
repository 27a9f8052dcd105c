using System;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.SmartClient.Library
{
    /// <summary>
    /// Base of the presenters: the view sets itself as View, the builder injects the work item.
    /// </summary>
    public abstract class Presenter<TView> : IDisposable, IBuilderAware
    {
        #region Properties
        public TView View { get; set; }

        [ServiceDependency]
        public WorkItem WorkItem { get; internal set; }
        #endregion

        #region Builder notifications
        public virtual void OnViewReady()
        {
        }

        public virtual void OnBuiltUp(string id)
        {
        }

        public virtual void OnTearingDown()
        {
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Safe to call more than once, also after the work item has been terminated.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Leaving the work item unwires the presenter, so a disposed one gets no more events.
            if (disposing && this.WorkItem != null)
            {
                this.WorkItem.Items.Remove(this);
            }
        }
        #endregion
    }

    /// <summary>
    /// Base of the controllers of controlled work items.
    /// </summary>
    public abstract class WorkItemController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; internal set; }

        public virtual void Run()
        {
        }
    }

    /// <summary>
    /// A work item whose controller is built inside it when the work item is added to its parent;
    /// Run runs the controller.
    /// </summary>
    public class ControlledWorkItem<TController> : WorkItem
    {
        public TController Controller { get; private set; }

        internal override void OnAttached()
        {
            this.Controller = (TController)this.Items.AddNew(typeof(TController), null);
        }

        protected override void OnRunStarted()
        {
            var controller = this.Controller as WorkItemController;
            if (controller != null)
            {
                controller.Run();
            }
        }
    }

    /// <summary>
    /// Scopes writes to a State: disposing puts back exactly the keys and values it had when the
    /// scope began. Scopes nest.
    /// </summary>
    public class VolatileState : IDisposable
    {
        private readonly State state;
        private readonly Dictionary<string, object> saved;
        private bool disposed;

        public VolatileState(State state)
        {
            this.state = state;
            this.saved = state.Snapshot();
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.state.Restore(this.saved);
            }
        }
    }

    /// <summary>
    /// Base of the modules the host loads: built with the root work item, then Load is called.
    /// </summary>
    public abstract class MyModule
    {
        protected WorkItem _rootWorkItem;

        protected MyModule(WorkItem rootWorkItem)
        {
            this._rootWorkItem = rootWorkItem;
        }

        public virtual void Load()
        {
        }

        /// <summary>
        /// The module's settings, for the host to load and save.
        /// </summary>
        public virtual ApplicationSettingsBase[] Settings
        {
            get { return new ApplicationSettingsBase[0]; }
        }
    }
}
