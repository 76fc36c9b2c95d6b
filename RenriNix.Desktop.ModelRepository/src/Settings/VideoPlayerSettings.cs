/*
 * Holds video player settings as plain properties, with VideoDevice and Resulotion as strings and
 * Bitrate as an integer, none of them validated.
 */
namespace RenriNix.Desktop.ModelRepository.Settings
{
    public class VideoPlayerSettings: ISettings
    {
        public string VideoDevice
        {
            get;
            set;
        }
        public string Resulotion
        {
            get;
            set;
        }
        public int Bitrate
        {
            get;
            set;
        }

    }
}
