/*
 * Draws the observation pages of a canal report into an open iTextSharp document. The constructor
 * loads two embedded fonts and measures each observation's description height by a simulated
 * layout; Write then hands the items to ObservationPipeLineScaler, which sets their page, pipe
 * point and text height, and draws one page per scaled page. Each page gets the template
 * background, the flow-direction arrow, column headers, the pipe with its entry or exit manhole,
 * and for each observation its position, code, description, photo labels and a leader line from
 * the pipe to the text. Heights must exist before scaling, because the scaler places texts by
 * them.
 */
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Properties;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using iTextSharpDoc = iTextSharp.text.Document;
using iTextSharpPdf = iTextSharp.text.pdf;

namespace RenriNix.Desktop.Services
{
    public class ObservationPipeLineWriter
    {
        private iTextSharpDoc PdfDocument { get; set; }

        private iTextSharpPdf.PdfWriter PdfDocumentWriter { get; set; }

        /// <summary>
        /// Drawing goes straight onto the writer's current page content.
        /// </summary>
        private iTextSharpPdf.PdfContentByte Canvas => PdfDocumentWriter.DirectContent;

        private iTextSharpPdf.PdfReader TemplatePageReader { get; set; }

        private Canal Canal { get; set; }

        private List<ObservationPipeLineData> Data { get; set; }

        private double PagePipeLineHeight { get; set; }

        private double DistanceDifference { get; set; }

        private double FontSize { get; set; }

        private double LineWidth { get; set; }

        private double BottomMargin { get; set; }

        private double ManHoleSize { get; set; }

        private double PipeWidth { get; set; }

        /// <summary>
        /// Any FlowDirection other than this code turns the arrow upside down in NewPage.
        /// </summary>
        private bool IsDownStream => Canal.FlowDirection == "AY";

        private iTextSharp.text.Font NormalFont { get; set; }

        private iTextSharp.text.Font BoldFont { get; set; }


        /// <summary>
        /// pagePipeLineHeight and bottomMargin are in points; ManHoleSize is the manhole radius and
        /// PipeWidth the pipe rectangle's width.
        /// </summary>
        public ObservationPipeLineWriter(iTextSharpDoc document, iTextSharpPdf.PdfReader reader, iTextSharpPdf.PdfWriter writer, Canal canal, List<ObservationPipeLineData> data, double pagePipeLineHeight, double fontSize, double lineWidth, double bottomMargin)
        {
            PdfDocument = document;
            PdfDocumentWriter = writer;
            TemplatePageReader = reader;
            Data = data;
            Canal = canal;
            PagePipeLineHeight = pagePipeLineHeight;
            FontSize = fontSize;
            LineWidth = lineWidth;
            ManHoleSize = 16;
            PipeWidth = 12;
            BottomMargin = bottomMargin;

            MemoryStream normalFontStream = new MemoryStream(Resources.GOTHIC);
            MemoryStream boldFontStream = new MemoryStream(Resources.GOTHICB);

            // Both fonts are embedded with code page 1254 encoding and built from resource bytes,
            // so no font file on disk is read.
            iTextSharpPdf.BaseFont gothicFont = iTextSharpPdf.BaseFont.CreateFont("GOTHIC.TTF", "Cp1254", true, true, normalFontStream.ToArray(), null);
            iTextSharpPdf.BaseFont gothicBFont = iTextSharpPdf.BaseFont.CreateFont("GOTHICB.TTF", "Cp1254", true, true, boldFontStream.ToArray(), null);
            NormalFont = new iTextSharp.text.Font(gothicFont, (float)FontSize, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(65, 138, 179));
            BoldFont = new iTextSharp.text.Font(gothicBFont, (float)FontSize, iTextSharp.text.Font.NORMAL, new iTextSharp.text.BaseColor(65, 138, 179));
            
            // Fewer than two observations throw before any height is measured; PdfWriterService's
            // catch then closes the output file.
            if (Data.Count < 2)
            {
                throw new Exception("En az iki yorum gereklidir.");
            }

            CalculateObservationHeights();
        }

