/*
 * Builds small PDFs and images in a fresh folder and runs each PDF tool job through Inputs.Run by
 * its code. The tests then read back the files the job writes next to the input or in a chosen
 * folder. Each test checks the output's content with PdfSharp or PdfPig, and some also check the
 * status on the view model's first entry, where 100 marks success and -1 failure. The combine test
 * first registers a folder-dialog double in ServiceContainer.Default, so that PickOutputFolder
 * receives a fixed path.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Mvvm;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Filters;
using PdfSharp.Pdf.IO;
using Xunit;

namespace SolmeRen.Tests
{
    public class PdfToolsTests
    {
        [Fact]
        public void SplitKeepsTheChosenPages()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "book.pdf", "page one", "page two", "page three");
            // The third argument is the page range, so the output keeps only pages two and three.
            var vm = Inputs.Run("3-01", new[] { input }, "2-3");
            Assert.Equal(100, vm.CurrentFiles[0].Status);
            Assert.Equal(new[] { "page two", "page three" }, Inputs.PdfText(Path.Combine(dir, "book_Split.pdf")));
        }

        [Fact]
        public void RemovePasswordOpensWithoutOneAndAWrongPasswordFails()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "locked.pdf", "secret page");
            using (var pdf = PdfReader.Open(input, PdfDocumentOpenMode.Modify))
            {
                // This sets a user password and V5 encryption, so the saved file can only be
                // opened with "pw".
                pdf.SecuritySettings.UserPassword = "pw";
                pdf.SecurityHandler.SetEncryptionToV5();
                pdf.Save(input);
            }

            // For this job the third argument carries the password. The wrong one yields status
            // -1, and only "pw" yields 100.
            var vm = Inputs.Run("3-02", new[] { input }, "wrong");
            Assert.Equal(-1, vm.CurrentFiles[0].Status);

            vm = Inputs.Run("3-02", new[] { input }, "pw");
            Assert.Equal(100, vm.CurrentFiles[0].Status);
            var output = Path.Combine(dir, "locked_Decryped.pdf");
            Assert.Equal(new[] { "secret page" }, Inputs.PdfText(output));
            // each stream's data ends where its /Length says
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(output));
            var streams = Regex.Matches(text, @"/Length (\d+)[^\n]*>>\s*stream\r?\n");
            Assert.NotEmpty(streams);
            foreach (Match stream in streams)
                Assert.Matches(@"^\s*endstream", text.Substring(stream.Index + stream.Length + int.Parse(stream.Groups[1].Value), 12));
        }

        [Fact]
        public void CompressShrinksAPhotoAndMergesARepeatedImage()
        {
            var dir = TestFolder.Create();
            // One input reuses a single image three times and the other holds one 800x600 JPEG.
            // Both are compressed in one run.
            var repeated = Inputs.PdfWithImage(dir, "photos.pdf", 3);
            var photo = Inputs.PdfWithImage(dir, "photo.pdf", 1, Inputs.Picture(800, 600, ImageFormat.Jpeg));
            Inputs.Run("3-03", new[] { repeated, photo });
            foreach (var input in new[] { repeated, photo })
            {
                var output = Path.ChangeExtension(input, null) + "_Compressed.pdf";
                Assert.True(new FileInfo(output).Length < new FileInfo(input).Length);
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(output))
                {
                    // The page count of the output must equal the number of text pages in the
                    // input. Every page must still hold exactly one image.
                    Assert.Equal(Inputs.PdfText(input).Length, pdf.NumberOfPages);
                    Assert.All(pdf.GetPages(), p => Assert.Single(p.GetImages()));
                }
            }
        }

        [Fact]
        public void CombineIntoAChosenFolderKeepsAllPagesInOrder()
        {
            var dir = TestFolder.Create();
            var first = Inputs.Pdf(dir, "a.pdf", "a one", "a two");
            var second = Inputs.Pdf(dir, "b.pdf", "b one");
            var output = Path.Combine(dir, "out");
            // PickOutputFolder takes its path from this registered double. With SelectedOutputType
            // set to 1, the combined file lands in the out folder.
            ServiceContainer.Default.RegisterService(new FolderDialogDouble { ResultPath = output });
            var vm = ViewModel.MainViewModel.Create();
            vm.SelectedOutputType = 1;
            vm.PickOutputFolder();

            Inputs.Run("3-04", new[] { first, second }, null, vm);
            // The output name joins both input base names. Pages follow the input order, a's two
            // pages before b's one.
            Assert.Equal(new[] { "a one", "a two", "b one" }, Inputs.PdfText(Path.Combine(output, "a_b_Combined.pdf")));
        }

        [Fact]
        public void ExtractImagesWritesThemAsFiles()
        {
            var dir = TestFolder.Create();
            var input = Inputs.PdfWithImage(dir, "photos.pdf", 2);
            // a JPEG behind ASCII85, as reportlab stores it
            var photo = Inputs.PdfWithImage(dir, "photo.pdf", 1, Inputs.Picture(80, 60, ImageFormat.Jpeg));
            using (var pdf = PdfReader.Open(photo, PdfDocumentOpenMode.Modify))
            {
                // The file holds exactly one image dictionary, since Single throws otherwise. Its
                // JPEG data is wrapped in ASCII85 with a two-step filter array, so the extractor
                // has to undo ASCII85 before it gets DCTDecode data.
                var image = pdf.Internals.GetAllObjects().OfType<PdfDictionary>().Single(x => x.Elements.GetName("/Subtype") == "/Image");
                image.Stream.Value = new Ascii85Decode().Encode(image.Stream.Value);
                image.Elements["/Filter"] = new PdfArray(pdf, new PdfName("/ASCII85Decode"), new PdfName("/DCTDecode"));
                pdf.Save(photo);
            }
            Inputs.Run("3-05", new[] { input, photo });
            // Images go to a folder named after each input's base name. OrderBy is needed because
            // Directory.GetFiles does not promise an order.
            var images = Directory.GetFiles(Path.Combine(dir, "photos")).Select(Path.GetFileName).OrderBy(x => x);
            Assert.Equal(new[] { "1_1.jpg", "2_1.jpg" }, images);
            Assert.Equal(new[] { "1_1.jpg" }, Directory.GetFiles(Path.Combine(dir, "photo")).Select(Path.GetFileName));
        }

        [Fact]
        public void PdfToTextWritesEachPagesLines()
        {
            var dir = TestFolder.Create();
            var input = Inputs.Pdf(dir, "notes.pdf", "first line\nsecond line", "last page");
            Inputs.Run("1-05", new[] { input });
            // The newline inside the first page's text comes out as two separate lines. Blank
            // lines are dropped before comparing.
            var text = File.ReadAllLines(Path.Combine(dir, "notes.txt")).Where(x => x.Length > 0);
            Assert.Equal(new[] { "first line", "second line", "last page" }, text);
        }

        [Fact]
        public void PdfToPngWritesAPicturePerPage()
        {
            var dir = TestFolder.Create();
            var first = Inputs.Pdf(dir, "slides.pdf", "one", "two", "three", "four");
            var second = Inputs.Pdf(dir, "notes.pdf", "five", "six");
            var vm = Inputs.Run("1-06", new[] { first, second });
            Assert.All(vm.CurrentFiles, x => Assert.Equal(100, x.Status));
            // The search is recursive because the pictures may sit in subfolders. Four pages plus
            // two pages give six files.
            var pictures = Directory.GetFiles(dir, "*.png", SearchOption.AllDirectories);
            Assert.Equal(6, pictures.Length);
            using (var picture = System.Drawing.Image.FromFile(pictures[0]))
                Assert.Equal(2480, picture.Width);
        }

        [Fact]
        public void ImagesMakeOnePdfWithAPageOfEachImagesSize()
        {
            var dir = TestFolder.Create();
            var png = Path.Combine(dir, "a.png");
            var gif = Path.Combine(dir, "b.gif");
            File.WriteAllBytes(png, Inputs.Picture(40, 30, ImageFormat.Png));
            File.WriteAllBytes(gif, Inputs.Picture(20, 50, ImageFormat.Gif));
            Inputs.Run("2-04", new[] { png, gif });
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(dir, "a_b.pdf")))
            {
                // PdfPig reports page sizes in points, so each page matches its image's pixel size
                // one to one. The pages follow the input order.
                Assert.Equal(new[] { "40x30", "20x50" }, pdf.GetPages().Select(p => p.Width + "x" + p.Height));
                Assert.All(pdf.GetPages(), p => Assert.Single(p.GetImages()));
            }

            // a damaged picture fails the job rather than leaving it running
            var broken = Path.Combine(dir, "c.jpg");
            // The image is truncated to 20 bytes. The job's status is read from its first entry,
            // even though that entry is the intact PNG.
            File.WriteAllBytes(broken, Inputs.Picture(20, 50, ImageFormat.Jpeg).Take(20).ToArray());
            Assert.Equal(-1, Inputs.Run("2-04", new[] { png, broken }).CurrentFiles[0].Status);
        }
    }
}
