using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.VideoSource
{
    /// <summary>
    /// Draws the on-screen display onto camera frames: the enabled OSD items at their positions in
    /// frame pixels while ShowItems is on, and for a few seconds after it is set the text of the
    /// observation just saved. Outlined bold text as in the OSD settings preview. Holds no WPF types:
    /// the controller converts the settings' colours.
    /// </summary>
    public class OsdPainter
    {
        private static readonly TimeSpan ObservationShowTime = TimeSpan.FromSeconds(5);
        private string _observationInfo;
        private string _observationInfo2;
        private DateTime _observationShownUntil;

        public List<OsdItem> Items { get; set; }

        public FontFamily FontFamily { get; set; }

        public int FontSize { get; set; }

        public Color FillColor { get; set; }

        public Color StrokeColor { get; set; }

        public bool ShowItems { get; set; } = true;

        public double Position { get; set; }

        public double Slope { get; set; }

        public string ObservationInfo
        {
            get => _observationInfo;
            set { _observationInfo = value; _observationShownUntil = DateTime.Now + ObservationShowTime; }
        }

        public string ObservationInfo2
        {
            get => _observationInfo2;
            set { _observationInfo2 = value; _observationShownUntil = DateTime.Now + ObservationShowTime; }
        }

        public void Draw(Bitmap frame, Project project, Canal canal)
        {
            var items = ShowItems && Items != null ? Items.Where(s => s.IsEnabled).ToList() : new List<OsdItem>();
            var showObservation = DateTime.Now < _observationShownUntil;
            if (items.Count == 0 && !showObservation)
                return;

            var style = (int)(FontFamily.IsStyleAvailable(FontStyle.Bold) ? FontStyle.Bold : FontStyle.Regular);
            using (var g = Graphics.FromImage(frame))
            using (var fill = new SolidBrush(FillColor))
            using (var stroke = new Pen(StrokeColor))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                void Text(string text, int left, int top)
                {
                    if (string.IsNullOrEmpty(text))
                        return;
                    using (var path = new GraphicsPath())
                    {
                        path.AddString(text, FontFamily, style, FontSize, new Point(left, top), StringFormat.GenericDefault);
                        g.FillPath(fill, path);
                        g.DrawPath(stroke, path);
                    }
                }

                foreach (var item in items)
                    Text(ValueOf(item.Key, project, canal), item.LeftPosition, item.TopPosition);
                if (showObservation)
                {
                    // Two lines at the bottom left of the frame.
                    var lineHeight = FontSize * 3 / 2;
                    Text(_observationInfo, 10, frame.Height - 2 * lineHeight - 10);
                    Text(_observationInfo2, 10, frame.Height - lineHeight - 10);
                }
            }
        }

        /// <summary>
        /// The text an OSD item shows, by its Key; null (nothing drawn) for an unknown key or a
        /// missing project or canal.
        /// </summary>
        private string ValueOf(string key, Project project, Canal canal)
        {
            switch (key)
            {
                case "Date": return DateTime.Now.ToString("dd.MM.yyyy");
                case "Time": return DateTime.Now.ToString("HH:mm:ss");
                case "Position": return Position.ToString("0.00") + " m";
                case "Slope": return Slope.ToString("0.0") + "°";
                case "ProjectName": return project?.Name;
                case "City": return project?.City?.Name;
                case "District": return project?.District?.Name;
                case "Neighbourhood": return canal?.Neighbourhood;
                case "Street": return canal?.Street;
                case "EntryFlue": return canal?.EntryFlue;
                case "ExitFlue": return canal?.ExitFlue;
                case "FlowDirection": return canal?.FlowDirection;
                case "DuctDiameter": return canal?.DuctDiameter;
                case "DuctType": return canal?.DuctType;
                default: return null;
            }
        }
    }
}
