/*
 * Validation attributes for CompanyInfo: Name, Company and Address must be non-empty, and the
 * other CompanyInfo fields are not checked.
 */
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class CompanyInfoMeta
    {
        [Required(ErrorMessage = "Müşteri adını giriniz.")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Ünvan giriniz.")]
        public string Company { get; set; }
        [Required(ErrorMessage = "Adres  giriniz.")]
        public string Address { get; set; }
    }
}
