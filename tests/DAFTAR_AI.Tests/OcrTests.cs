/*
 * OCR of scanned letters as the dairy entry form runs it: OcrProcessor.PerformOcr on a two-page PDF
 * that the test makes, and the message for a file type it cannot read. DairyEntryFormTests reads an
 * image through the form.
 */
using System.Diagnostics;
using System.IO;
using DAFTAR_AI.Services;
using Xunit;

namespace DAFTAR_AI.Tests
{
    public class OcrTests
    {
        private readonly TestData data = new TestData();

        [Fact]
        public void ReadsEveryPageOfAPdfLetterWithPageBreaks()
        {
            string ps = data.MakeFile("letter.ps",
                "/Helvetica findfont 40 scalefont setfont\n" +
                "72 600 moveto (Budget review for schools) show showpage\n" +
                "72 600 moveto (road repairs this week) show showpage\n");
            string pdf = Path.Combine(data.Folder, "letter.pdf");
            using (var gs = Process.Start(new ProcessStartInfo("gs", $"-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=pdfwrite -sOutputFile=\"{pdf}\" \"{ps}\"") { UseShellExecute = false }))
            {
                gs.WaitForExit();
            }

            string text = new OcrProcessor().PerformOcr(pdf);

            int first = text.IndexOf("Budget review for schools");
            int pageBreak = text.IndexOf("------- Page Break -------");
            int second = text.IndexOf("road repairs this week");
            Assert.True(first >= 0 && first < pageBreak && pageBreak < second, text);
        }

        [Fact]
        public void RefusesAFileTypeItCannotRead()
        {
            string text = new OcrProcessor().PerformOcr(data.MakeFile("letter.txt", "plain text"));

            Assert.Equal("Unsupported file format for OCR. Please use PDF or image files.", text);
        }
    }
}
