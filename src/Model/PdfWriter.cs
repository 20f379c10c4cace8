/*
 * Builds a one-section medication history PDF with MigraDocCore and saves it to a file path. Write
 * lays out the blocks in a fixed order: brand text, title rule, patient details table, then a
 * heading for current, past and future meds. Each heading is followed either by a med table or by
 * a "No medication found." notice, and the page footer comes last. The private helpers each append
 * to the same Section, so the order of calls in Write is the order on the page. The finished
 * document is rendered to PDF in one pass and then saved.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Fonts;
using System;
using System.Collections.ObjectModel;

namespace Trakker.Model
{
    public static class PdfWriter
    {
        public static void Write(UserSettings details, ObservableCollection<UserMed> currentMeds, ObservableCollection<UserMed> pastMeds,
            ObservableCollection<UserMed> futureMeds,
            string outputFile)
        {
            // Every block below is appended to the single section, so page breaks are left to the
            // renderer.
            Document document = new Document();

            Section section = document.AddSection();
            WriteDocumentLogo(section);

            WriteDocumentTitle(section);

            WritePatientHeader(section, details);

            WriteMedsTitle(section, "Current Medication");

            // An empty list gets a shaded notice instead of a table with only its header row; a
            // null list would throw here.
            if (currentMeds.Count == 0)
            {
                WriteEmptyMeds(section);
            }
            else
            {
                WriteMeds(section, currentMeds);
            }

            WriteMedsTitle(section, "Past Medication");
            if (pastMeds.Count == 0)
            {
                WriteEmptyMeds(section);
            }
            else
            {
                WriteMeds(section, pastMeds);
            }

            WriteMedsTitle(section, "Future Medication");

            if (futureMeds.Count == 0)
            {
                WriteEmptyMeds(section);
            }
            else
            {
                WriteMeds(section, futureMeds);
            }

            WriteFooter(section);

            // The false argument selects non-Unicode text encoding for the renderer.
            MigraDocCore.Rendering.PdfDocumentRenderer pdfRenderer = new MigraDocCore.Rendering.PdfDocumentRenderer(false);
            pdfRenderer.Document = document;
            pdfRenderer.RenderDocument();
            // Rendering must run before Save, since PdfDocument is produced by RenderDocument.
            pdfRenderer.PdfDocument.Save(outputFile);
        }

        private static void WriteMeds(Section s, ObservableCollection<UserMed> meds)
        {
            // Three columns of 2cm, 2cm and 12cm give a 16cm table: start month, end month, then
            // name and notes.
            Table table = s.AddTable();
            table.Format.Font.Name = "Segoe UI";

            table.Borders.Color = Colors.Maroon;
            // Width 0 hides the cell borders even though a colour is set; LeftIndent 0 lines the
            // table up with the left margin.
            table.Borders.Width = 0;
            table.Rows.LeftIndent = 0;
            table.Format.Font.Size = 12;
            table.Rows.Height = 20;


            Column column = table.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            column = table.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Center;

            column = table.AddColumn("12cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            // The header row is written before the loop so it appears above the first med.
            Row tableHeader = table.AddRow();

            tableHeader.Format.Font.Color = Colors.Maroon;
            tableHeader.Format.Font.Bold = true;

            tableHeader.Cells[0].AddParagraph("From");
            tableHeader.Cells[1].AddParagraph("To");
            tableHeader.Cells[2].AddParagraph("Medication");

            // Each med adds two rows: one for dates and name, then one for its notes.
            foreach (var item in meds)
            {
                Row row = table.AddRow();
                row.Format.Font.Color = Colors.Maroon;

                if (item.StartDate.HasValue)
                {
                    // "MMM yyyy" uses the current culture, so in English a start date of 15 March
                    // 2021 prints as "Mar 2021"; a null date prints "-".
                    row.Cells[0].AddParagraph(item.StartDate.Value.ToString("MMM yyyy"));
                }
                else
                {
                    row.Cells[0].AddParagraph("-");
                }

                if (item.EndDate.HasValue)
                {
                    row.Cells[1].AddParagraph(item.EndDate.Value.ToString("MMM yyyy"));
                }
                else
                {
                    row.Cells[1].AddParagraph("-");
                }

                row.Cells[2].AddParagraph(item.Name);
                // The first two cells are left empty so the italic notes sit under the Medication
                // column.
                Row rowMeds = table.AddRow();
                rowMeds.Cells[0].AddParagraph(string.Empty);
                rowMeds.Cells[1].AddParagraph(string.Empty);
                rowMeds.Cells[2].AddParagraph().AddFormattedText(item.Notes, TextFormat.Italic);
            }
        }
        private static void WriteEmptyMeds(Section s)
        {
            // The notice is a bordered, shaded, centred paragraph, in the same font size as the
            // med tables.
            Paragraph p = s.AddParagraph();
            p.AddFormattedText("No medication found.", TextFormat.Italic);
            p.Format.Font.Name = "Segoe UI";
            p.Format.Font.Size = 12;
            p.Format.Shading.Color = Colors.Linen;
            p.Format.Borders.Width = 1;
            p.Format.Borders.Color = Colors.Maroon;
            p.Format.Alignment = ParagraphAlignment.Center;

        }

        private static void WriteMedsTitle(Section s, string title)
        {
            Paragraph p = s.AddParagraph();
            // 10 points of space before and after separate each heading from the block above it
            // and the one below it.
            p.Format.SpaceBefore = 10;
            p.Format.SpaceAfter = 10;
            p.Format.Font.Size = 12;
            p.Format.Font.Name = "Segoe UI";
            p.Format.Font.Color = Colors.Maroon;
            p.Format.Alignment = ParagraphAlignment.Left;

            // Headings are upper-cased before printing, so "Past Medication" prints as "PAST
            // MEDICATION".
            p.AddFormattedText(title.ToUpper(), TextFormat.Underline);
        }
        private static void WriteFooter(Section s)
        {
            // Text added to the primary footer repeats on the section's pages, unlike the body
            // paragraphs.
            Paragraph p = s.Footers.Primary.AddParagraph();
            p.AddText("medtracker-site.example");
            p.Format.Font.Size = 9;
            p.Format.Alignment = ParagraphAlignment.Center;
            p.Format.Font.Color = Colors.Maroon;
        }

        private static void WritePatientHeader(Section s, UserSettings details)
        {
            // The Linen shading is set on the whole table, so all four rows of patient details
            // share one background.
            Table table = s.AddTable();
            table.Format.Font.Name = "Segoe UI";
            table.Shading.Color = Colors.Linen;
            table.Borders.Color = Colors.Maroon;
            table.Borders.Width = 0;
            table.Borders.Left.Width = 0;
            table.Borders.Right.Width = 0;

            table.Rows.LeftIndent = 0;

            // Four 4cm columns alternate label and value: label, value, label, value.
            Column column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            // The values come straight from UserSettings; only DateOfBirth gets a null check
            // before formatting.
            Row row = table.AddRow();
            row.TopPadding = 10;
            row.Cells[0].AddParagraph("Name :");
            row.Cells[1].AddParagraph(details.Name);
            row.Cells[2].AddParagraph("Health Number: ");
            row.Cells[3].AddParagraph(details.NHSNumber);

            Row row2 = table.AddRow();
            row2.TopPadding = 10;
            row2.Cells[0].AddParagraph("Date of Birth :");
            // A birth date prints as, for example, "05-Mar-1980"; a missing one leaves the cell
            // blank.
            if (details.DateOfBirth.HasValue)
            {
                row2.Cells[1].AddParagraph(details.DateOfBirth.Value.ToString("dd-MMM-yyyy"));
            }
            else
            {
                row2.Cells[1].AddParagraph(string.Empty);
            }

            row2.Cells[2].AddParagraph("SS / NI Number: ");
            row2.Cells[3].AddParagraph(details.NINumber);

            // An all-empty row adds padded space between the details and the timestamp.
            Row row3 = table.AddRow();
            row3.TopPadding = 10;
            row3.Cells[0].AddParagraph(string.Empty);
            row3.Cells[1].AddParagraph(string.Empty);
            row3.Cells[2].AddParagraph(string.Empty);
            row3.Cells[3].AddParagraph(string.Empty);

            // This row uses 7-point text, so the generation time is smaller than the details above
            // it.
            Row row4 = table.AddRow();
            row4.Format.Font.Size = 7;
            row4.TopPadding = 10;
            row4.BottomPadding = 10;
            row4.Cells[0].AddParagraph(string.Empty);
            row4.Cells[1].AddParagraph(string.Empty);
            row4.Cells[2].AddParagraph("Document Generated : ");
            // DateTime.Now gives local time, for example "05-Mar-2024 14:30", taken at the moment
            // the header is built.
            row4.Cells[3].AddParagraph(DateTime.Now.ToString("dd-MMM-yyyy HH:mm"));

        }
        private static void WriteDocumentTitle(Section s)
        {
            Paragraph p = s.AddParagraph();
            p.Format.Font.Color = Colors.Maroon;
            p.Format.Font.Size = 16;
            p.Format.Font.Name = "Segoe UI";
            p.Format.Alignment = ParagraphAlignment.Right;
            // A 3-point maroon bottom border draws a rule under the right-aligned title.
            p.Format.Borders.Bottom = new Border() { Width = Unit.FromPoint(3), Color = Colors.Maroon };
            p.AddFormattedText("MEDICATION HISTORY", TextFormat.NotBold);
        }
        private static void WriteDocumentLogo(Section s)
        {
            Paragraph p = s.AddParagraph();
            p.Format.Font.Size = 36;
            p.Format.Font.Name = "Segoe UI";
            p.Format.Font.Color = Colors.Maroon;

            p.Format.Alignment = ParagraphAlignment.Right;
            // The bold brand text is 36 points, the largest text in the document, and is
            // right-aligned above the title.
            p.AddFormattedText("MediTrak", TextFormat.Bold);
        }
    }
}
