using Prism.Interactivity.InteractionRequest;

namespace RenriNix.Desktop.Infrastructure.Notifications
{
    /// <summary>
    /// A confirmation with the texts of its three buttons; a button without text is hidden.
    /// </summary>
    public class CustomConfirmation : Confirmation
    {
        public string ConfirmButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string AttentionButtonText { get; set; }
    }
}
