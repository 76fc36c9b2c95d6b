/*
 * Holds the validation attributes for CanalDetail: Description must be a non-empty string.
 */
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class CanalDetailMetaData
    {
        [Required(ErrorMessage = "Yorum giriniz.")]
        public string Description { get; set; }
    }
}