        public void Write()
        {
            // Scale writes Page, PipeLinePosition and TextPosition onto the same objects held in
            // Data, which the page loop below filters by Page.
            var scaler = new ObservationPipeLineScaler(Data, PagePipeLineHeight, FontSize);
            scaler.Scale();

            for (int p = 0; p < scaler.TotalPageCount; p++)
            {
                NewPage(p == 0);

                // Headers sit 20 points above the entry manhole's level: with the service's values
                // 400 + 115 + 32 + 20 = 567.
                iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_LEFT, new iTextSharp.text.Phrase("Meter", BoldFont), 155f, (float)(PagePipeLineHeight + BottomMargin + (ManHoleSize * 2) + 20), 0);
                iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_LEFT, new iTextSharp.text.Phrase("ATV", BoldFont), 215f, (float)(PagePipeLineHeight + BottomMargin + (ManHoleSize * 2) + 20), 0);
                iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_LEFT, new iTextSharp.text.Phrase("Comment", BoldFont), 260f, (float)(PagePipeLineHeight + BottomMargin + (ManHoleSize * 2) + 20), 0);
                iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_LEFT, new iTextSharp.text.Phrase("Photograph", BoldFont), 455f, (float)(PagePipeLineHeight + BottomMargin + (ManHoleSize * 2) + 20), 0);

                var observations = Data.Where(s => s.Page == (p + 1)).ToList();

                // The entry manhole is centered at x 110 just above the pipe top: 400 + 115 + 32 -
                // 1 = 546 with radius 16. A one-page report gets both this and the exit manhole.
                if (p == 0)
                {
                    Canvas.Circle(110, (float)(PagePipeLineHeight + BottomMargin + (ManHoleSize * 2)) - 1, (float)ManHoleSize);
                    Canvas.FillStroke();

                    iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_CENTER, new iTextSharp.text.Phrase(Canal.EntryFlue, NormalFont), 110, (float)(PagePipeLineHeight + BottomMargin + ManHoleSize * 2 - 5), 0);
                }

                if (p == (scaler.TotalPageCount - 1))
                {
                    // The pipe is centered on x 110 (104 plus half of 12) and rises
                    // PagePipeLineHeight from BottomMargin + ManHoleSize; the exit manhole sits
                    // below it at BottomMargin + 1.
                    Canvas.Rectangle(104, (float)BottomMargin + (float)ManHoleSize, (float)PipeWidth, (float)PagePipeLineHeight);
                    Canvas.Circle(110, (float)BottomMargin + 1, (float)ManHoleSize);
                    Canvas.FillStroke();

                    iTextSharpPdf.ColumnText.ShowTextAligned(Canvas, iTextSharp.text.Element.ALIGN_CENTER, new iTextSharp.text.Phrase(Canal.ExitFlue, NormalFont), 110, (float)BottomMargin, 0);
                }
                else
                {
                    Canvas.Rectangle(104, (float)BottomMargin + (float)ManHoleSize, (float)PipeWidth, (float)PagePipeLineHeight);
                    Canvas.FillStroke();
                }

                // Restarts at 1 on every page, so photo labels number observations within their
                // page.
                var i = 1; //photo label

                foreach (var observation in observations)
                {
                    // Scaler heights count from the pipe's bottom edge, so BottomMargin +
                    // ManHoleSize is added, and text gets one more FontSize. Example: TextPosition
                    // 200 gives 200 + 115 + 16 + 10 = 341.
                    var textY = (observation.TextPosition + (BottomMargin + ManHoleSize)) + FontSize;
                    var pipeLineY = observation.PipeLinePosition + (BottomMargin + ManHoleSize);

                    // Each box starts at textY and reaches 50 or 100 points down; text past its
                    // bottom is not drawn. The description box is 190 wide, the width
                    // CalculateObservationHeights measures with.
                    WriteText(observation.Position.ToString("N"), new iTextSharp.text.Rectangle(155, (float)textY, 200, (float)textY - 50), iTextSharp.text.Element.ALIGN_RIGHT);
                    WriteText(observation.Code, new iTextSharp.text.Rectangle(215, (float)textY, (215 + 40), (float)textY - 100), iTextSharp.text.Element.ALIGN_LEFT);
                    WriteText(observation.Desc, new iTextSharp.text.Rectangle(260, (float)textY, (260 + 190), (float)textY - 100), iTextSharp.text.Element.ALIGN_LEFT);

                    string imageLabel = "";
                    // Example: SectionNo 3, second observation on the page, both pictures gives
                    // "3_2A, 3_2B".
                    if (!string.IsNullOrEmpty(observation.Picture1))
                    {
                        imageLabel += string.Format("{0}_{1}A", observation.SectionNo, i);
                    }
                    if (!string.IsNullOrEmpty(observation.Picture2))
                    {
                        imageLabel += string.Format(", {0}_{1}B", observation.SectionNo, i);
                    }

                    WriteText(imageLabel, new iTextSharp.text.Rectangle(455, (float)textY, (455 + 143), (float)textY - 100), iTextSharp.text.Element.ALIGN_LEFT);

                    // The leader runs from the pipe right to x 125, diagonally to one FontSize
                    // below textY at x 155, then under the position column to x 200.
                    Canvas.MoveTo(105, (float)pipeLineY);
                    Canvas.LineTo(125, (float)pipeLineY);
                    Canvas.LineTo(155, (float)textY - (float)FontSize);
                    Canvas.LineTo(200, (float)textY - (float)FontSize);
                    Canvas.Stroke();

                    i++;
                }
            }
        }

        /// <summary>
        /// Fixed leading of 0.8 plus 0.8 times the font size matches the setting used when heights
        /// are measured.
        /// </summary>
        private iTextSharpPdf.ColumnText WriteText(string text, iTextSharp.text.Rectangle rect, int align)
        {
            var ct = new iTextSharpPdf.ColumnText(Canvas);

            var phrase = new iTextSharp.text.Phrase(string.Format("{0}", text, Environment.NewLine), NormalFont);

            ct.SetSimpleColumn(phrase, rect.Left, rect.Top, rect.Right, rect.Bottom, 0f, align);
            ct.SetLeading(0.8f, 0.8f);

            ct.Go();

            return ct;
        }

        private void NewPage(bool firstPage)
        {
            PdfDocument.NewPage();

            // Page 2 of the reader built by PdfProjectInfoWriter is the background of every
            // observation page, drawn unscaled at the origin.
            var page = PdfDocumentWriter.GetImportedPage(TemplatePageReader, 2);
            PdfDocumentWriter.DirectContent.AddTemplate(page, 1, 0, 0, 1, 0, 0);

            var cb = PdfDocumentWriter.DirectContent;
            // These stroke, fill and width settings stay in effect for the pipe, manholes and
            // leader lines Write draws afterwards.
            cb.SetRgbColorStroke(203, 30, 123);
            cb.SetRgbColorFill(217, 217, 217);

            cb.SetLineWidth((float)LineWidth);

            MemoryStream flowDirectionStream = new MemoryStream();
            // Each read of the resource makes a new bitmap, released once it is copied.
            using (var flowDirection = Resources.flow_direction)
                flowDirection.Save(flowDirectionStream, ImageFormat.Jpeg);

            // The bitmap is re-encoded as JPEG bytes to build the PDF image, fitted into 50 by 100
            // points at (80, 300).
            var flowDirectionImage = iTextSharp.text.Image.GetInstance(flowDirectionStream.ToArray());
            flowDirectionImage.ScaleToFit(50, 100);
            flowDirectionImage.SetAbsolutePosition(80, 300);

            if (!IsDownStream)
            {
                flowDirectionImage.RotationDegrees = 180f;
            }

            PdfDocument.Add(flowDirectionImage);
        }

        private void CalculateObservationHeights()
        {
            // Each description is laid out in simulation (Go(true) draws nothing) in a 190-point
            // column from y 500 down; the depth used plus 6 points is the height. Example: text
            // ending at YLine 478 gives 22 + 6 = 28.
            for (int i = 0; i < Data.Count; i++)
            {
                var ct = new iTextSharpPdf.ColumnText(PdfDocumentWriter.DirectContent);

                var phrase = new iTextSharp.text.Phrase(string.Format("{0}", Data[i].Desc, Environment.NewLine), NormalFont);
                phrase.Font.Size = (float)FontSize;

                ct.SetSimpleColumn(phrase, 260, 500, 450, 0f, 15f, iTextSharp.text.Element.ALIGN_LEFT);
                ct.SetLeading(0.8f, 0.8f);

                ct.Go(true);

                Data[i].Height = Math.Abs(500f - ct.YLine) + 6f;
            }
        }
    }
}
