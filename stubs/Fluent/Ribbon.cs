// Stand-in for Fluent.Ribbon's controls (the package is not served here): plain WPF controls with
// the members MainWindow.xaml uses. The ribbon is a row of tabs with a "Dosya" button in front that
// opens the backstage (Menu) in place of the tabs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fluent
{
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : DockPanel
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            nameof(Menu), typeof(Backstage), typeof(Ribbon), new PropertyMetadata(null, OnMenuChanged));

        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register(
            nameof(SelectedTabIndex), typeof(int), typeof(Ribbon),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The caption is fixed here, whereas in Fluent.Ribbon the backstage button's text comes
        /// from the Backstage's Header.
        /// </summary>
        private readonly System.Windows.Controls.Primitives.ToggleButton _menuButton = new System.Windows.Controls.Primitives.ToggleButton { Content = "Dosya", Padding = new Thickness(12, 2, 12, 2), VerticalAlignment = VerticalAlignment.Top };
        private readonly ContentControl _menuHost = new ContentControl();
        private readonly TabControl _tabs = new TabControl();

        public Ribbon()
        {
            SetDock(_menuHost, Dock.Bottom);
            SetDock(_menuButton, Dock.Left);
            Children.Add(_menuHost);
            Children.Add(_menuButton);
            Children.Add(_tabs);
            _tabs.SetBinding(Selector.SelectedIndexProperty, new Binding(nameof(SelectedTabIndex)) { Source = this, Mode = BindingMode.TwoWay });
        }

        public ItemCollection Tabs => _tabs.Items;

        public Backstage Menu
        {
            get => (Backstage)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            var backstage = (Backstage)e.NewValue;
            ribbon._menuHost.Content = backstage;
            ribbon._menuButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(Backstage.IsOpen)) { Source = backstage, Mode = BindingMode.TwoWay });
            // The backstage opens inside the ribbon, below the button, and collapses the tabs,
            // whereas Fluent.Ribbon lays its backstage over the whole window.
            ribbon._tabs.SetBinding(VisibilityProperty, new Binding(nameof(Backstage.IsOpen)) { Source = backstage, Converter = new HiddenWhenOpenConverter() });
        }

        private class HiddenWhenOpenConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => (bool)value ? Visibility.Collapsed : Visibility.Visible;

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Shown in the ribbon's place while IsOpen.
    /// </summary>
    public class Backstage : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Backstage),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public Backstage()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Backstage)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }
    }

    public class BackstageTabItem : TabItem
    {
    }

    /// <summary>
    /// A ribbon tab: its groups side by side.
    /// </summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _groups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = _groups;
        }

        public UIElementCollection Groups => _groups.Children;
    }

    /// <summary>
    /// A titled group of ribbon buttons.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonGroupBox : GroupBox
    {
        /// <summary>
        /// Items sit in one fixed row, whereas Fluent.Ribbon's group boxes shrink their controls as
        /// the window narrows.
        /// </summary>
        private readonly StackPanel _items = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonGroupBox()
        {
            Content = _items;
        }

        public UIElementCollection Items => _items.Children;
    }

    /// <summary>
    /// Header only aliases Content here, whereas Fluent.Ribbon's Button keeps Header apart from
    /// Content and adds Icon and LargeIcon.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public object Header
        {
            get => Content;
            set => Content = value;
        }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header
        {
            get => Content;
            set => Content = value;
        }
    }
}
