/*
 * Operator record linked from Project.OperatorInfoId, with name, surname, vehicle plate and camera
 * strings. OperatorInfoMeta supplies its rules, and the constructor starts the Project collection
 * as an empty set.
 */
using RenriNix.Desktop.ModelRepository.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(OperatorInfoMeta))]
    public partial class OperatorInfo : ValidatableBindableBase
    {
        public OperatorInfo()
        {
            this.Project = new HashSet<Project>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string VehiclePlate { get; set; }
        public string Camera { get; set; }
        public virtual ICollection<Project> Project { get; set; }
    }
}
