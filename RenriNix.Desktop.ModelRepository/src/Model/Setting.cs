/*
 * Stored name-value setting row with an int Id; it has no behavior.
 */
namespace RenriNix.Desktop.ModelRepository.Model
{
    public partial class Setting
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
