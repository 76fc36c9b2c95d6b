/*
 * Builds one PDF report per selected canal of a project and opens each with the system's default
 * handler, and builds a standalone slope-chart PDF on request. Write names each file from a
 * running section number and the canal's entry and exit labels, attaches an iTextSharp writer to a
 * new A4 document, maps the canal's detail rows to ObservationPipeLineData, then adds in order the
 * project information page, the observation pages, the photo pages and, with more than two sensor
 * readings, the chart. PdfWriterEvents stamps a watermark on each page in demo mode. PdfFileStream
 * and Data hold the current canal's stream and items and are replaced per canal.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.Services.Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using iTextSharpDoc = iTextSharp.text.Document;
using iTextSharpPdf = iTextSharp.text.pdf;

namespace RenriNix.Desktop.Services
{
    public class PdfWriterService : IPdfWriterService
    {
        private readonly ICanalService _canalService;

        /// <summary>
        /// Reassigned for each canal and in ShowSlopeChart; it is the stream of the file being
        /// written.
        /// </summary>
        private FileStream PdfFileStream { get; set; }

        private List<ObservationPipeLineData> Data { get; set; }

        private List<int> SelectedCanals { get; set; }

        private Project Project { get; set; }

        /// <summary>
        /// Set by the first chart opened; while it is non-null ShowSlopeChart draws nothing more.
        /// </summary>
        private Process SlopeChartProcess { get; set; }


        public PdfWriterService(Project project, List<int> selectedCanals, ICanalService canalService)
        {
            Project = project;
            SelectedCanals = selectedCanals;
            _canalService = canalService;
        }

        public void Write()
        {
            // Counts only canals whose file was written; a skipped canal does not use up a number.
            int sectionNo = 1;

            foreach (var canal in Project.Canal.Where(s => SelectedCanals.Contains(s.Id)))
            {
                // The canal is linked to its project before the folder lookup and before the
                // writers receive it.
                canal.Project = Project;

                // Example: section 3, entry "K1", exit "K2" gives "0003_K1_K2.pdf".
                var outputPath = System.IO.Path.Combine(Utils.GetCanalFolder(Project, canal).FullName, string.Format("{2:D4}_{0}_{1}.pdf", canal.EntryFlue, canal.ExitFlue, sectionNo));
                FileInfo outputFile = new FileInfo(outputPath);

                if (!outputFile.Directory.Exists)
                {
                    Directory.CreateDirectory(outputFile.Directory.FullName);
                }

                try
                {
                    // A file that cannot be opened for writing skips this canal without any
                    // message.
                    PdfFileStream = new FileStream(outputPath, FileMode.Create);
                }
                catch (System.Exception)
                {
                    continue;
                }

                iTextSharpDoc document = new iTextSharpDoc(iTextSharp.text.PageSize.A4);
                iTextSharpPdf.PdfWriter writer = null;

                // Up to ten tries to attach the writer; if every try fails the whole run stops,
                // not just this canal, and the file stream opened for it is closed.
                for (int j = 0; j < 10; j++)
                {
                    try
                    {
                        writer = iTextSharpPdf.PdfWriter.GetInstance(document, PdfFileStream);

                        break;
                    }
                    catch (System.Exception)
                    {
                    }
                }

                if (writer == null)
                {
                    PdfFileStream.Close();
                    return;
                }


                try
                {
                    document.Open();

                    // The watermark handler is attached after Open and before any content is
                    // added.
                    if (Utils.IsDemo)
                    {
                        PdfWriterEvents waterMarkEvents = new PdfWriterEvents("DEMO");
                        writer.PageEvent = waterMarkEvents;
                    }

                    // Description and Description2 are joined by a line break; a missing Position
                    // becomes 0, which the scaler places at the page top.
                    Data = canal.CanalDetail.Select(s => new ObservationPipeLineData
                    {
                        SectionNo = sectionNo,
                        Id = s.Id,
                        Code = s.Atv,
                        Desc = string.Format("{1}{0}{2}", Environment.NewLine, s.Description, s.Description2),
                        Position = s.Position.GetValueOrDefault(),
                        Picture1 = s.Picture1,
                        Picture2 = s.Picture2
                    }).ToList();

                    var infoPdfWriter = new PdfProjectInfoWriter();
                    // The reader returned here is also handed to ObservationPipeLineWriter, which
                    // draws its page 2 behind each observation page.
                    var reader = infoPdfWriter.Write(canal);
                    // The filled project information page comes first.
                    writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, 1), 0, 0);

                    // Fixed layout: 400-point pipe per page, 10-point font, 0.75 line width,
                    // 115-point bottom margin. It throws when the canal has fewer than two
                    // details.
                    var observationWriter = new ObservationPipeLineWriter(document, reader, writer, canal, Data, 400, 10, 0.75, 115);
                    observationWriter.Write();

                    var observationPhotoWriter = new PdfObservationPhotoWriter(document, reader, writer, canal, Data, 10);
                    observationPhotoWriter.Write();

                    // Readings are fetched and stored on the canal; the chart is added only when
                    // there are more than two.
                    var sensorData = _canalService.GetCanalSensorData(canal);
                    canal.SensorData = sensorData;

                    if (canal.SensorData.Count > 2)
                    {
                        var chartWriter = new PdfChartWriter(document, writer, canal);
                        chartWriter.Write();
                    }

                    // Only after Close succeeds is the file opened and the section number
                    // advanced.
                    document.Close();
                }
                catch
                {
                    // A section that fails leaves the document unfinished; its file stream is
                    // closed, so the partial file is not held open.
                    PdfFileStream.Close();
                    throw;
                }

                // Starting a file path opens it with the application associated with PDF files.
                Process.Start(outputPath);

                sectionNo++;
            }
        }

        public void ShowSlopeChart(Project project, Canal canal)
        {
            // The chart reads the canal's stored readings and its project, which the project's
            // canal list does not load; as in Write.
            if (canal != null)
            {
                canal.Project = project;
                canal.SensorData = _canalService.GetCanalSensorData(canal);
            }

            if (canal != null && canal.SensorData.Count > 2 && SlopeChartProcess == null)
            {
                // Path.GetTempFileName returns a rooted path and creates an empty file there, so
                // Path.Combine returns that path unchanged and the chart is written beside it with
                // ".pdf" appended, not in the canal folder.
                var outputPath = System.IO.Path.Combine(Utils.GetCanalFolder(project, canal).FullName, string.Format("{0}.pdf", System.IO.Path.GetTempFileName()));

                try
                {
                    PdfFileStream = new FileStream(outputPath, FileMode.Create);
                }
                catch (System.Exception ex)
                {
                    // The open failure is rethrown wrapped in a new exception, with the original
                    // kept as inner exception.
                    throw new System.Exception("Dosya oluşturulamadı. Kullanımda olabilir.", ex);
                }

                iTextSharpDoc document = new iTextSharpDoc(iTextSharp.text.PageSize.A4);
                // Unlike Write, attaching the writer is tried once.
                iTextSharpPdf.PdfWriter writer = iTextSharpPdf.PdfWriter.GetInstance(document, PdfFileStream);

                document.Open();

                var chartWriter = new PdfChartWriter(document, writer, canal);
                chartWriter.Write();

                document.Close();

                // Keeping the started process blocks later charts for the life of this service.
                SlopeChartProcess = Process.Start(outputPath);
            }
        }


        /// <summary>
        /// Page event handler that draws a large diagonal text behind each page's content; only
        /// OnStartPage does work, and the other handlers are empty to meet IPdfPageEvent.
        /// </summary>
        private class PdfWriterEvents : iTextSharpPdf.IPdfPageEvent
        {
            private string watermarkText = string.Empty;

            public PdfWriterEvents(string watermark)
            {
                watermarkText = watermark;
            }

            public void OnOpenDocument(iTextSharpPdf.PdfWriter writer, iTextSharpDoc document)
            {

            }

            public void OnCloseDocument(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document)
            {

            }

            public void OnStartPage(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document)
            {
                float fontSize = 80f;
                float xPosition = 300f;
                float yPosition = 400f;
                float angle = 45f;
                try
                {
                    iTextSharpPdf.PdfContentByte waterMarkContent;

                    iTextSharpPdf.BaseFont baseFont = iTextSharpPdf.BaseFont.CreateFont(iTextSharpPdf.BaseFont.HELVETICA, iTextSharpPdf.BaseFont.CP1252, true);

                    // DirectContentUnder is drawn beneath the page's regular content, so the
                    // watermark does not cover the report.
                    waterMarkContent = writer.DirectContentUnder;
                    waterMarkContent.BeginText();
                    waterMarkContent.SetColorFill(BaseColor.LightGray);
                    waterMarkContent.SetFontAndSize(baseFont, fontSize);
                    // Centered at (300, 400), rotated 45 degrees, 80 points, light gray.
                    waterMarkContent.ShowTextAligned(iTextSharpPdf.PdfContentByte.ALIGN_CENTER, watermarkText, xPosition, yPosition, angle);
                    waterMarkContent.EndText();
                }
                catch (System.Exception ex)
                {
                    // A failure is only written to standard error and page generation continues.
                    Console.Error.WriteLine(ex.Message);
                }
            }

            public void OnEndPage(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document)
            {

            }

            public void OnParagraph(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition)
            {

            }

            public void OnParagraphEnd(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition)
            {

            }

            public void OnChapter(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition, Paragraph title)
            {

            }

            public void OnChapterEnd(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition)
            {

            }

            public void OnSection(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition, int depth, Paragraph title)
            {

            }

            public void OnSectionEnd(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, float paragraphPosition)
            {

            }

            public void OnGenericTag(iTextSharpPdf.PdfWriter writer, iTextSharp.text.Document document, iTextSharp.text.Rectangle rect, string text)
            {

            }
        }
    }
}
