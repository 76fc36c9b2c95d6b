/*
 * Validation attributes for Project: Name and Neighborhood are required, the ids must be between 1
 * and 1000, and Date must fall between two bounds.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class ProjectMetaData
    {
        [Required(ErrorMessage = "Proje adýný giriniz.")]
        public string Name { get; set; }
        /// <summary>
        /// The range is inclusive, so 0, the default for an id that was never chosen, fails, and so
        /// does 1001.
        /// </summary>
        [Range(1,1000,ErrorMessage = "Þehir seçiniz.")]
        public int CityId { get; set; }
        [Range(1, 1000,ErrorMessage = "Þehir seçiniz.")]
        public int DistrictId { get; set; }
        [Range(typeof(DateTime),"2014-1-1","2099-1-1", ErrorMessage = "Geçerli bir tarih giriniz.")]        
        public DateTime Date { get; set; }
        [Required(ErrorMessage = "Semt adýný giriniz.")]
        public string Neighborhood { get; set; }
    }
}
