/*
 * Builds, by reflection, a topic table on the work item that links [EventPublication] events to
 * [EventSubscription] methods. A raise goes to a snapshot of the topic's subscribers, filtered by
 * publication scope, on the thread each subscription asks for.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    /// <summary>
    /// The thread a subscriber runs on.
    /// </summary>
    public enum ThreadOption
    {
        Publisher,
        Background,
        UserInterface
    }

    /// <summary>
    /// Which work items a publication reaches.
    /// </summary>
    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants
    }

    /// <summary>
    /// Publishes the event under a topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public sealed class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic)
            : this(topic, PublicationScope.Global)
        {
        }

        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            this.Topic = topic;
            this.Scope = scope;
        }

        public string Topic { get; private set; }

        public PublicationScope Scope { get; private set; }
    }

    /// <summary>
    /// Subscribes an (object, TArgs) method to a topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            this.Topic = topic;
        }

        public EventSubscriptionAttribute(string topic, ThreadOption thread)
        {
            this.Topic = topic;
            this.Thread = thread;
        }

        public string Topic { get; private set; }

        public ThreadOption Thread { get; set; }
    }

    /// <summary>
    /// Wires the publications and subscriptions of a built object into the root's topic table.
    /// </summary>
    internal static class Broker
    {
        private const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance;

        internal static void Wire(WorkItem workItem, object item, List<Action> unwire)
        {
            Type type = item.GetType();
            foreach (EventInfo ev in type.GetEvents(PublicInstance))
            {
                foreach (EventPublicationAttribute attribute in Attribute.GetCustomAttributes(ev, typeof(EventPublicationAttribute), true))
                {
                    EventTopic topic = GetTopic(workItem, attribute.Topic);
                    PublicationScope scope = attribute.Scope;
                    // Attached even with no subscriber, so the publisher's event is never null.
                    Delegate handler = Relay.Create(ev.EventHandlerType, (sender, e) => topic.Fire(workItem, scope, sender, e));
                    ev.AddEventHandler(item, handler);
                    unwire.Add(() => ev.RemoveEventHandler(item, handler));
                }
            }

            foreach (MethodInfo method in type.GetMethods(PublicInstance))
            {
                foreach (EventSubscriptionAttribute attribute in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                {
                    EventTopic topic = GetTopic(workItem, attribute.Topic);
                    var subscription = new Subscription(workItem, item, method, attribute.Thread);
                    topic.Add(subscription);
                    unwire.Add(() => topic.Remove(subscription));
                }
            }
        }

        private static EventTopic GetTopic(WorkItem workItem, string name)
        {
            Dictionary<string, EventTopic> topics = workItem.Topics;
            lock (topics)
            {
                EventTopic topic;
                if (!topics.TryGetValue(name, out topic))
                {
                    topic = new EventTopic();
                    topics.Add(name, topic);
                }

                return topic;
            }
        }
    }

    /// <summary>
    /// The subscribers of one topic.
    /// </summary>
    internal sealed class EventTopic
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal void Add(Subscription subscription)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.Add(subscription);
            }
        }

        internal void Remove(Subscription subscription)
        {
            lock (this.subscriptions)
            {
                subscription.Removed = true;
                this.subscriptions.Remove(subscription);
            }
        }

        /// <summary>
        /// Delivers to a snapshot, so handlers may raise again or tear work items down; a subscriber
        /// removed meanwhile is skipped. The first subscriber exception is rethrown after the loop.
        /// </summary>
        internal void Fire(WorkItem publisherWorkItem, PublicationScope scope, object sender, object e)
        {
            Subscription[] snapshot;
            lock (this.subscriptions)
            {
                snapshot = this.subscriptions.ToArray();
            }

            Exception first = null;
            foreach (Subscription subscription in snapshot)
            {
                if (subscription.Removed || subscription.WorkItem.Status == WorkItemStatus.Terminated
                    || !InScope(subscription.WorkItem, publisherWorkItem, scope))
                {
                    continue;
                }

                try
                {
                    subscription.Deliver(sender, e);
                }
                catch (Exception ex)
                {
                    // Unlike the CAB EventBroker, which gathers every subscriber exception into
                    // one EventTopicException, this stub keeps only the first one and rethrows it
                    // once every subscriber has run.
                    first = first ?? ex;
                }
            }

            if (first != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
            }
        }

        private static bool InScope(WorkItem subscriber, WorkItem publisher, PublicationScope scope)
        {
            switch (scope)
            {
                case PublicationScope.WorkItem:
                    return subscriber == publisher;
                case PublicationScope.Descendants:
                    for (WorkItem w = subscriber; w != null; w = w.Parent)
                    {
                        if (w == publisher)
                        {
                            return true;
                        }
                    }

                    return false;
                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// One subscribed method, with the UI context captured when it was registered.
    /// </summary>
    internal sealed class Subscription
    {
        private readonly object target;
        private readonly MethodInfo method;
        private readonly ThreadOption thread;
        private readonly SynchronizationContext context;
        private readonly int threadId;

        internal Subscription(WorkItem workItem, object target, MethodInfo method, ThreadOption thread)
        {
            this.WorkItem = workItem;
            this.target = target;
            this.method = method;
            this.thread = thread;
            this.context = SynchronizationContext.Current;
            this.threadId = Thread.CurrentThread.ManagedThreadId;
        }

        internal WorkItem WorkItem { get; private set; }

        internal bool Removed { get; set; }

        internal void Deliver(object sender, object e)
        {
            if (this.thread == ThreadOption.Background)
            {
                ThreadPool.QueueUserWorkItem(_ => this.Call(sender, e));
            }
            else if (this.thread == ThreadOption.UserInterface && this.context != null)
            {
                if (Thread.CurrentThread.ManagedThreadId == this.threadId)
                {
                    this.CallInContext(sender, e);
                }
                else
                {
                    // Synchronous: publishers rely on subscribers having run when the raise returns.
                    Exception error = null;
                    this.context.Send(_ =>
                    {
                        try
                        {
                            this.CallInContext(sender, e);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    }, null);
                    if (error != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                    }
                }
            }
            else
            {
                this.Call(sender, e);
            }
        }

        private void CallInContext(object sender, object e)
        {
            // UI handlers schedule continuations on the current context, so it must be the UI one.
            SynchronizationContext previous = SynchronizationContext.Current;
            if (previous == this.context)
            {
                this.Call(sender, e);
                return;
            }

            SynchronizationContext.SetSynchronizationContext(this.context);
            try
            {
                this.Call(sender, e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private void Call(object sender, object e)
        {
            try
            {
                this.method.Invoke(this.target, new[] { sender, e });
            }
            catch (TargetInvocationException ex)
            {
                throw Builder.Rethrow(ex);
            }
        }
    }
}
