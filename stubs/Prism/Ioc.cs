// Stand-in for the Prism library's container abstraction (Prism.Ioc), over the Unity container
// (Prism.Unity), with CommonServiceLocator set over the same container.
using CommonServiceLocator;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            return registry.RegisterInstance(typeof(T), instance);
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        /// <summary>
        /// Registers a view under a navigation name; a request to navigate to that name creates it.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name)
        {
            registry.Register(typeof(object), typeof(TView), name);
        }

        /// <summary>
        /// Registers a view under a navigation name, with the view model set as its DataContext.
        /// </summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name)
        {
            ViewModelLocationProvider.Register<TViewModel>(name);
            registry.Register(typeof(object), typeof(TView), name);
        }

        /// <summary>
        /// Registers a dialog's view under its name, with the view model that drives it.
        /// </summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name)
        {
            ViewModelLocationProvider.Register<TViewModel>(name);
            registry.Register(typeof(object), typeof(TView), name);
        }
    }
}

namespace Prism.Unity
{
    using Prism.Ioc;

    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        public IUnityContainer Instance { get; }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterType(from, to, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
            return this;
        }
    }

    /// <summary>
    /// CommonServiceLocator over the Unity container, so ServiceLocator.Current resolves what the
    /// application registered.
    /// </summary>
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer _container;

        public UnityServiceLocatorAdapter(IUnityContainer container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.ResolveAll(serviceType);
        }
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
