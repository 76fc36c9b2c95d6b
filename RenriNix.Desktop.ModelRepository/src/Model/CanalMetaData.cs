/*
 * Holds the validation attributes for Canal, which Canal's MetadataType attribute points to; its
 * own properties are never used to hold data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class CanalMetaData
    {
        /// <summary>
        /// Both bounds are parsed as DateTime and are inclusive, so an unset Date
        /// (DateTime.MinValue) fails while 2020-06-01 passes.
        /// </summary>
        [Range(typeof(DateTime), "2014-1-1", "2099-1-1", ErrorMessage = "Geçerli bir tarih giriniz.")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Required rejects null, empty and whitespace-only strings, and every string rule below
        /// works the same way.
        /// </summary>
        [Required(ErrorMessage = "Giriş baca adını giriniz.")]
        public string EntryFlue { get; set; }
        [Required(ErrorMessage = "Çıkış baca adını giriniz.")]
        public string ExitFlue { get; set; }
        [Required(ErrorMessage = "Sokak adını giriniz.")]
        public string Street { get; set; }
        [Required(ErrorMessage = "Akış yönü belirtiniz.")]
        public string FlowDirection { get; set; }
        [Required(ErrorMessage = "Kanal çapını belirtiniz.")]
        public string DuctDiameter { get; set; }
        [Required(ErrorMessage = "Kanal tipini belirtiniz.")]
        public string DuctType { get; set; }
        [Required(ErrorMessage = "Görüntüleme sebebini belirtiniz.")]
        public string ImagingReason { get; set; }
        [Required(ErrorMessage = "Kontrol tipini belirtiniz.")]
        public string ControlType { get; set; }
        [Required(ErrorMessage = "Hava durumunu seçiniz.")]
        public string Weather { get; set; }
        [Required(ErrorMessage = "Kanal koruma durumunu seçiniz.")]
        public string DuctProtection { get; set; }
    }
}
