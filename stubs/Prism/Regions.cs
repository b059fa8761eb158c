// Stand-in for the Prism library's regions and navigation (Prism.Regions): a region is a
// ContentControl named in XAML with RegionManager.RegionName; navigating to a registered name puts a
// new instance of its view there.
using CommonServiceLocator;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// The name navigated to.
        /// </summary>
        public Uri Uri { get; }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly Dictionary<string, ContentControl> _regions = new Dictionary<string, ContentControl>();
        private readonly Dictionary<(ContentControl, string), FrameworkElement> _views = new Dictionary<(ContentControl, string), FrameworkElement>();
        private readonly IContainerProvider _container;

        public RegionManager(IContainerExtension container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        /// <summary>
        /// A control that names a region joins the application's region manager when it is
        /// created; a later control with the same name takes its place.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionManager manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            manager._regions[(string)e.NewValue] = (ContentControl)d;
        }

        /// <summary>
        /// Shows in the region the view registered under source: the one the region already holds
        /// when its view model is the navigation target, as in Prism, else a new one with its view
        /// model as DataContext; tells the view models left and entered.
        /// </summary>
        public void RequestNavigate(string regionName, string source)
        {
            // As in Prism, navigating to a region no shown view names, or to a name no view is
            // registered under, fails without an error.
            ContentControl region;
            FrameworkElement view;
            NavigationContext context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute));
            try
            {
                region = _regions[regionName];
                if (!_views.TryGetValue((region, source), out view) || !(view.DataContext is INavigationAware held && held.IsNavigationTarget(context)))
                {
                    view = (FrameworkElement)_container.Resolve(typeof(object), source);
                    Type viewModelType = ViewModelLocationProvider.GetViewModelType(source);
                    if (viewModelType != null)
                        view.DataContext = _container.Resolve(viewModelType);
                    _views[(region, source)] = view;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("RequestNavigate " + regionName + ", " + source + ": " + ex.Message);
                return;
            }

            if ((region.Content as FrameworkElement)?.DataContext is INavigationAware previous)
                previous.OnNavigatedFrom(context);
            region.Content = view;
            if (view.DataContext is INavigationAware next)
                next.OnNavigatedTo(context);
        }
    }
}
