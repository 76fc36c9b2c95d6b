/*
 * Edits one category of predefined values at a time. Refresh stores the category, sets the header,
 * reloads the list from the service and starts a blank value. Save checks the selected value and
 * then adds or updates it depending on its Id. Delete asks for confirmation first. The stored
 * category is state that the commands share: the list is filtered by its ToString() name and new
 * values are stamped with that same name, so Refresh must run before the commands are used.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.ModelExtension;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class PreDefinedValueCreateOrEditViewModel : BindableBase
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IPreDefinedValueService _preDefinedValueService;
        private readonly IEventAggregator _eventAggregator;

        private List<PreDefinedValue> _preDefinedValueDataSource;
        private PreDefinedValue _selectedPreDefinedValue;
        /// <summary>
        /// The category being edited; its enum name is both the filter for the loaded list and the
        /// ValueType given to each new blank value.
        /// </summary>
        private PreDefinedValueType _preDefinedValueType;
        private string _header;
        public ICommand SaveCommand { get; set; }

        public ICommand NewPreDefinedValueCommand { get; set; }

        public ICommand DeletePreDefinedValue { get; set; }

        public List<PreDefinedValue> PreDefinedValueDataSource
        {
            get { return _preDefinedValueDataSource; }
            set { SetProperty(ref _preDefinedValueDataSource, value); }
        }

        public PreDefinedValue SelectedPreDefinedValue
        {
            get { return _selectedPreDefinedValue; }
            set { SetProperty(ref _selectedPreDefinedValue, value); }
        }

        /// <summary>
        /// The setter assigns without raising PropertyChanged, so a binding to this property is not
        /// told when Refresh changes it; Header carries the visible change instead.
        /// </summary>
        public PreDefinedValueType PreDefinedValueType
        {
            get { return _preDefinedValueType; }
            set { _preDefinedValueType = value; }
        }

        /// <summary>
        /// Raised by the delete command; the view shows the dialog and calls back with the user's
        /// answer in Confirmed.
        /// </summary>
        public Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.IConfirmation> ConfirmationRequest { get; private set; }

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }
        #region Ctor
        [ImportingConstructor]
        public PreDefinedValueCreateOrEditViewModel(IApplicationService applicationService,
                                              IProjectService projectService,
                                              IPreDefinedValueService preDefinedValueService,
                                              IEventAggregator eventAggregator)
        {
            this._applicationService = applicationService;
            this._projectService = projectService;
            this._eventAggregator = eventAggregator;
            this._preDefinedValueService = preDefinedValueService;
            SaveCommand = new DelegateCommand(OnSavePreDefinedValue);
            NewPreDefinedValueCommand = new DelegateCommand(OnNewPreDefinedValue);
            DeletePreDefinedValue = new DelegateCommand(OnDeletePreDefinedValue);
            ConfirmationRequest = new Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.IConfirmation>();
        }
        #endregion


        private void OnDeletePreDefinedValue()
        {

            // Only stored values (Id > 0) can be deleted; with no selection, or with the blank
            // value from OnNewPreDefinedValue (Id 0), nothing happens.
            if (SelectedPreDefinedValue != null && SelectedPreDefinedValue.Id > 0)
            {
                ConfirmationRequest.Raise(new CustomConfirmation { Content = "Kayıt kalıcı olarak siliecektir. Onaylıyor musunuz?", Title = "Onay", CancelButtonText = "İptal", ConfirmButtonText = "Sil" },
                                          c =>
                                          {
                                              if (c.Confirmed)
                                              {
                                                  // After deleting, the selection is replaced by a
                                                  // blank value and the list is then reloaded, so the
                                                  // removed item is neither shown nor left selected.
                                                  _preDefinedValueService.Delete(SelectedPreDefinedValue);
                                                  OnNewPreDefinedValue();
                                                  ReloadDataSource();
                                              }
                                          });
            }


        }

        /// <summary>
        /// Entry point that switches the editor to a category, for example DuctType gives the
        /// header "Kanal Tipi" and loads only values whose type is "DuctType".
        /// </summary>
        public void Refresh(PreDefinedValueType valueType)
        {
            PreDefinedValueType = valueType;
            switch (valueType)
            {
                case PreDefinedValueType.DuctType://KanalTipi
                    Header = "Kanal Tipi";
                    break;
                case PreDefinedValueType.DuctDiameter://Caliber
                    Header = "Kanal Çapı";
                    break;
                case PreDefinedValueType.ImagingReason://Muayene Nedeni
                    Header = "Görüntüleme Sebebi";
                    break;
                case PreDefinedValueType.Weather://Hava Durumu
                    Header = "Hava Durumu";
                    break;
                case PreDefinedValueType.ControlType://Kontrol Çeşidi
                    Header = "Kontrol Çeşidi";
                    break;
                case PreDefinedValueType.SystemObservation:
                    Header = "Tanımlı Yorumlar";
                    break;
                // Any other category leaves Header at whatever the previous call set.
                default:
                    break;
            }
            // Runs after PreDefinedValueType is set, because both the reload and the new blank
            // value read it.
            ReloadDataSource();
            OnNewPreDefinedValue();
        }


        #region Private Function
        private void ReloadDataSource()
        {
            PreDefinedValueDataSource = _preDefinedValueService.GetAllByType(PreDefinedValueType.ToString());
            // SetProperty raises no event when the service returns the same list instance, so this
            // call forces the view to re-read the list.
            OnPropertyChanged(() => PreDefinedValueDataSource);
        }

        private void OnSavePreDefinedValue()
        {
            // Validation runs first so that HasErrors reflects the current field values; with no
            // selection, neither validation nor saving happens.
            SelectedPreDefinedValue?.ValidateProperties();
            if (SelectedPreDefinedValue != null && !SelectedPreDefinedValue.HasErrors)
            {
                // An Id above zero means the value is already stored, so it is updated; the blank
                // value from OnNewPreDefinedValue has Id 0 and is added.
                if (SelectedPreDefinedValue.Id > 0)
                {
                    _preDefinedValueService.Update(SelectedPreDefinedValue);
                }
                else
                {
                    _preDefinedValueService.Add(SelectedPreDefinedValue);
                }
            }
            // The list reloads even when validation failed or nothing was saved.
            ReloadDataSource();
        }


        private void OnNewPreDefinedValue()
        {
            // Clearing to null first makes bound controls pass through an empty selection before
            // the new blank value appears.
            SelectedPreDefinedValue = null;
            OnPropertyChanged(() => SelectedPreDefinedValue);
            // The blank value takes the current category's name, so once saved it appears in the
            // list for this category.
            SelectedPreDefinedValue = new PreDefinedValue { ValueType = PreDefinedValueType.ToString() };
            OnPropertyChanged(() => SelectedPreDefinedValue);
        }




        #endregion



    }
}
