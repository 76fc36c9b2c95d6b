/*
 * One entry attached to a Canal through CanalId and typed by CanalDetailType, with text fields,
 * two picture strings and an optional video time and position. Only Description is checked,
 * through CanalDetailMetaData, and unlike Canal it has no change-notification attribute.
 */
using RenriNix.Desktop.ModelRepository.ModelExtension;
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(CanalDetailMetaData))]
    public partial class CanalDetail : ValidatableBindableBase, IEntity<int>
    {
        public int Id { get; set; }
        public Guid CanalDetailId { get; set; }
        /// <summary>
        /// When left unset, this defaults to CanalDetailType.Default, whose value is 0.
        /// </summary>
        public CanalDetailType CanalDetailType { get; set; }
        public int CanalId { get; set; }
        public string Atv { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string Picture1 { get; set; }
        public string Picture2 { get; set; }
        public Nullable<long> VideoTime { get; set; }
        public Nullable<double> Position { get; set; }
        public DateTime CreateDate { get; set; }
        public virtual Canal Canal { get; set; }
    }
}
