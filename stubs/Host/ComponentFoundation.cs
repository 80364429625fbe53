// Stand-in for the builder host framework: the component container that creates, connects and starts components.
namespace torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation
{
    using System;
    using System.Collections.Generic;

    /// <summary>Names a port type whose part a component provides.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MultiPortProviderAttribute : Attribute
    {
        public MultiPortProviderAttribute(Type portType)
        {
            this.PortType = portType;
        }

        public Type PortType { get; private set; }
    }

    /// <summary>Names a port type whose part a component uses.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MultiPortConsumerAttribute : Attribute
    {
        public MultiPortConsumerAttribute(Type portType)
        {
            this.PortType = portType;
        }

        public Type PortType { get; private set; }
    }

    /// <summary>A component as the host runs it.</summary>
    public abstract class ComponentBase
    {
        protected internal virtual void CreateParts()
        {
        }

        protected internal virtual void ConnectRequiredInternal()
        {
        }

        protected internal virtual void StartupCompletedImpl()
        {
        }

        /// <summary>Creates a part and registers it under each provided port type that it implements.</summary>
        protected T CreateIncludedComponentPart<T>() where T : new()
        {
            var part = new T();
            foreach (MultiPortProviderAttribute provider in this.GetType().GetCustomAttributes(typeof(MultiPortProviderAttribute), true))
            {
                if (provider.PortType.IsInstanceOfType(part))
                {
                    ComponentContainer.Default.Register(provider.PortType, part);
                }
            }

            return part;
        }
    }

    /// <summary>Holds the components and the parts that they provide.</summary>
    public sealed class ComponentContainer
    {
        private readonly List<ComponentBase> components = new List<ComponentBase>();
        private readonly Dictionary<Type, object> providedParts = new Dictionary<Type, object>();

        public static ComponentContainer Default { get; } = new ComponentContainer();

        public void Add(ComponentBase component)
        {
            this.components.Add(component);
        }

        /// <summary>Runs each start-up phase for all components in turn.</summary>
        public void Start()
        {
            this.components.ForEach(component => component.CreateParts());
            this.components.ForEach(component => component.ConnectRequiredInternal());
            this.components.ForEach(component => component.StartupCompletedImpl());
        }

        public T GetProvidedComponentPart<T>(bool required) where T : class
        {
            object part;
            if (this.providedParts.TryGetValue(typeof(T), out part))
            {
                return (T)part;
            }

            if (required)
            {
                throw new InvalidOperationException("No component provides " + typeof(T).FullName + ".");
            }

            return null;
        }

        internal void Register(Type portType, object part)
        {
            this.providedParts[portType] = part;
        }
    }
}
