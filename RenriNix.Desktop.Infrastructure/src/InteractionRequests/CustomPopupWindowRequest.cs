using System;
using Prism.Interactivity.InteractionRequest;

namespace RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest
{
    /// <summary>
    /// A request whose view can act when its popup window closes.
    /// </summary>
    public interface ICustomPopupWindowRequest : INotification
    {
        Action OnPopupWindowClosing { get; set; }
    }

    public class CustomPopupWindowRequest : Notification, ICustomPopupWindowRequest
    {
        public Action OnPopupWindowClosing { get; set; }
    }
}
