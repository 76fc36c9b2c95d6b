/*
 * Lookup entity for a District that belongs to one City through CityId, with its Project
 * collection started as an empty set.
 */
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public partial class District
    {
        public District()
        {
            this.Project = new HashSet<Project>();
        }
        public int Id { get; set; }
        public int CityId { get; set; }
        public string Name { get; set; }
        public virtual City City { get; set; }
        public virtual ICollection<Project> Project { get; set; }
    }
}
