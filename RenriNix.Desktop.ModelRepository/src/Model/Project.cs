/*
 * Project entity that ties Canal records to a City and a District and, through nullable ids, to
 * optional OperatorInfo, CustomerInfo and CompanyInfo records. Its rules come from
 * ProjectMetaData, and the constructor starts the Canal collection empty.
 */
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [MetadataType(typeof(ProjectMetaData))]
    public partial class Project : ValidatableBindableBase
    {
        public Project()
        {
            this.Canal = new HashSet<Canal>();
        }
        public int Id { get; set; }
        /// <summary>
        /// These ids are nullable, so a project can exist with no operator, customer or company
        /// attached.
        /// </summary>
        public Nullable<int> OperatorInfoId { get; set; }
        public Nullable<int> CustomerInfoId { get; set; }
        public Nullable<int> CompanyInfoId { get; set; }
        public Guid ProjectId { get; set; }
        /// <summary>
        /// These ids are not nullable, so unset values stay 0, which the 1 to 1000 ranges in
        /// ProjectMetaData reject.
        /// </summary>
        public int CityId { get; set; }
        public int DistrictId { get; set; }
        public string Neighborhood { get; set; }
        public string Name { get; set; }
        public String Path { get; set; }
        public DateTime Date { get; set; }
        public string ImgPath { get; set; }        
        public DateTime CreateDate { get; set; }

        public virtual ICollection<Canal> Canal { get; set; }
        public virtual City City { get; set; }
        public virtual CompanyInfo CompanyInfo { get; set; }
        public virtual CustomerInfo CustomerInfo { get; set; }
        public virtual District District { get; set; }
        public virtual OperatorInfo OperatorInfo { get; set; }
        public string ActiveVideoFile { get; set; }
    }
}
