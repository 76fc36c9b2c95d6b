namespace RenriNix.Desktop.ModelRepository.Settings
{
    /// <summary>
    /// Marks a class whose properties are stored as settings, one row per property.
    /// </summary>
    public interface ISettings
    {
    }
}
