/*
 * Validation attributes for OperatorInfo: Name, Surname and VehiclePlate must be non-empty.
 */
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class OperatorInfoMeta
    {
        [Required(ErrorMessage = "Operatör adını giriniz.")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Operatör soy adını giriniz.")]
        public string Surname { get; set; }
        [Required(ErrorMessage = "Araç plakasını  giriniz.")]
        public string VehiclePlate { get; set; }
        /// <summary>
        /// This property has no attribute, so Camera is never rejected.
        /// </summary>
        public string Camera { get; set; }
    }
}
