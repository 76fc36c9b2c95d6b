/*
 * Holds a port name and a baud rate as plain, unvalidated settings properties.
 */
namespace RenriNix.Desktop.ModelRepository.Settings
{
    public class ConnectionSettings : ISettings
    {
        public string Port { get; set; }
        public int BaudRate { get; set; }
    }
}
