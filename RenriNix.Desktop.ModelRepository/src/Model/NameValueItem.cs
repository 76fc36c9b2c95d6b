/*
 * A value type holding two strings, so each copy carries its own Name and Value.
 */
namespace RenriNix.Desktop.ModelRepository.Model
{
    public struct NameValueItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
