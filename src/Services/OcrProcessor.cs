/*
 * Turns scanned letters into text. PerformOcr sends PDFs through Ghostscript, which renders each
 * page to a PNG in a temporary folder, and sends image files straight to the Tesseract engine.
 * Every failure comes back as message text rather than an exception. The constructor must run
 * first for its side effects: it creates the tessdata folder, reads the configured language, logs
 * which data files exist, copies native DLLs when needed and prepends their folders to the process
 * PATH. The language field is shared state: SetLanguage changes it, and a missing data file makes
 * TryTesseractOcr reset it to English for all later calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Tesseract;
using DAFTAR_AI.Utilities;
using System.Configuration;

namespace DAFTAR_AI.Services
{
    /// <summary>
    /// No engine is kept between calls: each image creates and disposes its own TesseractEngine, so
    /// one instance can serve many files in turn.
    /// </summary>
    public class OcrProcessor
    {
        /// <summary>
        /// Flag for LoadLibraryEx that makes Windows resolve a DLL's own dependencies from that
        /// DLL's folder, so the Tesseract library can find Leptonica beside it.
        /// </summary>
        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
        
        /// <summary>
        /// Native loader used to pull the x64 libraries into the process before TesseractEngine
        /// needs them.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);
        
        /// <summary>
        /// Folder beside the executable that holds the .traineddata files; it is fixed in the
        /// constructor and passed to TesseractEngine as its data path.
        /// </summary>
        private readonly string tesseractDataPath;
        /// <summary>
        /// Tesseract language code, which is also the base name of its data file, so "hin" needs
        /// tessdata\hin.traineddata.
        /// </summary>
        private string ocrLanguage = "eng"; // Default to English
        
        public OcrProcessor()
        {
            // Set Tesseract data path to the application directory
            tesseractDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tessdata");
            
            // Create tessdata directory if it doesn't exist
            if (!Directory.Exists(tesseractDataPath))
            {
                Logger.Log("Creating tessdata directory: " + tesseractDataPath, Logger.LogLevel.Info);
                // Creating the folder does not supply any language files; they must still be
                // placed here, and the checks below only log whether they exist.
                Directory.CreateDirectory(tesseractDataPath);
            }
            
            // Check if language data file exists in configuration
            string configLanguage = ConfigurationManager.AppSettings["OcrLanguage"];
            // An empty or absent OcrLanguage setting keeps English. Any other value is taken as
            // given and is only tested when an image is read.
            if (!string.IsNullOrEmpty(configLanguage))
            {
                ocrLanguage = configLanguage;
                Logger.Log("Using OCR language from config: " + ocrLanguage, Logger.LogLevel.Info);
            }
            
            // Check if language data file exists
            CheckLanguageDataFiles();
            
            // Check if Tesseract DLLs exist in architecture-specific subdirectories
            CheckTesseractDlls();
        }
        
        /// <summary>
        /// Null or empty input is ignored and the current language stays. A new code is not
        /// validated here; an unknown one is caught only when TryTesseractOcr falls back to
        /// English.
        /// </summary>
        public void SetLanguage(string language)
        {
            if (!string.IsNullOrEmpty(language))
            {
                ocrLanguage = language;
                Logger.Log("OCR language set to: " + ocrLanguage, Logger.LogLevel.Info);
                // Re-logs the English and Hindi files only; it does not look for the file of the
                // code just set.
                CheckLanguageDataFiles();
            }
        }
        
        /// <summary>
        /// May return "eng" after a fallback, even when another language was set earlier.
        /// </summary>
        public string GetLanguage()
        {
            return ocrLanguage;
        }
        
        /// <summary>
        /// Only logs: it checks English and Hindi data whatever the selected language, and it never
        /// throws or changes state.
        /// </summary>
        private void CheckLanguageDataFiles()
        {
            // Check for English language data
            string engDataPath = Path.Combine(tesseractDataPath, "eng.traineddata");
            if (!File.Exists(engDataPath))
            {
                Logger.Log("Warning: English language data file not found at " + engDataPath, Logger.LogLevel.Warning);
            }
            else
            {
                Logger.Log("English language data file found at " + engDataPath, Logger.LogLevel.Info);
            }
            
            // Check for Hindi language data
            string hinDataPath = Path.Combine(tesseractDataPath, "hin.traineddata");
            if (!File.Exists(hinDataPath))
            {
                Logger.Log("Warning: Hindi language data file not found at " + hinDataPath, Logger.LogLevel.Warning);
            }
            else
            {
                Logger.Log("Hindi language data file found at " + hinDataPath, Logger.LogLevel.Info);
            }
        }
        
        /// <summary>
        /// Checks the x86 and x64 folders under the base directory for both libraries. When neither
        /// folder is complete, it copies every DLL from the package folder. It then prepends the
        /// folders that existed at the start to PATH. Any exception is logged and swallowed, so
        /// construction always continues.
        /// </summary>
        private void CheckTesseractDlls()
        {
            try
            {
                // Get the base directory and architecture-specific directories
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string x86Dir = Path.Combine(baseDir, "x86");
                string x64Dir = Path.Combine(baseDir, "x64");
                
                bool x86Exists = Directory.Exists(x86Dir);
                bool x64Exists = Directory.Exists(x64Dir);
                
                Logger.Log($"Tesseract x86 directory exists: {x86Exists}", Logger.LogLevel.Info);
                Logger.Log($"Tesseract x64 directory exists: {x64Exists}", Logger.LogLevel.Info);
                
                // Check for required DLLs in each directory
                bool x86Available = false;
                bool x64Available = false;
                
                if (x86Exists)
                {
                    bool leptExists = File.Exists(Path.Combine(x86Dir, "leptonica-1.82.0.dll"));
                    bool tessExists = File.Exists(Path.Combine(x86Dir, "tesseract50.dll"));
                    // A folder counts as available only when both libraries are present.
                    x86Available = leptExists && tessExists;
                    
                    Logger.Log($"x86 Leptonica DLL exists: {leptExists}", Logger.LogLevel.Info);
                    Logger.Log($"x86 Tesseract DLL exists: {tessExists}", Logger.LogLevel.Info);
                }
                
                if (x64Exists)
                {
                    bool leptExists = File.Exists(Path.Combine(x64Dir, "leptonica-1.82.0.dll"));
                    bool tessExists = File.Exists(Path.Combine(x64Dir, "tesseract50.dll"));
                    x64Available = leptExists && tessExists;
                    
                    Logger.Log($"x64 Leptonica DLL exists: {leptExists}", Logger.LogLevel.Info);
                    Logger.Log($"x64 Tesseract DLL exists: {tessExists}", Logger.LogLevel.Info);
                }
                
                // If neither directory has the DLLs, try to copy them from the NuGet package
                if (!x86Available && !x64Available)
                {
                    // Check if we have a project-extracted content
                    string projectContentDir = Path.Combine(baseDir, @"..\..\..\packages\Tesseract.5.2.0");
                    // This path is three levels above the base directory. When it is absent, only
                    // a warning is logged and nothing is copied.
                    if (Directory.Exists(projectContentDir))
                    {
                        Logger.Log("Attempting to copy Tesseract DLLs from package directory: " + projectContentDir, Logger.LogLevel.Info);
                        
                        // Create directories if needed
                        if (!Directory.Exists(x64Dir))
                        {
                            Directory.CreateDirectory(x64Dir);
                        }
                        
                        if (!Directory.Exists(x86Dir))
                        {
                            Directory.CreateDirectory(x86Dir);
                        }
                        
                        // Copy x64 DLLs
                        string x64SourceDir = Path.Combine(projectContentDir, "x64");
                        if (Directory.Exists(x64SourceDir))
                        {
                            foreach (string file in Directory.GetFiles(x64SourceDir, "*.dll"))
                            {
                                string fileName = Path.GetFileName(file);
                                string destFile = Path.Combine(x64Dir, fileName);
                                // Overwrite is on, so existing copies in the target folder are
                                // replaced.
                                File.Copy(file, destFile, true);
                                Logger.Log($"Copied {fileName} to {x64Dir}", Logger.LogLevel.Info);
                            }
                        }
                        
                        // Copy x86 DLLs
                        string x86SourceDir = Path.Combine(projectContentDir, "x86");
                        if (Directory.Exists(x86SourceDir))
                        {
                            foreach (string file in Directory.GetFiles(x86SourceDir, "*.dll"))
                            {
                                string fileName = Path.GetFileName(file);
                                string destFile = Path.Combine(x86Dir, fileName);
                                File.Copy(file, destFile, true);
                                Logger.Log($"Copied {fileName} to {x86Dir}", Logger.LogLevel.Info);
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("Warning: Tesseract DLL directories not found and package directory not found. OCR functionality may not work.", Logger.LogLevel.Warning);
                    }
                }
                
                // Check if PATH environment variable includes our DLL directories
                string path = Environment.GetEnvironmentVariable("PATH");
                Logger.Log("Checking PATH for Tesseract: " + path, Logger.LogLevel.Info);
                
                if (x64Exists || x86Exists)
                {
                    // Add our DLL directories to PATH
                    string newPath = path;
                    if (x64Exists)
                    {
                        newPath = x64Dir + ";" + newPath;
                    }
                    if (x86Exists)
                    {
                        // x64 is prepended first and x86 second, which leaves x86 in front. For
                        // example, a PATH of C:\Windows becomes base\x86;base\x64;C:\Windows.
                        newPath = x86Dir + ";" + newPath;
                    }
                    // The change applies to this process only, and each new instance prepends the
                    // folders again.
                    Environment.SetEnvironmentVariable("PATH", newPath);
                    Logger.Log("Added Tesseract directories to PATH: " + newPath, Logger.LogLevel.Info);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error checking Tesseract DLLs: " + ex.Message, Logger.LogLevel.Error);
            }
        }
        
        /// <summary>
        /// The route is picked by extension, compared in lower case, so .PDF behaves like .pdf.
        /// Errors, unsupported types and even a null path, whose extension call throws inside the
        /// try, all come back as a string.
        /// </summary>
        public string PerformOcr(string filePath)
        {
            try
            {
                // Determine file type and perform appropriate OCR
                string extension = Path.GetExtension(filePath).ToLower();
                
                if (extension == ".pdf")
                {
                    return ProcessPdf(filePath);
                }
                else if (extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".tif" || extension == ".tiff" || extension == ".bmp")
                {
                    return ProcessImage(filePath);
                }
                else
                {
                    Logger.Log("Unsupported file format for OCR: " + extension, Logger.LogLevel.Warning);
                    return "Unsupported file format for OCR. Please use PDF or image files.";
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error performing OCR: " + ex.Message, Logger.LogLevel.Error);
                return "Error performing OCR: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Renders the PDF to page images in a fresh temporary folder, reads each page with
        /// ProcessImage and joins the texts. The inner finally removes the folder on every path,
        /// early returns included.
        /// </summary>
        private string ProcessPdf(string pdfPath)
        {
            try
            {
                // Create temporary directory for extracted images
                string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // The random folder name keeps separate calls from reading each other's page
                // files.
                Directory.CreateDirectory(tempDir);
                
                try
                {
                    // Use Ghostscript to convert PDF to images first
                    string outputFile = Path.Combine(tempDir, "page-%03d.png");
                    
                    // Find Ghostscript executable path
                    string gsPath = FindGhostscriptPath();
                    // A null path means no executable was found, and this message is returned as
                    // the document's text.
                    if (string.IsNullOrEmpty(gsPath))
                    {
                        return "Ghostscript is not installed. Please install Ghostscript to process PDF files.";
                    }
                    
                    // Run Ghostscript command with full path
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = gsPath,
                        Arguments = $"-dNOPAUSE -dBATCH -dSAFER -sDEVICE=pngalpha -r300 -sOutputFile=\"{outputFile}\" \"{pdfPath}\"",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    
                    // -dNOPAUSE and -dBATCH make Ghostscript process every page and exit without
                    // prompting, and -dSAFER restricts its file access. The pngalpha device writes
                    // PNGs at 300 dots per inch. The page-%03d pattern names outputs page-001.png,
                    // page-002.png and so on, so the names sort in page order up to 999 pages.
                    using (Process process = Process.Start(startInfo))
                    {
                        // Both redirected streams are drained while Ghostscript runs, so its page
                        // progress cannot fill a pipe and stall it. Then this blocks until the whole
                        // document is rendered; there is no timeout.
                        Task<string> errorText = process.StandardError.ReadToEndAsync();
                        process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        
                        if (process.ExitCode != 0)
                        {
                            // Standard error is used only after a non-zero exit, and it becomes
                            // part of the returned text.
                            string error = errorText.Result;
                            Logger.Log("Ghostscript error: " + error, Logger.LogLevel.Error);
                            return $"Error converting PDF: {error}";
                        }
                    }
                    
                    // Process each generated image with OCR
                    StringBuilder fullText = new StringBuilder();
                    string[] imageFiles = Directory.GetFiles(tempDir, "page-*.png");
                    
                    foreach (string imagePath in imageFiles)
                    {
                        string pageText = ProcessImage(imagePath);
                        fullText.AppendLine(pageText);
                        // A separator follows every page, the last one included, so a two-page PDF
                        // yields text, separator, text, separator.
                        fullText.AppendLine("------- Page Break -------");
                    }
                    
                    return fullText.ToString();
                }
                finally
                {
                    // Clean up temporary directory
                    try
                    {
                        // The recursive delete removes the page images. A failure here is only
                        // logged, and the text already built is still returned.
                        Directory.Delete(tempDir, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Error cleaning up temporary directory: " + ex.Message, Logger.LogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error processing PDF: " + ex.Message, Logger.LogLevel.Error);
                return "Error processing PDF: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Failures raised by the engine become a message carrying the file name without its
        /// extension. Anything else becomes a general error message. Neither path throws.
        /// </summary>
        private string ProcessImage(string imagePath)
        {
            try
            {
                // Check if the image file exists
                if (!File.Exists(imagePath))
                {
                    string errorMsg = $"Image file not found at {imagePath}";
                    Logger.Log(errorMsg, Logger.LogLevel.Error);
                    return errorMsg;
                }
                
                // Try to use Tesseract OCR first
                try 
                {
                    // TryTesseractOcr also throws when no text is found, so a blank page takes the
                    // filename route below.
                    return TryTesseractOcr(imagePath);
                }
                catch (Exception ex)
                {
                    // Log the OCR error
                    Logger.Log("Tesseract OCR failed: " + ex.Message, Logger.LogLevel.Error);
                    Logger.Log($"Exception details: {ex}", Logger.LogLevel.Error);
                    
                    // Fall back to the filename as text
                    string fileName = Path.GetFileNameWithoutExtension(imagePath);
                    // For a PDF page this name is the rendered one, such as page-001, not the
                    // PDF's own name.
                    return $"OCR processing failed. Using filename as text: {fileName}";
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error processing image: " + ex.Message, Logger.LogLevel.Error);
                Logger.Log($"Exception details: {ex}", Logger.LogLevel.Error);
                return "Error processing image: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Resolves the language file, falling back to English, and preloads the x64 libraries when
        /// they are present. It then runs a new engine on the image and returns its text. It throws
        /// when neither data file exists, when the image cannot be loaded or when no text is found.
        /// </summary>
        private string TryTesseractOcr(string imagePath)
        {
            // Set the Tesseract data path to include the language file
            string tessDataFile = Path.Combine(tesseractDataPath, $"{ocrLanguage}.traineddata");
            if (!File.Exists(tessDataFile))
            {
                Logger.Log($"Warning: Tesseract language data file not found for {ocrLanguage}. Falling back to English.", Logger.LogLevel.Warning);
                // The fallback overwrites the shared field, so later calls and GetLanguage use
                // English until SetLanguage is called.
                ocrLanguage = "eng"; // Fall back to English
                tessDataFile = Path.Combine(tesseractDataPath, "eng.traineddata");
                
                if (!File.Exists(tessDataFile))
                {
                    // With no English file either, ProcessImage catches this exception and returns
                    // the filename message.
                    throw new FileNotFoundException($"Tesseract language data file not found at {tessDataFile}");
                }
            }
            
            // Configure Tesseract to use the x64 Leptonica directly
            try
            {
                // Pre-load the Leptonica DLL to ensure it's available
                string x64Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64");
                // Only the x64 folder is tried here. When a load fails, LoadLibraryEx returns a
                // zero handle, which is only logged.
                if (Directory.Exists(x64Dir))
                {
                    string leptDll = Path.Combine(x64Dir, "leptonica-1.82.0.dll");
                    string tessDll = Path.Combine(x64Dir, "tesseract50.dll");
                    
                    if (File.Exists(leptDll) && File.Exists(tessDll))
                    {
                        // Force load the DLL to ensure it's available
                        IntPtr leptHandle = LoadLibraryEx(leptDll, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
                        IntPtr tessHandle = LoadLibraryEx(tessDll, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
                        
                        // The outcome is only logged. Processing goes on to TesseractEngine either
                        // way, and it does its own loading.
                        if (leptHandle != IntPtr.Zero && tessHandle != IntPtr.Zero)
                        {
                            Logger.Log("Successfully loaded Tesseract DLLs directly", Logger.LogLevel.Info);
                        }
                        else
                        {
                            Logger.Log("Failed to load Tesseract DLLs directly", Logger.LogLevel.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Warning: Could not load Tesseract DLLs directly: " + ex.Message, Logger.LogLevel.Warning);
            }
            
            // Initialize Tesseract with the tessdata path
            using (var engine = new TesseractEngine(tesseractDataPath, ocrLanguage, EngineMode.Default))
            {
                // Load and process the image
                using (var img = Pix.LoadFromFile(imagePath))
                {
                    if (img == null)
                    {
                        throw new InvalidOperationException("Failed to load image. The image may be corrupted or in an unsupported format.");
                    }
                    
                    using (var page = engine.Process(img))
                    {
                        string text = page.GetText();
                        // Mean confidence is only logged; it does not decide whether the text is
                        // accepted.
                        float confidence = page.GetMeanConfidence();
                        
                        Logger.Log($"OCR completed for {imagePath}. Confidence: {confidence}", Logger.LogLevel.Info);
                        
                        // Output that is only whitespace counts as empty. It becomes an exception,
                        // which sends ProcessImage to its filename message.
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            Logger.Log("Warning: OCR returned empty text", Logger.LogLevel.Warning);
                            throw new InvalidOperationException("OCR processing did not extract any text from the image.");
                        }
                        
                        return text;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the first listed install path that exists, with the 64-bit Program Files entries
        /// first. Failing that, it asks the where command for gswin64c on PATH and takes the first
        /// line. It returns null when nothing is found or the search throws.
        /// </summary>
        private string FindGhostscriptPath()
        {
            try
            {
                // Common installation paths
                string[] commonPaths = new[]
                {
                    @"C:\Program Files\gs\gs9.56.1\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.55.0\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.54.0\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.53.3\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.52\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.50\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.27\bin\gswin64c.exe",
                    @"C:\Program Files\gs\gs9.26\bin\gswin64c.exe",
                    @"C:\Program Files (x86)\gs\gs9.56.1\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.55.0\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.54.0\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.53.3\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.52\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.50\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.27\bin\gswin32c.exe",
                    @"C:\Program Files (x86)\gs\gs9.26\bin\gswin32c.exe"
                };

                // Check common paths first
                foreach (string path in commonPaths)
                {
                    // The first match wins, so the order of the list decides which install is used
                    // when several exist.
                    if (File.Exists(path))
                    {
                        Logger.Log($"Found Ghostscript at: {path}", Logger.LogLevel.Info);
                        return path;
                    }
                }

                // If not found in common paths, try to find it in PATH
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "where",
                    Arguments = "gswin64c",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();

                    // The where command exits non-zero when nothing matches. With several matches
                    // it prints one path per line, and only the first is used.
                    if (process.ExitCode == 0 && !string.IsNullOrEmpty(output))
                    {
                        string[] paths = output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        if (paths.Length > 0)
                        {
                            Logger.Log($"Found Ghostscript in PATH: {paths[0]}", Logger.LogLevel.Info);
                            return paths[0];
                        }
                    }
                }

                Logger.Log("Ghostscript not found", Logger.LogLevel.Warning);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log($"Error finding Ghostscript: {ex.Message}", Logger.LogLevel.Error);
                return null;
            }
        }
    }
} 
