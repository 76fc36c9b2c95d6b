/*
 * Lays out observation photos on report pages, four per page, in a two-column grid of fixed-height
 * cells. Write first flattens each ObservationPipeLineData item into up to two photo entries, then
 * fills one table per page. When a fifth photo starts, the finished table is drawn before NewPage
 * opens a fresh page with page 3 of the template reader stamped as background. The document,
 * writer and reader come from the caller; this class adds pages and content but closes none of
 * them.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils = RenriNix.Desktop.Infrastructure.Utils;

namespace RenriNix.Desktop.Services.Pdf
{
    public class PdfObservationPhotoWriter
    {
        private iTextSharp.text.Document PdfDocument { get; set; }

        private iTextSharp.text.pdf.PdfWriter PdfDocumentWriter { get; set; }

        /// <summary>
        /// NewPage imports its page 3, so this reader needs at least three pages.
        /// </summary>
        private iTextSharp.text.pdf.PdfReader TemplatePageReader { get; set; }

        /// <summary>
        /// Each access goes through the writer, so drawing lands on whatever page is current.
        /// </summary>
        private PdfContentByte Canvas { get { return PdfDocumentWriter.DirectContent; } }

        private Canal Canal { get; set; }

        private List<ObservationPipeLineData> Data { get; set; }

        private Font NormalFont { get; set; }

        private Font BoldFont { get; set; }

        /// <summary>
        /// Point size for both fonts; it is narrowed to float when they are built.
        /// </summary>
        private double FontSize { get; set; }

        /// <summary>
        /// Stores the shared iText objects and builds both fonts from embedded font resources in
        /// the same size and RGB(65,138,179) colour. The bold look comes only from the bold font
        /// file, since both use the NORMAL style flag.
        /// </summary>
        public PdfObservationPhotoWriter(iTextSharp.text.Document document, iTextSharp.text.pdf.PdfReader reader, iTextSharp.text.pdf.PdfWriter writer, Canal canal, List<ObservationPipeLineData> data, double fontSize)
        {
            this.PdfDocument = document;
            this.PdfDocumentWriter = writer;
            this.TemplatePageReader = reader;
            Canal = canal;
            FontSize = fontSize;
            Data = data;

            var normalStream = new MemoryStream(Resources.GOTHIC);
            var boldStream = new MemoryStream(Resources.GOTHICB);

            // Cp1254 is the Windows Turkish code page. The two true arguments embed and cache the
            // font, and the byte array supplies the font data instead of a file on disk.
            var normalFont = BaseFont.CreateFont("GOTHIC.TTF", "Cp1254", true, true, normalStream.ToArray(), null);
            var boldFont = BaseFont.CreateFont("GOTHICB.TTF", "Cp1254", true, true, boldStream.ToArray(), null);

            NormalFont = new Font(normalFont, (float)FontSize, Font.NORMAL, new BaseColor(65, 138, 179));
            BoldFont = new Font(boldFont, (float)FontSize, Font.NORMAL, new BaseColor(65, 138, 179));
        }

        public void Write()
        {
            var index = 1;
            var photoList = new List<PhotoData>();
            // Each item gives zero, one or two photos in Picture1-then-Picture2 order, both
            // sharing its description and position. Items with (Picture1), (both), (neither) give
            // three photos.
            foreach (var item in Data)
            {
                if (!string.IsNullOrEmpty(item.Picture1))
                {
                    // FileInfo only supplies the file name used as the photo code; it does not
                    // check that the file exists, so a missing file still gets an entry.
                    var fileInfo = new FileInfo(item.Picture1);
                    // "N" formatting uses the current culture's group separator and two decimals,
                    // so 1234.5 shows as 1,234.50 under en-US.
                    photoList.Add(new PhotoData()
                    {
                        Code = fileInfo.Name,
                        FilePath = item.Picture1,
                        Observation = item.Desc,
                        Position = item.Position.ToString("N")
                    });
                }

                if (!string.IsNullOrEmpty(item.Picture2))
                {
                    var fileInfo = new FileInfo(item.Picture2);
                    photoList.Add(new PhotoData()
                    {
                        Code = fileInfo.Name,
                        FilePath = item.Picture2,
                        Observation = item.Desc,
                        Position = item.Position.ToString("N")
                    });
                }
                index++;
            }

            // index now counts photos placed, so index % 4 == 0 marks the first cell of each page.
            index = 0;
            PdfPTable table = null;

            foreach (var photo in photoList)
            {
                // Photos 0, 4, 8… open a new page and table; from photo 4 on, the previous full
                // table is drawn first. With 6 photos, photo 0 opens page 1, photo 4 draws it and
                // opens page 2, and the last two are drawn after the loop.
                if (index % 4 == 0)
                {
                    if (index > 3)
                    {
                        // Draws every row with the table's top edge at y 644 and x centred on the
                        // page. It must run before NewPage, or the rows would land on the next
                        // page.
                        table.WriteSelectedRows(0, -1, PdfDocument.PageSize.Width / 2 - table.TotalWidth / 2, 644, Canvas);
                    }

                    NewPage();
                    table = new PdfPTable(2);
                    // Absolute placement needs a total width; two 225-point columns give 450
                    // points, which the x offset centres.
                    table.SetTotalWidth(new float[] { 225, 225 });
                    table.HorizontalAlignment = Element.ALIGN_CENTER;
                }

                var cell1 = new PdfPCell();

                // Bytes come from the photo file when it exists, otherwise from the application's
                // no_image.png resource.
                var imageStream = new MemoryStream();
                if (Utils.IsExistFile(photo.FilePath))
                {
                    using (FileStream fileStream = new FileStream(photo.FilePath, FileMode.Open, FileAccess.Read))
                    {
                        fileStream.CopyTo(imageStream);
                    }
                }
                else
                {
                    var resourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/RenriNix.Desktop;component/Resources/Images/no_image.png"));
                    if (resourceInfo != null)
                    {
                        using (Stream resourceStream = resourceInfo.Stream)
                        {
                            resourceStream.CopyTo(imageStream);
                        }
                    }
                }

                var image = iTextSharp.text.Image.GetInstance(imageStream.ToArray());
                // Keeps the aspect ratio within 220 × 220 points, leaving a margin in the
                // 225-point column.
                image.ScaleToFit(220, 220);

                cell1.AddElement(image);
                cell1.Border = 0;

                // Three label-value lines follow the image: the picture's file name, the metre
                // position and the comment text, each label in the bold font.
                var pCode = new Paragraph();
                pCode.Add(new Phrase("Resim : ", BoldFont));
                pCode.Add(new Phrase(photo.Code, NormalFont));

                cell1.AddElement(pCode);

                var pPosition = new Paragraph();
                pPosition.Add(new Phrase("Metre : ", BoldFont));
                pPosition.Add(new Phrase(photo.Position, NormalFont));

                cell1.AddElement(pPosition);

                var pObservation = new Paragraph();
                pObservation.Add(new Phrase("Yorum : ", BoldFont));
                pObservation.Add(new Phrase(photo.Observation, NormalFont));

                cell1.AddElement(pObservation);

                // Every photo cell is 273 points tall, so a page's two rows take 546 points
                // whatever the text length.
                cell1.FixedHeight = 273;
                cell1.HorizontalAlignment = Element.ALIGN_CENTER;
                cell1.VerticalAlignment = Element.ALIGN_TOP;

                table.AddCell(cell1);

                index++;
            }

            // Counts the blank cells that complete the last grid. 6 photos give (4 − 2) % 4 = 2,
            // while 8 give (4 − 0) % 4 = 0; the outer % 4 turns a full page's 4 into 0.
            var mod = (4 - photoList.Count % 4) % 4;
            // Draws the last table, which the loop never draws. && binds tighter than ||. An odd
            // photo count leaves a half-filled row not yet counted in Rows, so mod > 0 is tested
            // too. With no photos both tests are false and nothing is drawn.
            if (table != null && table.Rows.Any() || mod > 0)
            {
                // iText does not emit an unfinished row, so borderless blank cells of the same
                // height fill the grid to four.
                for (var i = 0; i < mod; i++)
                {
                    var cell1 = new PdfPCell();
                    cell1.Border = 0;
                    cell1.FixedHeight = 273;
                    table.AddCell(cell1);
                }

                table.WriteSelectedRows(0, -1, PdfDocument.PageSize.Width / 2 - table.TotalWidth / 2, 644, Canvas);
            }
        }

        /// <summary>
        /// Starts a page and stamps template page 3 at the origin with an identity transform (scale
        /// 1, no rotation, offset 0,0) as the background under the table. The stroke and fill
        /// colours apply to later drawing on this content.
        /// </summary>
        private void NewPage()
        {
            PdfDocument.NewPage();
            var importedPage = PdfDocumentWriter.GetImportedPage(TemplatePageReader, 3);
            PdfDocumentWriter.DirectContent.AddTemplate(importedPage, 1, 0, 0, 1, 0, 0);

            var cb = PdfDocumentWriter.DirectContent;
            cb.SetRgbColorStroke(203, 30, 123);
            cb.SetRgbColorFill(217, 217, 217);
        }

        /// <summary>
        /// One photo entry; Position is already formatted for display.
        /// </summary>
        private struct PhotoData
        {
            public string Code { get; set; }

            public string FilePath { get; set; }

            public string Observation { get; set; }

            public string Position { get; set; }
        }
    }
}
