using System;
using System.IO;
using System.Windows.Media.Imaging;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.Infrastructure
{
    public static partial class Utils
    {
        /// <summary>
        /// Saves the picture as a JPEG in the canal's folder, named by the observation's
        /// CanalDetailId (a new Guid when the observation has none yet) and the time.
        /// </summary>
        public static FileInfo SavePicture(Project project, Canal canal, CanalDetail canalDetail, BitmapImage image)
        {
            var id = canalDetail.CanalDetailId == Guid.Empty ? Guid.NewGuid() : canalDetail.CanalDetailId;
            var file = new FileInfo(Path.Combine(GetCanalFolder(project, canal).FullName, string.Format("{0}_{1:yyyyMMddHHmmssfff}.jpg", id, DateTime.Now)));
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = file.Create())
            {
                encoder.Save(stream);
            }
            file.Refresh();
            return file;
        }

        /// <summary>
        /// Loads the picture fully, so the file is not kept open.
        /// </summary>
        public static BitmapImage BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
    }
}
