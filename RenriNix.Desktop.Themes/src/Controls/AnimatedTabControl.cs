using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenriNix.Desktop.Themes.Controls
{
    /// <summary>
    /// A TabControl whose content fades in when another tab is selected.
    /// </summary>
    public class AnimatedTabControl : TabControl
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedContent is UIElement content)
                content.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(250)));
        }
    }
}
