/*
 * Shared set-up: the tests share the process's working folder and the Windows Forms thread, so they
 * run one at a time. TestData gives each test class a fresh working folder, where DataManager lays
 * out its data folder and both registers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DAFTAR_AI.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DAFTAR_AI.Tests
{
    public class TestData
    {
        /// <summary>Key the Gemini stand-in is started with by test.sh.</summary>
        public const string GeminiKey = "local-gemini-key";

        public readonly string Folder;
        public readonly DataManager DataManager;
        public readonly ExcelManager ExcelManager = new ExcelManager();

        public TestData()
        {
            Folder = Path.Combine(Path.GetTempPath(), "daftar-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            DataManager = new DataManager();
            Assert.True(DataManager.InitializeDataStructure());
        }

        /// <summary>Writes a small file into the working folder and returns its full path.</summary>
        public string MakeFile(string name, string text = "letter")
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Draws the text in large black letters on a white PNG, as a scanned letter.</summary>
        public string MakeImage(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            using (var bitmap = new Bitmap(1400, 400))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 36))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(text, font, Brushes.Black, 40, 60);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
