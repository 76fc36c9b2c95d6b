using System;
using System.ComponentModel.Composition;

namespace RenriNix.Desktop.Infrastructure
{
    /// <summary>
    /// The names under which a ViewExport's metadata is read.
    /// </summary>
    public interface IViewRegionRegistration
    {
        string RegionName { get; }

        int Order { get; }
    }

    /// <summary>
    /// Exports a view for the region it names; at start the views are added in Order.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute() : base(typeof(object))
        {
        }

        public string RegionName { get; set; }

        public int Order { get; set; }
    }
}
