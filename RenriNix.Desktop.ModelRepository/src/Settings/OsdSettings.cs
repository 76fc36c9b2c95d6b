/*
 * Defines OsdItem records and two TypeConverters that use XmlSerializer to turn one OsdItem or a
 * List<OsdItem> into XML text and back, so either can be kept as a string value. Reading is
 * forgiving: empty or malformed text yields null instead of an exception. Writing anything but the
 * expected type gives an empty string. OsdSettings groups the item list with font and WPF colour
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Xml.Serialization;

namespace RenriNix.Desktop.ModelRepository.Settings
{
    /// <summary>
    /// XmlSerializer writes each public read/write property as a child element named after it, so
    /// LeftPosition 10 becomes &lt;LeftPosition&gt;10&lt;/LeftPosition&gt; inside an
    /// &lt;OsdItem&gt; root.
    /// </summary>
    [Serializable]
    public class OsdItem
    {
        public string Key { get; set; }
        public int LeftPosition { get; set; }
        public int TopPosition { get; set; }
        public bool IsFixed { get; set; }
        public String PreviewText { get; set; }
        public string DisplayName { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class OsdItemTypeConverter : TypeConverter
    {

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

  

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                OsdItem item = null;
                string s = value as string;
                // A null or empty string skips deserialization and returns null, not a default
                // OsdItem.
                if (!string.IsNullOrEmpty(s))
                {
                    // The empty catch swallows every exception from XML parsing, so malformed text
                    // also yields null and callers have to handle a null result.
                    try
                    {
                        using (StringReader stringReader = new StringReader(s))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(OsdItem));
                            item = (OsdItem)serializer.Deserialize(stringReader);
                        }
                    }
                    catch { }
                }
                return item;
            }
            return base.ConvertFrom(context, culture, value);
        }


        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            else
            {
                // A null value or a value of any other type falls through to an empty string
                // instead of throwing.
                if (value is OsdItem)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    using (StringWriter stringWriter = new StringWriter(stringBuilder))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(OsdItem));
                        serializer.Serialize(stringWriter, value);
                        // StringWriter reports UTF-16, so the XML declaration reads
                        // encoding="utf-16"; the builder still holds the text after the writer is
                        // disposed.
                        return stringBuilder.ToString();
                    }
                }
                return "";
            }


        }
    }

    /// <summary>
    /// Mirrors OsdItemTypeConverter for a whole list. XmlSerializer uses an &lt;ArrayOfOsdItem&gt;
    /// root with one &lt;OsdItem&gt; element per entry, so single-item text and list text cannot
    /// stand in for each other.
    /// </summary>
    public class OsdItemListTypeConverter : TypeConverter
    {

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }



        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // As with the single-item converter, null, empty or unparsable text returns a null
                // list, not an empty one.
                List<OsdItem> list = null;
                string s = value as string;
                if (!string.IsNullOrEmpty(s))
                {
                    try
                    {
                        using (StringReader stringReader = new StringReader(s))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(List<OsdItem>));
                            list = (List<OsdItem>)serializer.Deserialize(stringReader);
                        }
                    }
                    catch { }
                }
                return list;
            }
            return base.ConvertFrom(context, culture, value);
        }


        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value,Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            else
            {
                // Only a List<OsdItem> is serialized, and an empty list still produces an
                // <ArrayOfOsdItem /> document, while null or other types give an empty string.
                if (value is List<OsdItem>)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    using (StringWriter stringWriter = new StringWriter(stringBuilder))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(List<OsdItem>));
                        serializer.Serialize(stringWriter, value);
                        return stringBuilder.ToString();
                    }
                }
                return "";
            }


        }
    }
    /// <summary>
    /// Groups the item list with font size, font family and two System.Windows.Media Color values;
    /// OsdItems stays null until it is assigned.
    /// </summary>
    public class OsdSettings : ISettings, IDisposable
    {
        public List<OsdItem> OsdItems
        {
            get;
            set;
        }

        public int FontSize
        {
            get;
            set;
        }

        public Color StrokeColor
        {
            get;
            set;
        }

        public Color FillColor
        {
            get;
            set;
        }

        public string FontFamily
        {
            get;
            set;
        }
        /// <summary>
        /// Dispose releases no fields: it suppresses this object's finalizer and then blocks the
        /// caller until the runtime's pending finalizers have run.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            GC.WaitForPendingFinalizers();
        }
    }
}
