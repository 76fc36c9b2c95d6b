using System;
using System.Windows;
using CommonServiceLocator;
using Prism.Interactivity.InteractionRequest;

namespace RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest
{
    /// <summary>
    /// Placed (collapsed) in a view and bound to one of its view model's interaction requests:
    /// when the request is raised, a window shows a new instance of ViewType, resolved through the
    /// service locator. A view model that is IInteractionRequestAware gets the notification and a
    /// FinishInteraction that closes the window. When the window closes, the request's
    /// OnPopupWindowClosing runs, then the callback given to Raise.
    /// </summary>
    public class PopupWindowAction : FrameworkElement
    {
        public static readonly DependencyProperty RequestProperty = DependencyProperty.Register(
            nameof(Request), typeof(IInteractionRequest), typeof(PopupWindowAction), new PropertyMetadata(null, OnRequestChanged));

        public PopupWindowAction()
        {
            Visibility = Visibility.Collapsed;
            Loaded += (s, e) => { if (Request != null) Request.Raised += OnRaised; };
            Unloaded += (s, e) => { if (Request != null) Request.Raised -= OnRaised; };
        }

        public IInteractionRequest Request
        {
            get => (IInteractionRequest)GetValue(RequestProperty);
            set => SetValue(RequestProperty, value);
        }

        public Type ViewType { get; set; }

        public bool IsModal { get; set; } = true;

        private static void OnRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var action = (PopupWindowAction)d;
            if (!action.IsLoaded) return;
            if (e.OldValue is IInteractionRequest oldRequest) oldRequest.Raised -= action.OnRaised;
            if (e.NewValue is IInteractionRequest newRequest) newRequest.Raised += action.OnRaised;
        }

        private void OnRaised(object sender, InteractionRequestedEventArgs e)
        {
            var view = (FrameworkElement)ServiceLocator.Current.GetInstance(ViewType);
            var window = new Window
            {
                Title = e.Context.Title,
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            var owner = Window.GetWindow(this);
            if (owner != null && owner.IsVisible) window.Owner = owner;

            if (view.DataContext is IInteractionRequestAware aware)
            {
                aware.Notification = e.Context;
                aware.FinishInteraction = window.Close;
            }

            window.Closed += (s, a) =>
            {
                window.Content = null;
                (e.Context as ICustomPopupWindowRequest)?.OnPopupWindowClosing?.Invoke();
                e.Callback?.Invoke();
            };

            if (IsModal) window.ShowDialog();
            else window.Show();
        }
    }
}
