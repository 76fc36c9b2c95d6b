/*
 * A popup view model that carries only the two IInteractionRequestAware members. The interaction
 * host sets FinishInteraction as the close callback and Notification as the request being shown.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using System;
using System.ComponentModel.Composition;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CanalDetailCreateOrEditViewModel : BindableBase
        , IInteractionRequestAware
    {
        public Action FinishInteraction { get; set; }
        public INotification Notification { get; set; }
    }
}
