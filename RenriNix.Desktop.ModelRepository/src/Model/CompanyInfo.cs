/*
 * Company details record that projects link to through CompanyInfoId, with contact and tax strings
 * and a Project collection. CompanyInfoMeta names the only fields that are validated: Name,
 * Company and Address.
 */
using RenriNix.Desktop.ModelRepository.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(CompanyInfoMeta))]
    public partial class CompanyInfo :ValidatableBindableBase
    {
        public CompanyInfo()
        {
            // The set starts empty rather than null, so linked projects can be added without a
            // null check.
            this.Project = new HashSet<Project>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Competent { get; set; }
        public string TaxOffice { get; set; }
        public string TaxNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string GsmNumber { get; set; }
        public string Email { get; set; }
        public string Web { get; set; }
        public virtual ICollection<Project> Project { get; set; }
    }
}
