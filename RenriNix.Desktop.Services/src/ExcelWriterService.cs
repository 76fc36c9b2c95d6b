/*
 * Builds two report workbooks with EPPlus for one project and a chosen list of canal ids. The
 * first method writes a summary sheet and the second writes a progress payment sheet. Both follow
 * the same path: build a file path in the project's report folder, then open or create that
 * workbook and replace the named sheet. They then set page layout, size columns through
 * GetTrueColumnWidth, draw the header and write one row per selected id in list order. Last, they
 * clear everything below the data, place the project logo, save, and open the file. The project
 * and the id list are set once by the constructor and only read afterwards, so either report can
 * be written any number of times, in any order.
 */
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace RenriNix.Desktop.Services
{
    /// <summary>
    /// Each instance is bound to one project and one id list for its whole life, and each write
    /// call reads both afresh.
    /// </summary>
    public class ExcelWriterService
    {
        private FileInfo ExcelFileStream { get; set; }

        /// <summary>
        /// Canal ids whose order sets the row order in both reports. An empty list gives a
        /// header-only sheet, and an id listed twice gives two identical rows.
        /// </summary>
        private List<int> SelectedCanals { get; set; }

        /// <summary>
        /// Source of the header fields, the logo path and the Canal collection that the ids are
        /// looked up in.
        /// </summary>
        private Project Project { get; set; }

        /// <summary>
        /// Both references are stored as given and the list is not copied, so changes the caller
        /// makes to it before a write call show up in that report.
        /// </summary>
        public ExcelWriterService(Project project, List<int> selectedCanals)
        {
            Project = project;
            SelectedCanals = selectedCanals;
        }

        /// <summary>
        /// Builds the imaging summary: a logo row, a title, project name, city, neighbourhood and
        /// date, a column header on row 5, and data rows from row 6 onward. Any exception stops the
        /// method and reaches the caller with the report's name, so the file may be neither saved
        /// nor opened.
        /// </summary>
        public void WriteProgress()
        {
           // Spaces in the project name become underscores, so a project named "Merkez Hat" writes
           // to "Merkez_Hat_Icmal_Raporu.xlsx" inside the folder returned for that project.
           string ExportPath = Path.Combine(Utils.GetProjectReportFolder(Project).FullName, string.Format("{0}_{1}.xlsx", Project.Name.Replace(" ", "_"), "Icmal_Raporu"));

            try
            {
                // EPPlus loads the workbook if the file already exists and starts an empty one
                // otherwise. Other sheets in an existing file are kept, and the package is
                // disposed only when the try block ends, after saving and opening.
                FileInfo file = new FileInfo(ExportPath);
                using ExcelPackage package = new ExcelPackage(file);

                // Adding a sheet whose name is already taken fails, so an earlier copy of this
                // report is removed first and the report is always rebuilt from scratch.
                if (package.Workbook.Worksheets.Any(s => s.Name == "Icmal Raporu")) { package.Workbook.Worksheets.Delete("Icmal Raporu"); }

                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Icmal Raporu");

                #region Style

                // The default height applies to every row not given an explicit height below,
                // which means all the data rows.
                worksheet.DefaultRowHeight = 13.5;
                // The range covers the sheet's full column and row limits, so every cell,
                // including ones filled later, uses Arial.
                worksheet.Cells["A1:XFD1048576"].Style.Font.Name = "Arial";
                // Landscape A4 with narrow margins (in inches) so that columns A to K fit across
                // one printed page.
                worksheet.PrinterSettings.PaperSize = ePaperSize.A4;
                worksheet.PrinterSettings.Orientation = eOrientation.Landscape;
                worksheet.PrinterSettings.TopMargin = 0.4M;
                worksheet.PrinterSettings.BottomMargin = 0.4M;
                worksheet.PrinterSettings.LeftMargin = 0.32M;
                worksheet.PrinterSettings.RightMargin = 0.32M;
                // Row 5 holds the column titles and is printed again at the top of each page when
                // the data runs over several pages.
                worksheet.PrinterSettings.RepeatRows = worksheet.Cells["5:5"];

                #endregion Style

                #region Header

                // Row 1 is one empty merged band across all report columns that the logo is drawn
                // over at the end. At 60 points it is 80 pixels tall at 96 pixels per inch, which
                // matches the logo height set later.
                worksheet.Cells["A1:K1"].Merge = true;
                worksheet.Row(1).Height = 60;

                // Each width is the value wanted in Excel's own column dialog, converted through
                // GetTrueColumnWidth. For example, 24.3 comes out as about 25.01 and 2.86 as about
                // 3.57.
                worksheet.Column(1).Width = GetTrueColumnWidth(2.86);
                worksheet.Column(2).Width = GetTrueColumnWidth(24.3);
                worksheet.Column(3).Width = GetTrueColumnWidth(4);
                worksheet.Column(4).Width = GetTrueColumnWidth(4.86);
                worksheet.Column(5).Width = GetTrueColumnWidth(7.3);
                worksheet.Column(6).Width = GetTrueColumnWidth(1.43);
                worksheet.Column(7).Width = GetTrueColumnWidth(5.71);
                worksheet.Column(8).Width = GetTrueColumnWidth(7.71);
                worksheet.Column(9).Width = GetTrueColumnWidth(8.57);
                worksheet.Column(10).Width = GetTrueColumnWidth(7);
                worksheet.Column(11).Width = GetTrueColumnWidth(9.3);

                // Row 2 is the report title, merged across the full width and centred with a box
                // border.
                worksheet.Row(2).Height = 18;
                ExcelRange cell = worksheet.Cells["A2:K2"];
                cell.Merge = true;
                cell.Value = "Görüntüleme Raporu";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 12;
                cell.Style.Font.Bold = true;

                worksheet.Row(3).Height = 17.25;
                cell = worksheet.Cells["A3:C3"];
                cell.Merge = true;
                cell.Value = "Projenin Adı :";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["D3:F3"];
                cell.Merge = true;
                cell.Value = "Şehir :";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["G3:I3"];
                cell.Merge = true;
                cell.Value = "Mahalle :";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["J3:K3"];
                cell.Merge = true;
                cell.Value = "Tarih :";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                // A null City on the project makes the City.Name read throw here, and the catch
                // below reports that as a failed report.
                worksheet.Row(4).Height = 17.25;
                cell = worksheet.Cells["A4:C4"];
                cell.Merge = true;
                cell.Value = Project.Name;
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;

                cell = worksheet.Cells["D4:F4"];
                cell.Merge = true;
                cell.Value = Project.City.Name;
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;

                cell = worksheet.Cells["G4:I4"];
                cell.Merge = true;
                cell.Value = Project.Neighborhood;
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;

                cell = worksheet.Cells["J4:K4"];
                cell.Merge = true;
                // The day and month are zero-padded and the year takes at least three digits, so a
                // date in a four-digit year prints in full, for example 05.03.2024.
                cell.Value = DateTime.Now.ToString("dd.MM.yyy");
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;


                // Row 5 is the column header. Its merged spans (B–D, F–G) must match the merges
                // made per data row in the loop below, or values would fall outside the merged
                // boxes.
                cell = worksheet.Cells["A5"];
                cell.Value = "No";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 12;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["B5:D5"];
                cell.Merge = true;
                cell.Value = "Cadde/Sokak";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["E5"];
                cell.Value = "Giriş Baca";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["F5:G5"];
                cell.Merge = true;
                cell.Value = "Çıkış Baca";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["H5"];
                cell.Merge = true;
                cell.Value = "Çap/Kesit";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["I5"];
                cell.Merge = true;
                cell.Value = "L(m) ?";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["J5"];
                cell.Merge = true;
                cell.Value = "L(m)";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                cell = worksheet.Cells["K5"];
                cell.Merge = true;
                cell.Value = "Tarih";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 8;
                cell.Style.Font.Bold = true;

                // A thin grid, font size 7 and centred alignment are laid on the first thousand
                // rows. Because the range starts at row 5, it also overwrites the font sizes and
                // left alignment just given to the header cells, while their bold setting stays.
                cell = worksheet.Cells["A5:K1000"];
                cell.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                cell.Style.Font.Size = 7;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                #endregion

                #region Content

                // i counts written rows. The sheet row is i + 6 because data starts under the
                // header on row 5, and the No column shows i + 1, so the first id lands on row 6
                // numbered 1.
                int i = 0;
                foreach (int item in SelectedCanals)
                {
                    // Returns null when no canal in the project has this id. The property reads
                    // that follow then throw, and the catch turns that into the report failure
                    // message.
                    Canal canal = Project.Canal.FirstOrDefault(s => s.Id == item);

                    // After the loop, i equals the number of ids, which the clearing step below
                    // uses to find the first empty row.
                    int rowIndex = i + 6;

                    worksheet.Cells["A" + rowIndex.ToString()].Value = (i + 1).ToString();
                    // The street spans B–D and the exit manhole spans F–G, mirroring the header
                    // merges.
                    worksheet.Cells["B" + rowIndex.ToString() + ":D" + rowIndex.ToString()].Merge = true;
                    worksheet.Cells["B" + rowIndex.ToString() + ":D" + rowIndex.ToString()].Value = canal.Street;
                    worksheet.Cells["E" + rowIndex.ToString()].Value = canal.EntryFlue;
                    worksheet.Cells["F" + rowIndex.ToString() + ":G" + rowIndex.ToString()].Merge = true;
                    worksheet.Cells["F" + rowIndex.ToString() + ":G" + rowIndex.ToString()].Value = canal.ExitFlue;
                    worksheet.Cells["H" + rowIndex.ToString()].Value = canal.DuctDiameter;
                    worksheet.Cells["I" + rowIndex.ToString()].Value = canal.Meter.ToString("N");
                    worksheet.Cells["J" + rowIndex.ToString()].Value = canal.Meter.ToString("N");
                    // Uses the same day.month.year pattern as the header date.
                    worksheet.Cells["K" + rowIndex.ToString()].Value = canal.Date.ToString("dd.MM.yyy");

                    i++;
                }

                // Removing unnecessary border lines
                cell = worksheet.Cells["C6:C110"];
                // Between rows 6 and 110 the vertical lines inside the merged B–D and F–G spans
                // are removed, so each merged value reads as a single box. C loses both sides, B
                // its right and D its left, and F loses both sides and G its left.
                cell.Style.Border.Left.Style = ExcelBorderStyle.None;
                cell.Style.Border.Right.Style = ExcelBorderStyle.None;

                worksheet.Cells["B6:B110"].Style.Border.Right.Style = ExcelBorderStyle.None;
                worksheet.Cells["D6:D110"].Style.Border.Left.Style = ExcelBorderStyle.None;

                cell = worksheet.Cells["F6:F110"];
                cell.Style.Border.Left.Style = ExcelBorderStyle.None;
                cell.Style.Border.Right.Style = ExcelBorderStyle.None;

                worksheet.Cells["G6:G110"].Style.Border.Left.Style = ExcelBorderStyle.None;

                #endregion Content

                // Clearing Empty Rows
                worksheet.Cells[$"A{i + 6}:XFD1048576"].Clear();

                // The rows from the first unused data row downward have just been cleared of
                // values and formatting, which trims the thousand-row grid to the rows actually
                // filled. The logo is a drawing rather than a cell, so it is added afterwards and
                // only when the project has a logo path that exists on disk.
                if (!string.IsNullOrEmpty(Project.ImgPath))
                {
                    if (File.Exists(Project.ImgPath))
                    {
                        // The image is disposed when this block ends, once EPPlus has taken it
                        // into the sheet's drawings.
                        using (Image logo = Image.FromFile(Project.ImgPath))
                        {
                            if (logo != null)
                            {
                                // The drawing name only has to be unique within the sheet. The
                                // sheet was just created, so no other drawing exists yet.
                                ExcelPicture excelLogo = worksheet.Drawings.AddPicture("logo", logo);
                                // Pinned to the top-left corner of cell A1, over the merged band
                                // of row 1.
                                excelLogo.SetPosition(0, 0);
                                // 636 by 80 pixels. The height equals the 60-point height of row 1
                                // at 96 pixels per inch, so the logo fills that row without
                                // spilling into the title.
                                excelLogo.SetSize(636, 80);
                            }
                        }
                    }
                }


                package.Save();

                // The path of the saved workbook is handed to the operating system to open. If
                // this fails, the file is already written, but the caller still gets the failure
                // message.
                System.Diagnostics.Process.Start(ExportPath);
            }
            catch (Exception e)
            {
                // Every failure, from a missing canal to a locked file, is rethrown as one
                // exception whose message adds the original text after the report's own prefix.
                // The original exception is kept as InnerException for detail.
                throw new Exception("İcmal raporu oluşturulamadı: " + e.Message, e);
            }
        }

        /// <summary>
        /// Builds the progress payment sheet. It has a logo row, the company name, the payment and
        /// record numbers, a two-row column header on rows 5 and 6, and data from row 7. The file
        /// naming, sheet replacement and reported failure work the same way as in WriteProgress.
        /// </summary>
        public void WriteOverview()
        {
            // Uses the same naming rule as the summary with a different suffix, so both reports
            // for a project sit side by side in one folder as separate files.
            string ExportPath = Path.Combine(Utils.GetProjectReportFolder(Project).FullName, string.Format("{0}_{1}.xlsx", Project.Name.Replace(" ", "_"), "Hak_Edis_Raporu"));

            try
            {
                FileInfo file = new FileInfo(ExportPath);
                using ExcelPackage package = new ExcelPackage(file);

                // Same replace-on-rewrite rule as the summary, applied to this report's own sheet
                // name.
                if (package.Workbook.Worksheets.Any(s => s.Name == "Hak Edis Raporu")) { package.Workbook.Worksheets.Delete("Hak Edis Raporu"); }

                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Hak Edis Raporu");

                #region Style
                
                // This sheet uses taller default rows than the summary, and the data rows take
                // this height as well.
                worksheet.DefaultRowHeight = 18.5;
                worksheet.Cells["A1:XFD1048576"].Style.Font.Name = "Arial";
                worksheet.PrinterSettings.PaperSize = ePaperSize.A4;
                worksheet.PrinterSettings.Orientation = eOrientation.Landscape;
                worksheet.PrinterSettings.TopMargin = 0.4M;
                worksheet.PrinterSettings.BottomMargin = 0.4M;
                worksheet.PrinterSettings.LeftMargin = 0.32M;
                worksheet.PrinterSettings.RightMargin = 0.32M;
                // The column header here takes two rows, 5 and 6, so both are repeated on every
                // printed page.
                worksheet.PrinterSettings.RepeatRows = worksheet.Cells["5:6"];

                #endregion Style

                #region Header

                // The logo band spans A–N. At 130 points it is about 173 pixels tall at 96 pixels
                // per inch, which is the logo height used at the end.
                worksheet.Cells["A1:N1"].Merge = true;
                worksheet.Row(1).Height = 130;

                // Fourteen columns, each converted like the summary's. For example, 19 becomes
                // about 19.71, and a width of 4 becomes about 4.71.
                worksheet.Column(1).Width = GetTrueColumnWidth(3.7);
                worksheet.Column(2).Width = GetTrueColumnWidth(6.15);
                worksheet.Column(3).Width = GetTrueColumnWidth(4.3);
                worksheet.Column(4).Width = GetTrueColumnWidth(7.7);
                worksheet.Column(5).Width = GetTrueColumnWidth(10.3);
                worksheet.Column(6).Width = GetTrueColumnWidth(19);
                worksheet.Column(7).Width = GetTrueColumnWidth(18.95);
                worksheet.Column(8).Width = GetTrueColumnWidth(7.7);
                worksheet.Column(9).Width = GetTrueColumnWidth(8);
                worksheet.Column(10).Width = GetTrueColumnWidth(4.45);
                worksheet.Column(11).Width = GetTrueColumnWidth(4);
                worksheet.Column(12).Width = GetTrueColumnWidth(8.45);
                worksheet.Column(13).Width = GetTrueColumnWidth(9.15);
                worksheet.Column(14).Width = GetTrueColumnWidth(15.15);

                // A project without company details still gets a header, built from a default
                // CompanyInfo, so the name cell below never reads from null.
                CompanyInfo companyInfo = Project.CompanyInfo ?? new CompanyInfo();


                // Row 2 shows the company name in large bold type across the full width.
                worksheet.Row(2).Height = 54;
                ExcelRange cell = worksheet.Cells["A2:N2"];
                cell.Merge = true;
                cell.Value = companyInfo.Name;
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 18;
                cell.Style.Font.Bold = true;

                // The empty A3:G3 box sits beside the payment and record number rows, so that area
                // is framed but left blank.
                worksheet.Row(3).Height = 15;
                cell = worksheet.Cells["A3:G3"];
                cell.Merge = true;
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                // The payment and record numbers (rows 3 and 4, column M) are written as the fixed
                // text "1" and are not taken from the project.
                cell = worksheet.Cells["H3:L3"];
                cell.Merge = true;
                cell.Value = "HAKEDİŞ NO";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                cell = worksheet.Cells["M3"];
                cell.Value = "1";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                // N3 and N4 are merged into one empty framed box at the right of the two number
                // rows.
                cell = worksheet.Cells["N3:N4"];
                cell.Merge = true;
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                worksheet.Row(4).Height = 15;
                cell = worksheet.Cells["A4:C4"];
                cell.Merge = true;
                cell.Value = "TUTANAK TARİHİ";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                cell = worksheet.Cells["D4:G4"];
                cell.Merge = true;
                // The record date is the day the report is generated, not a canal date.
                cell.Value = DateTime.Now.ToString("dd.MM.yyy");
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                cell = worksheet.Cells["H4:L4"];
                cell.Merge = true;
                cell.Value = "TUTANAK NO";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                cell = worksheet.Cells["M4"];
                cell.Value = "1";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Size = 10;

                // Each header column is a pair of cells, one on row 5 and one on row 6. The top
                // cell drops its bottom border and the bottom cell drops its top border, so each
                // pair reads as one box holding two lines of text. Any new column should follow
                // the same pattern.
                worksheet.Row(5).Height = 18;
                worksheet.Row(6).Height = 15;
                cell = worksheet.Cells["A5"];
                cell.Value = "Sıra";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["A6"];
                cell.Value = "No";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["B5"];
                cell.Value = "Hakediş ";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["B6"];
                cell.Value = "No";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["C5"];
                cell.Value = "DVD";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["C6"];
                cell.Value = "No";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["D5"];
                cell.Value = "Tarih";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["D6"];
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["E5"];
                cell.Value = "İlçe";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["E6"];
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["F5"];
                cell.Value = "Mahalle";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["F6"];
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["G5"];
                cell.Value = "Sokak/Cadde";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["G6"];
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["H5"];
                cell.Value = "Giriş Bacası";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["H6"];
                cell.Value = "(1)";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["I5"];
                cell.Value = "Çıkış Bacası";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["I6"];
                cell.Value = "(2)";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["J5"];
                cell.Value = "HAT";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["J6"];
                cell.Value = "ÇAPI";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["K5"];
                cell.Value = "AKIŞ";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["K6"];
                cell.Value = "YÖNÜ";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["L5"];
                cell.Value = "TEMİZLİK";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["L6"];
                cell.Value = "METRAJI (mt)";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["M5"];
                cell.Value = "KAMERA";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["M6"];
                cell.Value = "METRAJI (mt)";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["N5"];
                cell.Merge = true;
                cell.Value = "AÇIKLAMA";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                cell = worksheet.Cells["N6"];
                cell.Value = "";
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                cell.Style.Border.Top.Style = ExcelBorderStyle.None;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                cell.Style.Font.Bold = true;
                cell.Style.Font.Size = 7;

                // Unlike the summary, the grid starts at row 7, below both header rows, so the
                // header cells keep the bold, size 7, centred styling given above.
                cell = worksheet.Cells["A7:N1000"];
                cell.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                cell.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                cell.Style.Font.Size = 7;
                cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                #endregion

                #region Content

                // Data starts at row 7 because the header uses rows 5 and 6. The first id goes to
                // row 7 numbered 1, the second to row 8 numbered 2, and so on.
                int i = 0;
                foreach (int item in SelectedCanals)
                {
                    // A missing id gives null here, and the reads below then throw into the catch,
                    // just as in the summary.
                    Canal canal = Project.Canal.FirstOrDefault(s => s.Id == item);
                    int rowIndex = i + 7;

                    worksheet.Cells["A" + rowIndex.ToString()].Value = (i + 1).ToString();
                    // The payment number and DVD number columns hold the fixed text "1" on every
                    // row.
                    worksheet.Cells["B" + rowIndex.ToString()].Value = "1";
                    worksheet.Cells["C" + rowIndex.ToString()].Value = "1";
                    worksheet.Cells["D" + rowIndex.ToString()].Value = canal.Date.ToString("dd.MM.yyy");
                    // District and neighbourhood come from the project, so every row repeats the
                    // same two values. A null District makes this line throw.
                    worksheet.Cells["E" + rowIndex.ToString()].Value = Project.District.Name;
                    worksheet.Cells["F" + rowIndex.ToString()].Value = Project.Neighborhood;
                    worksheet.Cells["G" + rowIndex.ToString()].Value = canal.Street;
                    worksheet.Cells["H" + rowIndex.ToString()].Value = canal.EntryFlue;
                    worksheet.Cells["I" + rowIndex.ToString()].Value = canal.ExitFlue;
                    worksheet.Cells["J" + rowIndex.ToString()].Value = canal.DuctDiameter;
                    // Only the exact string "AY" becomes "Y". Any other value, including null or a
                    // different case, becomes "T".
                    worksheet.Cells["K" + rowIndex.ToString()].Value = (canal.FlowDirection == "AY") ? "Y": "T";
                    // The same metre value, formatted as culture-dependent text, fills both the
                    // cleaning and camera length columns.
                    worksheet.Cells["L" + rowIndex.ToString()].Value = canal.Meter.ToString("N");
                    worksheet.Cells["M" + rowIndex.ToString()].Value = canal.Meter.ToString("N");

                    i++;
                }

                #endregion Content

                // Clearing All Rows Below
                worksheet.Cells[$"A{i + 7}:XFD1048576"].Clear();

                // As in the summary, rows from the first unused data row down have just been
                // cleared. The logo is added only for an existing file path, and as a drawing it
                // is untouched by that clear.
                if (!string.IsNullOrEmpty(Project.ImgPath))
                {
                    if (File.Exists(Project.ImgPath))
                    {
                        using (Image logo = Image.FromFile(Project.ImgPath))
                        {
                            if (logo != null)
                            {
                                ExcelPicture excelLogo = worksheet.Drawings.AddPicture("logo", logo);
                                excelLogo.SetPosition(0, 0);
                                // 958 by 173 pixels, sized to cover the 130-point first row across
                                // columns A to N.
                                excelLogo.SetSize(958, 173);
                            }
                        }
                    }
                }

                package.Save();

                // The workbook is saved before this call, so a failure to open it still leaves the
                // file on disk.
                System.Diagnostics.Process.Start(ExportPath);
            }
            catch (Exception e)
            {
                // Wraps any failure with this report's own prefix and keeps the original as the
                // inner exception.
                throw new Exception("Hakediş raporu oluşturulamadı: " + e.Message, e);
            }
        }

        /// <summary>
        /// Adjusts a requested column width so that the resulting column in MS Excel takes
        /// into account the max digit pixel width.
        /// </summary>
        /// <param name="dblWidth"></param>
        /// <returns></returns>
        public double GetTrueColumnWidth(double dblWidth)
        {
            // The result is the requested width plus a correction that is a whole multiple of 1/7
            // (for widths of 1 or more) or 1/12 (below 1). Math.Round here uses its default
            // round-half-to-even rule, which matters on exact halves. For example, 5 × 0.5 = 2.5
            // rounds to 2.
            double dblNumerator = 1.0;
            // For widths of at least 1, 7 × width rounds to 7 or more, so the numerator is always
            // at least 2/7 and positive. Tracing 24.3: 7 × 24.3 = 170.1 rounds to 170, and (170 −
            // 5) / 7 = 23.571…, which rounds to 23.57.
            if (dblWidth >= 1)
                dblNumerator = Math.Round((Math.Round(7.0 * (dblWidth - 0), 0) - 5) / 7.0, 2);
            else
                dblNumerator = Math.Round((Math.Round(12.0 * (dblWidth - 0), 0) - Math.Round(5.0 * dblWidth, 0)) / 12.0, 2);

            // The fraction is what the numerator left out of the request. For 24.3 that is 24.3 −
            // 23.57 = 0.73, and for 0.5 it is 0.5 − 0.33 = 0.17.
            double dblFraction = dblWidth - dblNumerator;
            double dblColWidth = 0.0;
            // The fraction is snapped to sevenths or twelfths. For 24.3, 7 × 0.73 = 5.11 rounds to
            // 5, giving 5/7 ≈ 0.714 and a result of about 25.014. For 0.5, 12 × 0.17 = 2.04 rounds
            // to 2, giving 2/12 ≈ 0.167 and a result of about 0.667.
            if (dblWidth >= 1)
                dblColWidth = Math.Round(7.0 * dblFraction - 0, 0) / 7.0;
            else
                dblColWidth = Math.Round(12.0 * dblFraction - 0, 0) / 12.0 + 0;

            // Only inputs below 1 can give a numerator of zero or less. Zero, negative widths and
            // very small ones such as 0.04 (where 12 × 0.04 and 5 × 0.04 both round to 0) return 0
            // rather than a corrected width.
            if (dblNumerator > 0)
                return dblWidth + dblColWidth;
            else
                return 0;
        }
    }
}
