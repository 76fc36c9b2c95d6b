/*
 * Validation attributes for PreDefinedValue: Value must be a non-empty string.
 */
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class PreDefinedValueMeta
    {
        [Required(ErrorMessage = "Açıklama giriniz.")]
        public string Value { get; set; }
    }
}
