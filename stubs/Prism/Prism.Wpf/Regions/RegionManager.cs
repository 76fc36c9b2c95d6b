// Stand-in for Prism's regions (Prism is not served here); written from this program's use:
// RegionManager.RegionName set in XAML names a region on a ContentControl (one active view), a
// Selector such as a TabControl (several views, the active one selected) or another ItemsControl.
// Views registered for a name are resolved through the service locator and added when the region
// exists; the region is made when its control is loaded, as Prism delays it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        void Add(object view);

        void Activate(object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly DependencyProperty RegionProperty = DependencyProperty.RegisterAttached(
            "Region", typeof(IRegion), typeof(RegionManager), new PropertyMetadata(null));

        private readonly RegionCollection _regions = new RegionCollection();
        private readonly Dictionary<string, List<Func<object>>> _registrations = new Dictionary<string, List<Func<object>>>();

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public IRegionCollection Regions => _regions;

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            return RegisterViewWithRegion(regionName, () => ServiceLocator.Current.GetInstance(viewType));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (!_registrations.TryGetValue(regionName, out var list))
                _registrations[regionName] = list = new List<Func<object>>();
            list.Add(getContentDelegate);
            var region = _regions[regionName];
            region?.Add(getContentDelegate());
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is FrameworkElement frameworkElement && !frameworkElement.IsLoaded)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, a) =>
                {
                    frameworkElement.Loaded -= loaded;
                    CreateRegion(frameworkElement);
                };
                frameworkElement.Loaded += loaded;
            }
            else
            {
                CreateRegion(element);
            }
        }

        private static void CreateRegion(DependencyObject element)
        {
            if (element.GetValue(RegionProperty) != null) return;
            var manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            var region = new Region(GetRegionName(element), element);
            element.SetValue(RegionProperty, region);
            manager._regions.Add(region);
            if (manager._registrations.TryGetValue(region.Name, out var list))
            {
                foreach (var getContent in list) region.Add(getContent());
            }
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly List<IRegion> _regions = new List<IRegion>();

            /// <summary>
            /// An unknown name gives null here, which RegisterViewWithRegion checks for; Prism's
            /// region collection throws KeyNotFoundException.
            /// </summary>
            public IRegion this[string regionName] => _regions.LastOrDefault(r => r.Name == regionName);

            public void Add(IRegion region)
            {
                // A second region of the same name replaces the first here; Prism throws
                // ArgumentException when a region name is already taken.
                _regions.RemoveAll(r => r.Name == region.Name);
                _regions.Add(region);
            }

            public IEnumerator<IRegion> GetEnumerator() => _regions.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private class Region : IRegion
        {
            private readonly DependencyObject _host;

            public Region(string name, DependencyObject host)
            {
                Name = name;
                _host = host;
            }

            public string Name { get; }

            public void Add(object view)
            {
                switch (_host)
                {
                    case ContentControl contentControl:
                        // A control that already has Content keeps it, and every later view is
                        // dropped rather than stored; Prism refuses to adapt a ContentControl
                        // whose Content is set, and keeps extra views in the region as inactive
                        // views.
                        if (contentControl.Content == null) contentControl.Content = view;
                        break;
                    case ItemsControl itemsControl:
                        itemsControl.Items.Add(view);
                        if (itemsControl is Selector selector && selector.SelectedIndex < 0) selector.SelectedIndex = 0;
                        break;
                    default:
                        throw new InvalidOperationException("No region can be made on a " + _host.GetType().Name + ".");
                }
            }

            public void Activate(object view)
            {
                // Any view is shown here, and a Selector has the view added first if it is
                // missing; Prism's Activate throws ArgumentException for a view the region does
                // not hold.
                switch (_host)
                {
                    case ContentControl contentControl:
                        contentControl.Content = view;
                        break;
                    case Selector selector:
                        if (!selector.Items.Contains(view)) selector.Items.Add(view);
                        selector.SelectedItem = view;
                        break;
                }
            }
        }
    }
}
