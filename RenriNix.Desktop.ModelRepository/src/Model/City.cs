/*
 * Lookup entity for a City with a Name and two child collections, District and Project, which the
 * constructor starts as empty sets.
 */
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public partial class City
    {
        public City()
        {
            this.District = new HashSet<District>();
            this.Project = new HashSet<Project>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<District> District { get; set; }
        public virtual ICollection<Project> Project { get; set; }
    }
}
