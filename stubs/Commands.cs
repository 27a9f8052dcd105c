using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.Utility;

namespace Microsoft.Practices.CompositeUI.Commands
{
    /// <summary>
    /// Enabled runs the handlers; Disabled greys the invokers; Unavailable hides them.
    /// </summary>
    public enum CommandStatus
    {
        Enabled,
        Disabled,
        Unavailable
    }

    /// <summary>
    /// Binds a public (object, EventArgs) method to the named command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName)
        {
            this.CommandName = commandName;
        }

        public string CommandName { get; private set; }
    }

    /// <summary>
    /// A named command: handlers, a status, and UI elements (invokers) that execute it and follow
    /// its status.
    /// </summary>
    public class Command
    {
        private readonly List<object> invokers = new List<object>();
        private CommandStatus status = CommandStatus.Enabled;

        public event EventHandler ExecuteAction;

        public CommandStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
                foreach (object invoker in this.invokers)
                {
                    this.ApplyStatus(invoker);
                }
            }
        }

        public void Execute()
        {
            this.OnExecuteAction(EventArgs.Empty);
        }

        /// <summary>
        /// The invoker's event executes the command; the invoker takes the current status now and on
        /// every change.
        /// </summary>
        public void AddInvoker(object invoker, string eventName)
        {
            EventInfo ev = invoker.GetType().GetEvent(eventName);
            if (ev == null)
            {
                throw new ArgumentException("No event " + eventName + " on " + invoker.GetType());
            }

            ev.AddEventHandler(invoker, Relay.Create(ev.EventHandlerType, (sender, e) => this.Execute()));
            this.invokers.Add(invoker);
            this.ApplyStatus(invoker);
        }

        protected void OnExecuteAction(EventArgs e)
        {
            if (this.status == CommandStatus.Enabled)
            {
                this.ExecuteAction?.Invoke(this, e);
            }
        }

        private void ApplyStatus(object invoker)
        {
            bool enabled = this.status == CommandStatus.Enabled;
            bool visible = this.status != CommandStatus.Unavailable;
            var item = invoker as ToolStripItem;
            var control = invoker as Control;
            if (item != null)
            {
                item.Enabled = enabled;
                item.Visible = visible;
            }
            else if (control != null)
            {
                control.Enabled = enabled;
                control.Visible = visible;
            }
        }
    }

    /// <summary>
    /// The commands of the tree. All live on the root, so a handler bound in any work item and an
    /// invoker added anywhere meet on one command; a missing one is created there, enabled.
    /// </summary>
    public class CommandCollection
    {
        private readonly WorkItem workItem;
        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();

        internal CommandCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public Command this[string name]
        {
            get
            {
                Dictionary<string, Command> rootCommands = this.workItem.RootWorkItem.Commands.commands;
                Command command;
                if (!rootCommands.TryGetValue(name, out command))
                {
                    command = new Microsoft.Practices.SmartClient.Library.Commands.MyCommand();
                    rootCommands.Add(name, command);
                }

                return command;
            }
        }
    }
}

namespace Microsoft.Practices.SmartClient.Library.Commands
{
    /// <summary>
    /// A command whose handlers receive the given arguments.
    /// </summary>
    public class MyCommand : Command
    {
        public string DisplayName { get; set; }

        public void Execute(EventArgs e)
        {
            this.OnExecuteAction(e);
        }
    }

    /// <summary>
    /// Binds like <see cref="CommandHandlerAttribute"/>; each run of the command records a point in
    /// the <see cref="NavigationHistory"/>. The resource type is where the page title (the resource
    /// named like the command) comes from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class NavigationHandlerAttribute : CommandHandlerAttribute
    {
        public NavigationHandlerAttribute(string commandName, Type resourceType)
            : base(commandName)
        {
            this.ResourceType = resourceType;
        }

        public Type ResourceType { get; private set; }

        public string PageTitle
        {
            get { return new ResourceManager(this.ResourceType).GetString(this.CommandName); }
        }
    }

    /// <summary>
    /// The navigation points in the order they were reached, and the current one. Going back or
    /// forward runs a point's command again without recording it; a new point drops those ahead.
    /// </summary>
    public class NavigationHistory
    {
        private readonly List<KeyValuePair<string, string>> points = new List<KeyValuePair<string, string>>();
        private int current = -1;
        private bool going;

        /// <summary>Raised when a point is recorded or the current point moves.</summary>
        public event EventHandler Changed;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>Whether there is a point that many steps from the current one (-1 back, 1 forward).</summary>
        public bool CanGo(int step)
        {
            int index = this.current + step;
            return index >= 0 && index < this.points.Count;
        }

        /// <summary>The page title of the point that many steps away, or null when there is none.</summary>
        public string PageTitle(int step)
        {
            return this.CanGo(step) ? this.points[this.current + step].Value : null;
        }

        public void Go(int step)
        {
            this.current += step;
            this.going = true;
            try
            {
                this.WorkItem.Commands[this.points[this.current].Key].Execute();
            }
            finally
            {
                this.going = false;
            }

            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        internal void Record(string commandName, string pageTitle)
        {
            if (this.going)
            {
                return;
            }

            this.points.RemoveRange(this.current + 1, this.points.Count - this.current - 1);
            this.points.Add(new KeyValuePair<string, string>(commandName, pageTitle));
            this.current++;
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
