using Prism.Ioc;
using Prism.Modularity;
using Project.Enums.Control;

namespace Module.Base
{
    /// <summary>
    /// A module's container: registers the module's views, dialogs and services when the start loads it.
    /// </summary>
    public abstract class ContainerBase : IModule
    {
        private IContainerRegistry _containerRegistry;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;
            OnRegisterTypes();
        }

        public virtual void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public abstract void OnRegisterTypes();

        public void RegisterDialog<TView, TViewModel>(DialogWindowName name)
        {
            _containerRegistry.RegisterDialog<TView, TViewModel>(name.ToString());
        }

        public void RegisterForNavigation<TView, TViewModel>(string name)
        {
            _containerRegistry.RegisterForNavigation<TView, TViewModel>(name);
        }

        public void RegisterInstance<T>(T instance)
        {
            _containerRegistry.RegisterInstance<T>(instance);
        }
    }
}
