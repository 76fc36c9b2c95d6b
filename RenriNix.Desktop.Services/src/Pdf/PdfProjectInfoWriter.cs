/*
 * Fills the embedded three-page project information template with a canal's data and returns the
 * result as a new PdfReader. Text is stamped over each template page at fixed coordinates. Page 1
 * holds project, customer, company and operator details. Pages 2 and 3 repeat the same canal
 * header at different heights, and page 2 also gets the project image. Missing customer, company
 * or operator records are replaced by newly built objects so their properties can still be read.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.Services.Pdf;
using RenriNix.Desktop.Services.Properties;
using System;
using System.IO;

namespace RenriNix.Desktop.Services.Pdf
{
    public class PdfProjectInfoWriter
    {
        /// <summary>
        /// Holds no state; each Write call builds its own reader, stamper and fonts.
        /// </summary>
        public PdfProjectInfoWriter()
        {
        }

        /// <summary>
        /// canal.Project and project.City are dereferenced without checks, so both must be
        /// non-null.
        /// </summary>
        public iTextSharp.text.pdf.PdfReader Write(Canal canal)
        {
            // A fresh reader over the template bytes each call means stamping never alters the
            // embedded resource.
            var reader = new iTextSharp.text.pdf.PdfReader(new MemoryStream(Resources.Proje_Bilgisi));
            var memoryStream = new MemoryStream();

            // The stamper writes the template plus all over-content into memoryStream once it is
            // closed.
            var stamper = new iTextSharp.text.pdf.PdfStamper(reader, memoryStream);

            var normalStream = new MemoryStream(Resources.GOTHIC);
            var boldStream = new MemoryStream(Resources.GOTHICB);

            // Same fonts and colour as the photo pages, fixed at 10 points; bold differs only by
            // font file.
            var normalFont = BaseFont.CreateFont("GOTHIC.TTF", "Cp1254", true, true, normalStream.ToArray(), null);
            var boldFont = BaseFont.CreateFont("GOTHICB.TTF", "Cp1254", true, true, boldStream.ToArray(), null);

            var normalFontData = new iTextSharp.text.Font(normalFont, 10, Font.NORMAL, new BaseColor(65, 138, 179));
            var boldFontData = new iTextSharp.text.Font(boldFont, 10, Font.NORMAL, new BaseColor(65, 138, 179));

            //pdf -1
            PdfContentByte cb = stamper.GetOverContent(1);

            var project = canal.Project;

            // A project may lack any of these records; a new empty object keeps the field reads
            // below from failing.
            var customerInfo = canal.Project.CustomerInfo ?? new CustomerInfo();
            var companyInfo = canal.Project.CompanyInfo ?? new CompanyInfo();
            var operatorInfo = canal.Project.OperatorInfo ?? new OperatorInfo();

            //Rapor
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.Name, normalFontData), 130, 730, 0); //Hizmet Verilen Alan
            // ShowTextAligned places one unwrapped line with its left edge at (x, y) from the
            // page's bottom-left corner, so long values run past their box instead of wrapping.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.City.Name, normalFontData), 300, 730, 0); //Şehir
            // "dd.MM.yyy" pads day and month to two digits and prints a four-digit year in full,
            // as "yyyy" would.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.Date.ToString("dd.MM.yyy"), normalFontData), 440, 730, 0);  //Tarih

            //Proje Bilgileri, Firma ve Yetkili Bilgileri
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Employer, normalFontData), 200, 676, 0);
            // Customer fields run down from y 676 in 18-point steps, one field per form line, all
            // at x 200.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Name, normalFontData), 200, 658, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Company, normalFontData), 200, 640, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Competent, normalFontData), 200, 622, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.TaxOffice, normalFontData), 200, 604, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.TaxNumber, normalFontData), 200, 586, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Address, normalFontData), 200, 568, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.City, normalFontData), 200, 550, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Country, normalFontData), 200, 532, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.PhoneNumber, normalFontData), 200, 514, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.FaxNumber, normalFontData), 200, 496, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.GsmNumber, normalFontData), 200, 478, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Email, normalFontData), 200, 460, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(customerInfo.Web, normalFontData), 200, 442, 0);

            // Company fields use the same x and 18-point step, starting 36 points below the last
            // customer line at 442.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Name, normalFontData), 200, 406, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Company, normalFontData), 200, 388, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Competent, normalFontData), 200, 370, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.TaxOffice, normalFontData), 200, 352, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.TaxNumber, normalFontData), 200, 334, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Address, normalFontData), 200, 316, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.City, normalFontData), 200, 298, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Country, normalFontData), 200, 280, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.PhoneNumber, normalFontData), 200, 262, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.FaxNumber, normalFontData), 200, 244, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.GsmNumber, normalFontData), 200, 226, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Email, normalFontData), 200, 208, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(companyInfo.Web, normalFontData), 200, 190, 0);

            // Operator fields follow at the same step from y 154.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.Name, normalFontData), 200, 154, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.Surname, normalFontData), 200, 136, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.VehiclePlate, normalFontData), 200, 118, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.Camera, normalFontData), 200, 100, 0);

            // Switches to page 2's over-content, which sits above the template's own drawing.
            cb = stamper.GetOverContent(2);

            // The image is optional. Any failure opening or decoding it is swallowed, so a bad
            // path only leaves the image area empty and the rest of page 2 is still stamped.
            if (!string.IsNullOrEmpty(canal.Project.ImgPath))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(canal.Project.ImgPath, FileMode.Open, FileAccess.Read))
                    {
                        var imageStream = new MemoryStream();
                        fileStream.CopyTo(imageStream);

                        var image = iTextSharp.text.Image.GetInstance(imageStream.ToArray());
                        // Fits inside a 550 × 61 point band with the aspect ratio kept, then is
                        // centred horizontally with its bottom edge 136 points below the page top.
                        image.ScaleToFit(550, 61);
                        image.SetAbsolutePosition(stamper.GetOverContent(2).PdfDocument.PageSize.Width / 2 - image.ScaledWidth / 2, stamper.GetOverContent(2).PdfDocument.PageSize.Height - 136);
                        stamper.GetOverContent(2).AddImage(image);
                    }
                }
                catch (Exception) { }
            }

            // The page 2 header has the bold project name centred at x 300, then canal rows at y
            // 645, 623, 604 and 587.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, new Phrase(project.Name, boldFontData), 300, 680, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase($"{operatorInfo.Name} {operatorInfo.Surname}", normalFontData), 73, 645, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.Camera, normalFontData), 149, 645, 0);
            // Zero-padded to eight digits, so id 42 prints as 00000042; longer ids print
            // unchanged.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Id.ToString().PadLeft(8, '0'), normalFontData), 222, 645, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ImagingReason, normalFontData), 298, 645, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Weather, normalFontData), 373, 645, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Date.ToString("dd.MM.yyy"), normalFontData), 447, 645, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Street, normalFontData), 152, 623, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.EntryFlue, normalFontData), 330, 623, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.DuctDiameter, normalFontData), 457, 623, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.Neighborhood, normalFontData), 152, 604, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ExitFlue, normalFontData), 330, 604, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.DuctType, normalFontData), 457, 604, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.City.Name, normalFontData), 152, 587, 0);
            // "N" formatting follows the current culture, giving group separators and two
            // decimals.
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Meter.ToString("N"), normalFontData), 330, 587, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ControlType, normalFontData), 457, 587, 0);

            // Page 3 repeats page 2's header 66 to 68 points higher, with x positions up to three
            // points further right, and without the project image.
            cb = stamper.GetOverContent(3);

            ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, new Phrase(project.Name, boldFontData), 300, 745, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase($"{operatorInfo.Name} {operatorInfo.Surname}", normalFontData), 74, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(operatorInfo.Camera, normalFontData), 150, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Id.ToString().PadLeft(8, '0'), normalFontData), 225, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ImagingReason, normalFontData), 300, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Weather, normalFontData), 375, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Date.ToString("dd.MM.yyy"), normalFontData), 450, 711, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Street, normalFontData), 152, 690, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.EntryFlue, normalFontData), 330, 690, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.DuctDiameter, normalFontData), 457, 690, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.Neighborhood, normalFontData), 152, 672, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ExitFlue, normalFontData), 330, 672, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.DuctType, normalFontData), 457, 672, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(project.City.Name, normalFontData), 152, 654, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.Meter.ToString("N"), normalFontData), 330, 654, 0);
            ColumnText.ShowTextAligned(cb, Element.ALIGN_LEFT, new Phrase(canal.ControlType, normalFontData), 457, 654, 0);

            // CloseStream = false keeps memoryStream open after the stamper closes, so it can be
            // rewound and read; Close finishes writing the stamped PDF.
            stamper.Writer.CloseStream = false;
            stamper.Close();

            // The stream is rewound so the new reader parses the stamped bytes from the start.
            memoryStream.Position = 0;
            return new iTextSharp.text.pdf.PdfReader(memoryStream);
        }
    }
}
