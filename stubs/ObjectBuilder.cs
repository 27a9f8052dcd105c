/*
 * Builds objects for a work item by reflection, in this order: pick the [InjectionConstructor] or
 * parameterless constructor, resolve its parameters, then inject [ServiceDependency] properties
 * before [CreateNew] ones, then wire events and command handlers. Each wiring step records an undo
 * action, and TearDown runs those actions in reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library.Commands;

namespace Microsoft.Practices.ObjectBuilder
{
    /// <summary>
    /// Marks a property whose setter receives a new, fully built instance of the property type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CreateNewAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks the constructor the builder uses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }

    /// <summary>
    /// Told when the builder has finished an object and when it tears it down.
    /// </summary>
    public interface IBuilderAware
    {
        void OnBuiltUp(string id);

        void OnTearingDown();
    }

    /// <summary>
    /// One object built into a work item, with what undoes its wiring.
    /// </summary>
    internal sealed class BuiltItem
    {
        internal BuiltItem(object item, string id)
        {
            this.Item = item;
            this.Id = id;
            this.Unwire = new List<Action>();
        }

        internal object Item { get; private set; }

        internal string Id { get; private set; }

        internal List<Action> Unwire { get; private set; }
    }

    /// <summary>
    /// Construction, injection and wiring by reflection. Re-entrant: a [CreateNew] setter may build
    /// further objects.
    /// </summary>
    internal static class Builder
    {
        private const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance;

        internal static object Construct(WorkItem workItem, Type type)
        {
            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
                ?? type.GetConstructor(Type.EmptyTypes);
            if (ctor == null)
            {
                throw new InvalidOperationException("No usable constructor on " + type);
            }

            object[] args = ctor.GetParameters().Select(p => workItem.Resolve(p.ParameterType)).ToArray();
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException ex)
            {
                throw Rethrow(ex);
            }
        }

        internal static void BuildUp(WorkItem workItem, BuiltItem entry)
        {
            object item = entry.Item;
            var child = item as WorkItem;
            if (child != null && child != workItem)
            {
                child.Attach(workItem);
            }

            PropertyInfo[] properties = item.GetType().GetProperties(PublicInstance);
            // Services first, so a [CreateNew] setter already sees them on the object.
            foreach (PropertyInfo p in properties.Where(p => Attribute.IsDefined(p, typeof(ServiceDependencyAttribute), true)))
            {
                Set(p, item, workItem.Resolve(p.PropertyType));
            }

            foreach (PropertyInfo p in properties.Where(p => Attribute.IsDefined(p, typeof(CreateNewAttribute), true)))
            {
                Set(p, item, workItem.Items.AddNew(p.PropertyType, null));
            }

            Broker.Wire(workItem, item, entry.Unwire);
            WireCommandHandlers(workItem, item, entry.Unwire);
            (item as IBuilderAware)?.OnBuiltUp(entry.Id);
        }

        internal static void TearDown(BuiltItem entry)
        {
            for (int i = entry.Unwire.Count - 1; i >= 0; i--)
            {
                entry.Unwire[i]();
            }

            entry.Unwire.Clear();
            (entry.Item as IBuilderAware)?.OnTearingDown();
        }

        internal static Exception Rethrow(TargetInvocationException ex)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
            return ex;
        }

        private static void Set(PropertyInfo property, object item, object value)
        {
            // The WorkItem properties of presenters and controllers have internal setters.
            MethodInfo setter = property.GetSetMethod(true);
            try
            {
                setter.Invoke(item, new[] { value });
            }
            catch (TargetInvocationException ex)
            {
                throw Rethrow(ex);
            }
        }

        private static void WireCommandHandlers(WorkItem workItem, object item, List<Action> unwire)
        {
            foreach (MethodInfo method in item.GetType().GetMethods(PublicInstance))
            {
                foreach (CommandHandlerAttribute attribute in method.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                {
                    var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, method);
                    var navigation = attribute as NavigationHandlerAttribute;
                    if (navigation != null)
                    {
                        // Recorded once the handler has shown the page, in the history the host keeps.
                        EventHandler show = handler;
                        handler = (sender, e) =>
                        {
                            show(sender, e);
                            workItem.RootWorkItem.Services.Get<NavigationHistory>()?.Record(navigation.CommandName, navigation.PageTitle);
                        };
                    }

                    Command command = workItem.Commands[attribute.CommandName];
                    command.ExecuteAction += handler;
                    unwire.Add(() => command.ExecuteAction -= handler);
                }
            }
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Utility
{
    /// <summary>
    /// Turns any (object, TArgs) delegate type into a call of one callback.
    /// </summary>
    internal static class Relay
    {
        internal static Delegate Create(Type handlerType, Action<object, object> callback)
        {
            Type argsType = handlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
            Type relayType = typeof(Relay<>).MakeGenericType(argsType);
            object relay = Activator.CreateInstance(relayType, callback);
            return Delegate.CreateDelegate(handlerType, relay, relayType.GetMethod("Handle"));
        }
    }

    internal sealed class Relay<TArgs>
    {
        private readonly Action<object, object> callback;

        public Relay(Action<object, object> callback)
        {
            this.callback = callback;
        }

        public void Handle(object sender, TArgs e)
        {
            this.callback(sender, e);
        }
    }
}
