using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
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
    /// Binds like <see cref="CommandHandlerAttribute"/>; the resource type is where the page title
    /// (the resource named like the command) comes from. No navigation history is kept.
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
    }
}
