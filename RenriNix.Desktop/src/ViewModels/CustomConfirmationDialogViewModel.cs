/*
 * Backs a general confirmation dialog whose message and button captions come from a
 * CustomConfirmation notification. When the notification is absent or of another type, fixed
 * default captions are used instead. A button is collapsed whenever its caption is null or empty.
 * Ok and Cancel record the answer on the notification and close the dialog through
 * FinishInteraction.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Validation;
using RenriNix.Desktop.Services.Interface;
using System;
using System.Windows;
using Prism.Mvvm;
using System.Windows.Input;
using System.ComponentModel.Composition;
using RenriNix.Desktop.Services;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CustomConfirmationDialogViewModel: ValidatableBindableBase, IInteractionRequestAware
    {
        private INotification _notification;
        /// <summary>
        /// Content is read as a string, so non-string content yields null.
        /// </summary>
        public string ConfirmationContent
        {
            get
            {
                string text = "";
                if (Notification != null && Notification is CustomConfirmation)
                {
                    CustomConfirmation myNotification = Notification as CustomConfirmation;
                    text = myNotification.Content as string;
                }

                return text;
            }
        }
        /// <summary>
        /// The default caption applies only when there is no CustomConfirmation. Once one is set,
        /// its text is used even when it is null, which collapses the matching button; for example,
        /// a null CancelButtonText hides Cancel.
        /// </summary>
        public string OkCommandText
        {
            get
            {
                string text = "Tamam";
                if (Notification != null && Notification is CustomConfirmation)
                {
                    CustomConfirmation myNotification = Notification as CustomConfirmation;
                    text = myNotification.ConfirmButtonText;
                }

                return text;
            }
        }
        public string CancelCommandText
        {
            get
            {
                string text = "İptal";
                if (Notification != null && Notification is CustomConfirmation)
                {
                    CustomConfirmation myNotification = Notification as CustomConfirmation;
                    text = myNotification.CancelButtonText;
                }
                return text;
            }
        }
        public string AttentionCommandText
        {
            get
            {
                string text = "Sil";
                if (Notification != null && Notification is CustomConfirmation)
                {
                    CustomConfirmation myNotification = Notification as CustomConfirmation;
                    text = myNotification.AttentionButtonText;
                }
                return text;
            }
        }
        /// <summary>
        /// The three visibility getters are re-evaluated whenever the Notification setter refreshes
        /// all properties.
        /// </summary>
        public Visibility IsOkButtonVisible
        {
            get
            {
                return string.IsNullOrEmpty(OkCommandText) == true ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility IsCancelButtonVisible
        {
            get
            {
                return string.IsNullOrEmpty(CancelCommandText) == true ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility IsAttentionButtonVisible
        {
            get
            {
                 return string.IsNullOrEmpty(AttentionCommandText) == true ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public ICommand OkCommand
        {
            get;
            set;
        }
        public ICommand CancelCommand
        {
            get;
            set;
        }


        [ImportingConstructor]
        public CustomConfirmationDialogViewModel()
        {
            this.CancelCommand = new DelegateCommand(OnCancelCommand);
            this.OkCommand = new DelegateCommand(OnOkCommand);
        }
        /// <summary>
        /// Acts only for a CustomConfirmation; for any other notification the dialog neither
        /// records an answer nor closes.
        /// </summary>
        private void OnOkCommand()
        {
            if (Notification != null && Notification is CustomConfirmation)
            {
                IConfirmation myConfirmation = Notification as IConfirmation;
                myConfirmation.Confirmed = true;
                if (FinishInteraction != null)
                {
                    FinishInteraction();
                }
            }
        }
        private void OnCancelCommand()
        {
            if (Notification != null && Notification is CustomConfirmation)
            {
                IConfirmation myConfirmation = Notification as IConfirmation;
                myConfirmation.Confirmed = false;
                if (FinishInteraction != null)
                {
                    FinishInteraction();
                }
            }
        }
        public Action FinishInteraction { get; set; }
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                // Refreshes every binding, so captions, content and button visibility follow the
                // new notification.
                OnPropertyChanged(string.Empty);
            }
        }
    }
}
