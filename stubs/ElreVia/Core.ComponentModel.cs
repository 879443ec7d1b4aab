// Stand-in for the host API namespace `_3S.ElreVia.Core.ComponentModel`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.Core.ComponentModel
{
    // The host's component model: a registry of the host's services and of the loaded plug-ins' classes,
    // which fills the [Inject...] properties of a target.
    public class ComponentModel
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();
        private readonly List<Type> _plugInTypes = new List<Type>();

        public static ComponentModel Singleton { get; } = new ComponentModel();

        public IWinFormWrapperProxy FrameFormProxy { get; set; }

        // Forgets every registration, shared instance and plug-in class (the host starts anew).
        public void Reset()
        {
            _factories.Clear();
            _shared.Clear();
            _plugInTypes.Clear();
        }

        // Registers a host service: each Create() calls the factory; the shared instance is made once.
        public void Register(Type serviceType, Func<object> factory)
        {
            _factories[serviceType] = factory;
            _shared.Remove(serviceType);
        }

        // Makes the classes of a plug-in assembly known: they are found by [TypeGuid] and by the types they implement.
        public void LoadPlugIn(Assembly assembly)
        {
            _plugInTypes.AddRange(assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttributes(typeof(TypeGuidAttribute), false).Length > 0));
        }

        // The plug-in classes that implement or derive from the given type.
        public IEnumerable<Type> FindPlugInTypes(Type baseType)
        {
            return _plugInTypes.Where(baseType.IsAssignableFrom);
        }

        public Type FindPlugInType(Guid typeGuid)
        {
            return _plugInTypes.FirstOrDefault(t => ((TypeGuidAttribute)t.GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid == typeGuid);
        }

        public object CreateInstance(Type type)
        {
            if (_factories.TryGetValue(type, out Func<object> factory))
            {
                return factory();
            }
            Type implementation = type.IsInterface || type.IsAbstract ? FindPlugInTypes(type).FirstOrDefault() : type;
            if (implementation == null)
            {
                throw new InvalidOperationException("The stand-in host has no " + type.Name);
            }
            return Activator.CreateInstance(implementation, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[0], null);
        }

        // The one instance of a type that everybody shares.
        public object GetSharedInstance(Type type)
        {
            if (!_shared.TryGetValue(type, out object instance))
            {
                instance = CreateInstance(type);
                _shared[type] = instance;
            }
            return instance;
        }

        // Creates the plug-ins' [SystemInterface] classes and tells them once all of them exist.
        public void CreateSystemInstances()
        {
            var instances = _plugInTypes.Where(t => t.GetCustomAttributes(typeof(SystemInterfaceAttribute), false).Length > 0).Select(GetSharedInstance).ToList();
            foreach (ISystemInstanceRequiresInitialization instance in instances.OfType<ISystemInstanceRequiresInitialization>())
            {
                instance.OnAllSystemInstancesAvailable();
            }
        }

        public void InjectDependencies(IDependencyInjectable target, Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = null;
                bool bOptional = false;
                if (property.GetCustomAttribute<InjectFrameFormAttribute>() != null)
                {
                    value = FrameFormProxy;
                }
                else if (property.GetCustomAttribute<InjectSingleInstanceAttribute>() is InjectSingleInstanceAttribute single)
                {
                    Type instanceType = property.PropertyType.GetGenericArguments()[0];
                    value = single.Optional && !CanServe(instanceType) ? null : CreateProvider(property.PropertyType, instanceType);
                    bOptional = single.Optional;
                }
                else if (property.GetCustomAttribute<InjectSpecificInstanceAttribute>() is InjectSpecificInstanceAttribute specific)
                {
                    bOptional = specific.Optional;
                    Type implementation = FindPlugInType(specific.TypeGuid);
                    value = implementation == null ? null : CreateProvider(property.PropertyType, implementation);
                }
                else
                {
                    continue;
                }
                if (value == null && !bOptional)
                {
                    throw new InvalidOperationException("No instance for " + type.Name + "." + property.Name);
                }
                property.SetValue(target, value);
            }
            target.InjectionComplete();
        }

        private bool CanServe(Type type)
        {
            return _factories.ContainsKey(type) || !(type.IsInterface || type.IsAbstract) || FindPlugInTypes(type).Any();
        }

        // A provider for the property: Shared ones hand out the shared instance, the others a new one each time.
        private object CreateProvider(Type providerType, Type instanceType)
        {
            if (providerType.GetGenericTypeDefinition() == typeof(ISharedSingleInstanceProvider<>))
            {
                return Activator.CreateInstance(typeof(SharedProvider<>).MakeGenericType(providerType.GetGenericArguments()[0]), this, instanceType);
            }
            return Activator.CreateInstance(typeof(Provider<>).MakeGenericType(providerType.GetGenericArguments()[0]), this, instanceType);
        }

        private class Provider<T> : ISingleInstanceProvider<T>
        {
            private readonly ComponentModel _model;
            private readonly Type _type;

            public Provider(ComponentModel model, Type type)
            {
                _model = model;
                _type = type;
            }

            public T Create()
            {
                return (T)_model.CreateInstance(_type);
            }
        }

        private class SharedProvider<T> : ISharedSingleInstanceProvider<T>
        {
            private readonly ComponentModel _model;
            private readonly Type _type;

            public SharedProvider(ComponentModel model, Type type)
            {
                _model = model;
                _type = type;
            }

            public T Value => (T)_model.GetSharedInstance(_type);
        }
    }

    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectFrameFormAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSingleInstanceAttribute : Attribute
    {
        public bool Shared { get; set; }

        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSpecificInstanceAttribute : Attribute
    {
        public InjectSpecificInstanceAttribute(string stTypeGuid)
        {
            TypeGuid = new Guid(stTypeGuid);
        }

        public Guid TypeGuid { get; }

        public bool Optional { get; set; }
    }

    public interface ISharedSingleInstanceProvider<T>
    {
        T Value { get; }
    }

    public interface ISingleInstanceProvider<T>
    {
        T Create();
    }

    public interface IWinFormWrapperProxy
    {
        IWinFormWrapper FrameForm { get; }
    }
}
