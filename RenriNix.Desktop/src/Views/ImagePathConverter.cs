using RenriNix.Desktop.Infrastructure;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Shows a project's ImgPath through Utils.BitmapFromUri, which releases the file once loaded, so
    /// a shown logo can still be replaced or deleted. A relative path names a packaged image.
    /// </summary>
    public class ImagePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = value as string;
            if (string.IsNullOrEmpty(path))
                return null;
            var uri = new Uri(path, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri)
                uri = new Uri("pack://application:,,," + path);
            else if (!File.Exists(path))
                return null;
            return Utils.BitmapFromUri(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
