/*
 * Draws a one-page landscape altitude profile of a canal into an existing iTextSharp document.
 * Write switches the page to rotated A4 and turns the canal's slope readings into cumulative
 * altitudes. It then prints a header table, a gridded chart, a smoothed altitude curve and two
 * straight lines for the pipe. GenerateSensorData must run first because it fills the shared
 * fields (seriesData, axis lengths, point-per-meter rates, slope and altitude totals) that the
 * info table and every render step read. All drawing goes onto the writer's DirectContent in PDF
 * user space, where y grows upward, and the plot box spans x 80–730 and y 80–480 points.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Properties;
using RenriNix.Desktop.Infrastructure.Curves;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RenriNix.Desktop.Services.Pdf
{
    /// <summary>
    /// Keeps fixed layout sizes plus state computed per run; a second Write call adds another page
    /// and recomputes everything, since GenerateSensorData clears seriesData first.
    /// </summary>
    public class PdfChartWriter
    {
        #region Değişkenler

        #region Constants

        /// <summary>
        /// Range and default for the RDP tolerance; FitCurves uses the default, and because its
        /// input points are page coordinates, that tolerance is measured in PDF points.
        /// </summary>
        public const double RDP_ERROR_MIN = 1.0;
        public const double RDP_ERROR_MAX = 8.0;
        public const double DEFAULT_RDP_ERROR = 2.0;

        public const double POINT_DIST_MIN = 1.0;
        public const double POINT_DIST_MAX = 16.0;
        public const double DEFAULT_POINT_DIST = 8.0;

        public const double FIT_ERROR_MIN = 1.0;
        public const double FIT_ERROR_MAX = 25.0;
        public const double DEFAULT_FIT_ERROR = 8.0;

        /// <summary>
        /// Passed to the Spline constructor as its sample count.
        /// </summary>
        private const int SAMPLES_PER_CURVE = 64;
        /// <summary>
        /// Passed by FitCurves to CurveFit.Fit as its second argument.
        /// </summary>
        private const double SPLINE_POINT_DISTANCE = 8.0;
        private const double PEN_THICKNESS = 3.0;

        // Bekleme Süresi
        private const double RESIZE_DELAY = 0.2; // seconds

        // NOKTA YARIÇAPI
        private const double DEFAULT_POINT_RADIUS = 1.5;
        private const double CONTROL_POINT_RADIUS = 2.5;

        private Random rnd;
        /// <summary>
        /// Gap in points between the page edge and the plot box on the left and bottom; nearly
        /// every drawing coordinate is offset by it.
        /// </summary>
        private float axisMargin;
        private float chartActualHeight;
        private float chartActualWidth;
        private float ductDiameter;
        /// <summary>
        /// The y of the zero-altitude line, 400 / 2 + 80 = 280, which is the vertical centre of the
        /// plot box; positive altitudes plot above it and negative ones below.
        /// </summary>
        private double chartMiddle;
        /// <summary>
        /// Points per meter along x, 650 / xAxisLength once GenerateSensorData has run; it stays 0
        /// before that.
        /// </summary>
        private double xAxisRate;
        /// <summary>
        /// Points per meter of altitude, 400 / yAxisLength, shared by the grid, the curve and the
        /// pipe lines.
        /// </summary>
        private double yAxisRate;
        private double xAxisLength;
        /// <summary>
        /// Full altitude span shown, split evenly above and below chartMiddle and rounded so each
        /// of its 20 grid steps is a multiple of 0.05.
        /// </summary>
        private double yAxisLength;
        /// <summary>
        /// Overall grade in percent from the first to the last point, shown in the info table.
        /// </summary>
        private double canalSlope;
        private double canalAltitude;
        /// <summary>
        /// Chart points in meters and raw slope, starting with an origin point at meter 0 and
        /// altitude 0.
        /// </summary>
        private List<SensorData> seriesData;

        #endregion

        #region Props

        private Document PdfDocument { get; set; }
        private PdfWriter PdfDocumentWriter { get; set; }
        /// <summary>
        /// DirectContent places everything at absolute page coordinates, outside the document's
        /// normal text flow.
        /// </summary>
        private PdfContentByte Canvas { get { return PdfDocumentWriter.DirectContent; } }
        private Canal Canal { get; set; }
        private float FontSize { get; set; }
        private iTextSharp.text.Font NormalFont { get; set; }
        private iTextSharp.text.Font BoldFont { get; set; }
        private BaseColor FontColor { get; set; }

        #endregion
        #endregion

        public PdfChartWriter(Document document, PdfWriter writer, Canal canal)
        {
            rnd = new Random();
            axisMargin = 80;
            chartActualHeight = 400;
            chartActualWidth = 650;
            FontSize = 10;
            chartMiddle = chartActualHeight / 2 + axisMargin;
            xAxisRate = 0;
            yAxisRate = 0;
            xAxisLength = 0;
            yAxisLength = 0;
            canalSlope = 0;
            canalAltitude = 0;
            seriesData = new List<SensorData>();

            PdfDocument = document;

            PdfDocumentWriter = writer;

            Canal = canal;

            // DuctDiameter is stored as text: a parseable value is divided by 1000 (e.g. "200"
            // becomes 0.2), while a null or unparseable one falls back to 0.2 directly.
            if (!float.TryParse(Canal.DuctDiameter, out ductDiameter))
            {
                ductDiameter = 0.2f;
            }
            else
            {
                ductDiameter = ductDiameter / 1000;
            }

            // Both fonts are built from resource bytes with the Cp1254 code page and embedding
            // enabled, so the Turkish letters in labels print without relying on installed fonts.
            var normalFontStream = new System.IO.MemoryStream(Resources.GOTHIC);
            var boldFontStream = new System.IO.MemoryStream(Resources.GOTHICB);
            var normalBaseFont = BaseFont.CreateFont("GOTHIC.TTF", "Cp1254", true, true, normalFontStream.ToArray(), null);
            var boldBaseFont = BaseFont.CreateFont("GOTHICB.TTF", "Cp1254", true, true, boldFontStream.ToArray(), null);


            FontColor = new BaseColor(65, 138, 179);

            NormalFont = new iTextSharp.text.Font(normalBaseFont, FontSize, iTextSharp.text.Font.NORMAL, FontColor);
            BoldFont = new iTextSharp.text.Font(boldBaseFont, FontSize, iTextSharp.text.Font.NORMAL, FontColor);

            // These readonly fields are declared further down the class but must still be assigned
            // here in the constructor.
            _points = new List<Vector>(1024);
            _spline = new Spline(SAMPLES_PER_CURVE);
        }

        public void Write()
        {
            // SetPageSize only affects pages started after it, so NewPage must follow for the
            // landscape size to apply.
            PdfDocument.SetPageSize(PageSize.A4.Rotate());
            PdfDocument.NewPage();
            // Round joins soften corners where curve segments meet. The calls below keep a fixed
            // order: GenerateSensorData sets the rates, lengths and totals that WriteInfos and
            // every Render method read, so moving it later would draw and label with zero rates.
            Canvas.SetLineJoin(PdfContentByte.LINE_JOIN_ROUND);

            //Generate Data
            GenerateSensorData();

            //Write Column Infos
            WriteInfos();

            //X Scale
            RenderXAxis();

            //Y Scale
            RenderLYAxis();

            //Y Scale
            RenderRYAxis();


            // Drawn last so the curve and the pipe lines sit on top of the grid.
            RenderAltitudeData();
        }

        #region Colors

        /// <summary>
        /// Each color helper sets only the stroke color, which then applies to the following Stroke
        /// calls until another helper is called.
        /// </summary>
        private void SetBorderColor()
        {
            //Light Gray
            Canvas.SetRgbColorStroke(217, 217, 217);
        }

        private void SetFontColor()
        {
            //Dark Gray
            Canvas.SetRgbColorStroke(89, 89, 89);
        }

        private void SetSeriesColor()
        {
            //#5B9BD5
            Canvas.SetRgbColorStroke(91, 155, 213);
        }

        private void SetPipeColor()
        {
            //#FF0000
            Canvas.SetRgbColorStroke(255, 0, 0);
        }

        #endregion

        #region Render Funcs

        /// <summary>
        /// Draws the lower and upper edges of the plot box, nine vertical grid lines and distance
        /// labels beneath them running from 0 to xAxisLength.
        /// </summary>
        private void RenderXAxis()
        {
            SetBorderColor();

            //Draw Horizontal Base Line Top
            Canvas.MoveTo(axisMargin, axisMargin);
            Canvas.SetLineWidth(2);
            Canvas.LineTo(chartActualWidth + axisMargin, axisMargin);
            Canvas.Stroke();

            //Draw Horizontal Base Line Bottom
            Canvas.MoveTo(axisMargin, chartActualHeight + axisMargin);
            Canvas.SetLineWidth(2);
            Canvas.LineTo(chartActualWidth + axisMargin, chartActualHeight + axisMargin);
            Canvas.Stroke();

            //Ayırıcı Çizgiler
            var dashWidth = chartActualWidth / 10f;

            //Degerlendirme Değişkenleri
            var evalText = string.Empty;
            var evalFontSize = 0f;

            Canvas.SetLineWidth(0.5f);
            Canvas.SetLineCap(PdfContentByte.LINE_CAP_ROUND);

            // i runs 1 to 9 because the left and right box edges come from the Y-axis methods;
            // with dashWidth 65 the lines fall at x = 145, 210 … 665.
            for (int i = 1; i < 10; i++)
            {
                Canvas.MoveTo(axisMargin + (dashWidth * i), axisMargin);
                Canvas.LineTo(axisMargin + (dashWidth * i), chartActualHeight + axisMargin);
                SetBorderColor();
                Canvas.Stroke();


                //Ayırıp Eksen Üzerine Yazı Yazma
                evalText = $"{dashWidth / xAxisRate * i:0.00}";
                // dashWidth / xAxisRate * i works out to xAxisLength * i / 10, so with xAxisLength
                // 120 the labels read 12.00, 24.00 … 108.00; half the text width is subtracted to
                // centre each label on its line, 15 points below the box (80 - 5 - 10).
                evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

                SetFontColor();
                ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                    axisMargin + (dashWidth * i) - (evalFontSize / 2), axisMargin - (FontSize / 2) - 10,
                    0);

            }

            //Write 0 label to X left
            SetFontColor();
            // The end labels are written separately because the loop skips i = 0 and i = 10.
            evalText = $"{0:0.00}";
            evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                axisMargin - (evalFontSize/2), axisMargin - (FontSize / 2) - 10,
                0);

            //Write Max label to X right
            evalText = $"{xAxisLength:0.00}";
            evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                chartActualWidth + axisMargin - (evalFontSize / 2), axisMargin - (FontSize / 2) - 10,
                0);
        }

        /// <summary>
        /// Draws the left box edge, the zero line at chartMiddle and ten grid lines each above and
        /// below it, each labelled with its altitude.
        /// </summary>
        private void RenderLYAxis()
        {
            //Draw Left Vertical Base Line 
            Canvas.MoveTo(axisMargin, axisMargin);
            Canvas.LineTo(axisMargin, chartActualHeight + axisMargin);
            Canvas.SetLineWidth(2);
            SetBorderColor();
            Canvas.Stroke();

            //Değerlendirme Değişkenleri
            var evalText = string.Empty;
            var evalFontSize = 0f;

            Canvas.SetLineWidth(0.5f);
            Canvas.MoveTo(axisMargin, chartMiddle);
            Canvas.LineTo(chartActualWidth + axisMargin, chartMiddle);
            SetBorderColor();
            Canvas.Stroke();
            // Shifting left by the text width plus 5 right-aligns each label 5 points before the
            // axis.
            evalText = $"{0:0.00}";
            evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

            SetFontColor();
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                    axisMargin - (evalFontSize + 5), chartActualHeight / 2 - FontSize / 2 + axisMargin,
                    0);

            //Draw Labels Step By Step

            // Ayıraç çizgiler

            double stepVal = yAxisLength / 20;

            // stepVal * yAxisRate = (yAxisLength / 20) * (400 / yAxisLength) = 20, so grid lines
            // sit 20 points apart whatever the data and i = 10 lands on the top edge at y 480;
            // only the label values change, e.g. 0.20, 0.40 … 2.00 when yAxisLength is 4.
            for (int i = 1; i < 11; i++)
            {
                Canvas.MoveTo(axisMargin, (float)((i * stepVal) * yAxisRate) + chartMiddle);
                Canvas.LineTo(chartActualWidth + axisMargin, (float)((i * stepVal) * yAxisRate) + chartMiddle);
                SetBorderColor();
                Canvas.Stroke();

                evalText = $"{(i * stepVal):0.00}";
                evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

                SetFontColor();
                ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                    axisMargin - (evalFontSize + 5), (float)(((i * stepVal) * yAxisRate) + chartMiddle) - FontSize / 2,
                    0);
            }

            // Mirror of the loop above for negative altitudes, ending at the bottom edge at y 80.
            for (int i = 1; i < 11; i++)
            {
                Canvas.MoveTo(axisMargin, (float)((i * -stepVal) * yAxisRate) + chartMiddle);
                Canvas.LineTo(chartActualWidth + axisMargin, (float)((i * -stepVal) * yAxisRate) + chartMiddle);
                SetBorderColor();
                Canvas.Stroke();

                evalText = $"{(i * -stepVal):0.00}";
                evalFontSize = NormalFont.BaseFont.GetWidthPoint(evalText, FontSize);

                SetFontColor();
                ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT, new Phrase(evalText, NormalFont),
                    axisMargin - (evalFontSize + 5), (float)(((i * -stepVal) * yAxisRate) + chartMiddle) - FontSize / 2,
                    0);
            }
        }

        /// <summary>
        /// Closes the box on the right; this side carries no labels.
        /// </summary>
        private void RenderRYAxis()
        {
            //Draw Right Vertical Base Line 
            Canvas.MoveTo(chartActualWidth + axisMargin, axisMargin);
            Canvas.LineTo(chartActualWidth + axisMargin, chartActualHeight + axisMargin);
            Canvas.SetLineWidth(2);
            SetBorderColor();
            Canvas.Stroke();
        }

        /// <summary>
        /// Maps each series point to page coordinates (x = meter * xAxisRate + 80, y = altitude *
        /// yAxisRate + 280), fits Bézier segments through them and strokes the curve, then draws
        /// the pipe as two straight lines.
        /// </summary>
        private void RenderAltitudeData()
        {
            Canvas.SetLineWidth(2);
            PointCollection pts = new System.Windows.Media.PointCollection();

            foreach (var p in seriesData)
            {
                var pt = new System.Windows.Point((p.Meter * xAxisRate) + axisMargin, (p.Altitude * yAxisRate) + chartMiddle);
                pts.Add(pt);
            }

            //Curve Fitting
            var curves = FitCurves(pts.Select(s => ToVector(s)).ToList());
            // After GenerateSensorData, seriesData holds at least the origin point, so First finds
            // a point and the curve starts at (80, 280).
            Canvas.MoveTo((float)pts.First().X, (float)pts.First().Y);

            SetSeriesColor();

            // Each segment supplies two control points and its end point; its start is the
            // previous segment's end, which is where the pen already stands.
            foreach (var b in curves)
            {
                Canvas.CurveTo(b.p1.X, b.p1.Y, b.p2.X, b.p2.Y, b.p3.X, b.p3.Y);
            }

            Canvas.Stroke();


            //Draw Pipe
            SetPipeColor();

            // The pipe runs straight from altitude 0 at the left edge to the final altitude at the
            // right, with lines half a diameter either side. Example: final altitude -1.5,
            // diameter 0.2 and yAxisRate 100 give canalAlt 1.5, so the lower line goes from y 270
            // to 120 and the upper from 290 to 140.
            double canalAlt = seriesData.LastOrDefault().Altitude * -1;
            Canvas.MoveTo(axisMargin, chartMiddle - ((ductDiameter / 2) * yAxisRate));
            Canvas.LineTo(chartActualWidth + axisMargin, chartMiddle - (((ductDiameter / 2) + canalAlt) * yAxisRate));
            Canvas.Stroke();

            Canvas.MoveTo(axisMargin, chartMiddle + ((ductDiameter / 2) * yAxisRate));
            Canvas.LineTo(chartActualWidth + axisMargin, chartMiddle + (((ductDiameter / 2) + (-canalAlt)) * yAxisRate));
            Canvas.Stroke();

        }

        #endregion

        #region Calculations

        /// <summary>
        /// Degrees to radians, e.g. 30 gives π/6.
        /// </summary>
        private double ConvertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }

        /// <summary>
        /// Integrates slope readings into cumulative altitudes, then sizes both axes and the
        /// overall grade from the result.
        /// </summary>
        private void GenerateSensorData()
        {
            // Resetting first makes the filtered sequence start fresh for this canal's readings.
            SimpleKalman.Reset();

            double slope = 0;
            double meter = 0;
            double altitude = 0;
            double filteredSlope = 0;

            seriesData.Clear();

            // The origin point anchors the profile at meter 0 and altitude 0, so the first
            // reading's step is its full distance from 0.
            seriesData.Add(new SensorData { Slope = slope, Altitude = altitude, Meter = meter });

            double lastMeter = 0;

            // Readings are sorted by Meter so each step distance is non-negative; readings sharing
            // a Meter give a zero step that adds no altitude but still pass through the filter.
            foreach (var item in Canal.SensorData.OrderBy(s => s.Meter))
            {
                var meterDif = (item.Meter - lastMeter);
                lastMeter = item.Meter;
                // The filtered slope drives the altitude, but the raw slope is stored below.
                filteredSlope = SimpleKalman.Update(item.Slope);
                // Each step rises by sin(slope) times the distance travelled; a filtered slope of
                // 30 degrees over 2 meters adds 1.0.
                var yToStep = Math.Sin(ConvertToRadians(filteredSlope)) * meterDif;
                altitude = altitude + yToStep;

                seriesData.Add(new SensorData { Slope = item.Slope, Altitude = altitude, Meter = item.Meter });
            }

            canalAltitude = altitude;

            // Max includes the origin's 0, so xAxisLength is never negative.
            xAxisLength = seriesData.Max(s => s.Meter);
            xAxisRate = chartActualWidth / xAxisLength;

            // The span must hold the final altitude plus the duct on both sides of chartMiddle,
            // hence the doubling; the next two lines round the per-step size up to a multiple of
            // 0.05.
            yAxisLength = Math.Round((Math.Abs(altitude) + ductDiameter) * 2, 2);
            var stepHundredths = (Math.Round(yAxisLength / 20, 2) * 100);
            // Example: altitude -1.5 and diameter 0.2 give 3.4, a step of 0.17 or 17 hundredths,
            // raised to 20, so yAxisLength becomes 4.0 and yAxisRate 100. A step already on a
            // multiple of 5, such as 15, still moves up to 20.
            yAxisLength = (((stepHundredths + (5 - (stepHundredths % 5))) / 100) * 20);
            yAxisRate = chartActualHeight / yAxisLength;

            // Percent grade: final altitude over horizontal length times 100, e.g. -1.5 over 120 m
            // gives -1.25.
            canalSlope = (altitude * 100) / xAxisLength;
        }

        /// <summary>
        /// Built in the constructor with SAMPLES_PER_CURVE.
        /// </summary>
        private readonly Spline _spline;

        /// <summary>
        /// Buffer filled by AddPoint, created with room for 1024 points.
        /// </summary>
        private readonly List<Vector> _points;


        /// <summary>
        /// Writes axis titles, the entry and exit names over the box ends, a centred info table at
        /// the page top and a legend right of the plot; it reads canalSlope and canalAltitude, so
        /// it must run after GenerateSensorData.
        /// </summary>
        private void WriteInfos()
        {

            /*Values on Y axis*/
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase("İrtifa(m)", NormalFont),
                30f, chartActualHeight + axisMargin - FontSize / 2 - 30f,
                -30f);

            /*Values on X axis*/
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase("Konum(m)", NormalFont),
                chartActualWidth + axisMargin - 25f, axisMargin - FontSize - 20f,
                0);

            /*Flue Names*/
            var text = string.Format($"Giriş Baca : {Canal.EntryFlue}");
            // Each name is centred over a vertical box edge by shifting left half its width, and
            // sits 10 points above the top edge at y 490.
            var textWidth = NormalFont.BaseFont.GetWidthPoint(text, FontSize);
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase(text, NormalFont),
                axisMargin - (textWidth / 2), chartActualHeight + axisMargin + FontSize / 2 + 5,
                0);

            text = string.Format($"Çıkış Baca : {Canal.ExitFlue}");
            textWidth = NormalFont.BaseFont.GetWidthPoint(text, FontSize);
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase(text, NormalFont),
                chartActualWidth + axisMargin - (textWidth / 2), chartActualHeight + axisMargin + FontSize / 2 + 5,
                0);


            /*Infos*/
            var infoTable = new PdfPTable(6);
            // Six equal columns of 107 pt give a table 642 pt wide.
            infoTable.SetTotalWidth(new[] { 107f, 107f, 107f, 107f, 107f, 107f });

            //1st Row
            text = string.Format($"Proje : {Canal.Project.Name}");
            // PdfPTable fills cells left to right and wraps every six columns, so the order of
            // AddCell calls is the layout: a title spanning all six, nine label/value pairs
            // forming three rows of three pairs, then the arrow row.
            var cell_tmp = new PdfPCell(new Phrase(text, BoldFont));
            cell_tmp.PaddingBottom = 6f;
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.Colspan = 6;
            cell_tmp.HorizontalAlignment = Element.ALIGN_CENTER;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Şehir", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {Canal.Project.City.Name}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Cadde/Sokak", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {Canal.Street}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Tarih", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            // The "yyy" pattern prints the year with at least three digits, which shows four-digit
            // years in full.
            cell_tmp = new PdfPCell(new Phrase($": {Canal.Date.ToString("dd.MM.yyy")}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Mahalle", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {Canal.Project.Neighborhood}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            // A missing OperatorInfo is replaced by a default instance so the name cell can read
            // Name and Surname without a null check.
            var operatorInfo = Canal.Project.OperatorInfo == null ? new OperatorInfo() : Canal.Project.OperatorInfo;

            cell_tmp = new PdfPCell(new Phrase($"Operator", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {operatorInfo.Name} {operatorInfo.Surname}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Çap/Kesit", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {Canal.DuctDiameter}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Gidilen Mesafe(m)", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {Canal.Meter.ToString("N")} m", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("Eğim(%)", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {canalSlope:N}", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase("İrtifa Farkı(m)", BoldFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            cell_tmp = new PdfPCell(new Phrase($": {canalAltitude:N} m", NormalFont));
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);


            //Last Row
            cell_tmp = new PdfPCell(new Phrase($"{((Canal.FlowDirection == "AY") ? "~~~>" : "<~~~")}", BoldFont));
            cell_tmp.PaddingTop = 6f;
            cell_tmp.Border = Rectangle.NO_BORDER;
            cell_tmp.Colspan = 6;
            cell_tmp.HorizontalAlignment = Element.ALIGN_CENTER;
            cell_tmp.VerticalAlignment = Element.ALIGN_MIDDLE;
            infoTable.AddCell(cell_tmp);

            // Rows 0 to -1 write every row at an absolute position: on rotated A4 the left edge is
            // 842 / 2 - 642 / 2 = 100, and the top is 30 points below the page top at y 565, clear
            // of the plot box's top at 480.
            infoTable.WriteSelectedRows(0, -1,
                (PdfDocument.PageSize.Width / 2) - infoTable.TotalWidth / 2,
                PdfDocument.PageSize.Height - 30f,
                Canvas);


            //Draw info
            Canvas.SetLineWidth(2);
            // Legend entries start 15 points right of the box near its vertical middle: each label
            // is followed by a 50-point sample line, blue for the computed altitude and red for
            // the pipe, the pairs 20 points apart.
            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase("Hes. İrtifa", NormalFont),
                chartActualWidth + axisMargin + 15, chartActualHeight / 2 + axisMargin + (FontSize / 2),
                0);

            SetSeriesColor();
            Canvas.MoveTo(chartActualWidth + axisMargin + 15, chartActualHeight / 2 + axisMargin);
            Canvas.LineTo(chartActualWidth + axisMargin + 65, chartActualHeight / 2 + axisMargin);
            Canvas.Stroke();

            ColumnText.ShowTextAligned(Canvas, Element.ALIGN_LEFT,
                new Phrase("Kanal", NormalFont),
                chartActualWidth + axisMargin + 15, chartActualHeight / 2 + axisMargin + (FontSize / 2) - 20,
                0);


            SetPipeColor();
            Canvas.MoveTo(chartActualWidth + axisMargin + 15, chartActualHeight / 2 + axisMargin - FontSize - 10);
            Canvas.LineTo(chartActualWidth + axisMargin + 65, chartActualHeight / 2 + axisMargin - FontSize - 10);
            Canvas.Stroke();
        }


        /// <summary>
        /// Appends a point unless it equals the last one stored, so consecutive duplicates are
        /// dropped while a repeat after a different point is kept.
        /// </summary>
        private void AddPoint(System.Windows.Point p)
        {
            var v = ToVector(p);
            if (_points.Count > 0 &&
                _points[_points.Count - 1] == v)  // dedupe
                return;

            _points.Add(v);
        }

        private Vector ToVector(System.Windows.Point p)
           => new Vector(p.X, p.Y);

        #endregion

        /// <summary>
        /// Reduces the polyline with RDP and fits cubic Bézier segments to it.
        /// </summary>
        private CubicBezier[] FitCurves(List<Vector> inPts)
        {
            // Both tolerances apply to page coordinates, so they are in PDF points: RDP reduction
            // with a tolerance of 2 thins the polyline first, and CurveFit.Fit then receives the
            // reduced points and 8.
            double dist = SPLINE_POINT_DISTANCE;
            double rdp = DEFAULT_RDP_ERROR;

            var reduced = CurvePreprocess.RdpReduce(inPts, rdp);

            return CurveFit.Fit(reduced, dist);
        }
    }
}
