/*
 * Entity for one Canal record under a Project, holding its descriptive strings, measured Meter,
 * video file data and its child CanalDetail and SensorData collections. The PropertyChanged
 * attribute makes settable properties raise change notifications, and CanalMetaData holds the
 * validation attributes for these properties. Its IEntity<int> Id also decides whether the record
 * can be selected.
 */
using PropertyChanged;
using RenriNix.Desktop.ModelRepository.ModelExtension;
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(CanalMetaData))]
    [AddINotifyPropertyChangedInterface]
    public partial class Canal : ValidatableBindableBase, IEntity<int>
    {
        private bool _isSelected = false;        
        public int Id { get; set; }
        public Guid CanalId { get; set; }
        public int ProjectId { get; set; }
        public DateTime Date { get; set; }
        public string EntryFlue { get; set; }
        public string ExitFlue { get; set; }
        public string Street { get; set; }
        public string FlowDirection { get; set; }
        public string DuctDiameter { get; set; }
        public string DuctType { get; set; }
        public string ImagingReason { get; set; }
        public string ControlType { get; set; }
        public string Weather { get; set; }
        public string DuctProtection { get; set; }
        public double Meter { get; set; }
        public string VideoFilePath { get; set; }
        public Nullable<long> VideoDuration { get; set; }
        public DateTime CreateDate { get; set; }
        public string Neighbourhood { get; set; }
        /// <summary>
        /// A selection is ignored while Id is 0 or negative, so a canal that has not been given a
        /// positive Id stays unselected; for example, with Id 0, setting IsSelected = true leaves
        /// it false.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { if (Id > 0) SetProperty(ref _isSelected, value); } }
        private bool _isActive;
        /// <summary>
        /// Unlike IsSelected, this setter writes the field directly, with no Id check and no
        /// SetProperty call.
        /// </summary>
        public bool Active { get => _isActive; set { _isActive = value; } }
        public virtual ICollection<CanalDetail> CanalDetail { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<SensorData> SensorData { get; set; }

        public Canal()
        {
            // Both collections start empty rather than null, so callers can add children right
            // away.
            this.CanalDetail = new HashSet<CanalDetail>();
            this.SensorData = new HashSet<SensorData>();
        }
    }

    /// <summary>
    /// The explicit numbers keep each kind's integer value fixed if members are reordered.
    /// </summary>
    public enum CanalDetailType
    {
        Default = 0,
        ManHoleMeasure=1,
        StreetPicture=2,
        TextObservation=3,
        PictureObservation=4,
        EntryFlueObservation=5,
        ExitFlueObservation=6,
        CanalDeflectionMeasure=7,
        CanalCrackMeasure=8
    }
}
