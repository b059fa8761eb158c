// Stand-in for the Prism library's application base (Prism.Unity.PrismApplication).
using CommonServiceLocator;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Windows;
using Unity;

namespace Prism.Unity
{
    /// <summary>
    /// Starts the application: builds the Unity container and sets ServiceLocator over it before
    /// anything else, registers the event aggregator, region manager and dialog service, lets the
    /// application register its types, creates the shell and shows it.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public IContainerExtension Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UnityContainerExtension extension = new UnityContainerExtension(new UnityContainer());
            UnityServiceLocatorAdapter locator = new UnityServiceLocatorAdapter(extension.Instance);
            ServiceLocator.SetLocatorProvider(() => locator);
            Container = extension;

            Container.RegisterInstance<IContainerExtension>(Container);
            Container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Container.RegisterSingleton<IRegionManager, RegionManager>();
            Container.RegisterSingleton<IDialogService, DialogService>();
            RegisterTypes(Container);

            MainWindow = CreateShell();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void OnInitialized()
        {
            MainWindow.Show();
        }
    }
}
