/*
 * Runs the Remover activity end to end on real PDF and TIFF files built in a per-test temporary
 * folder. Each test then checks the files on disk, the removed page indexes recorded on each
 * medium, OCR results and progress messages. A test builds a DocumentProcess, imports files with
 * Import, runs Remover through Run using settings made by the SettingsTests helpers, and then
 * asserts. PDFs are written with PdfPig's builder and read back with PdfPig. TIFFs are written and
 * read with Magick.NET, with each frame given its own width so the widths left show which frames
 * survived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CEActExtraction.Settings;
using CECommon.Interfaces;
using CECommon.Structures;
using EvtaNo.Example;
using EvtaNo.Settings;
using ImageMagick;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace EvtaNo.Tests
{
    public class RemoverTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under the
        /// temp path, and Dispose deletes it with everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Every progress message the Remover reports, filled by Collector, so tests can look for
        /// warnings after Execute returns.
        /// </summary>
        private readonly List<ProgressMessage> messages = new List<ProgressMessage>();

        public RemoverTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Adds each report to the list on the calling thread, so the messages are already there
        /// when Execute returns.
        /// </summary>
        private class Collector : IProgress<ProgressMessage>
        {
            private readonly List<ProgressMessage> messages;
            public Collector(List<ProgressMessage> messages) { this.messages = messages; }
            public void Report(ProgressMessage value) { messages.Add(value); }
        }

        /// <summary>
        /// Builds a new Remover for each run, with the process id and no cancellation, and runs it
        /// over the whole process. Exceptions from Execute reach the test unchanged, which the
        /// Assert.Throws checks rely on.
        /// </summary>
        private void Run(DocumentProcess process, RemovalSettings settings)
        {
            IActivity remover = new Remover(new Collector(messages), process.ProcessId, CancellationToken.None);
            remover.Execute(process, settings, null);
        }

        /// <summary>
        /// Fixed page removal: pagesToRemove is a one-based page string and step thins the ranges,
        /// as PageStringsGivePagesInOrder shows. For example, "1,3-9" with step 2 on five pages
        /// gives pages 1, 3 and 5. By default a medium left empty removes its document.
        /// </summary>
        private static RemovalSettings Fixed(string pagesToRemove, int step, EmptyMediaHandling empty = EmptyMediaHandling.RemoveDocument)
        {
            var settings = SettingsTests.Pages(PageRemovalTypes.Fixed);
            ((PageRemovalSettings)settings.RemovalTypeObject).EmptyMediaHandling = empty;
            SettingsTests.TypeObject<PageRemovalTypeFixed>(settings).PagesToRemove = pagesToRemove;
            SettingsTests.TypeObject<PageRemovalTypeFixed>(settings).Step = step;
            return settings;
        }

        /// <summary>
        /// Writes one 200 by 200 page per action, and each action gets the page builder and the one
        /// shared Helvetica font.
        /// </summary>
        private string Pdf(string name, params Action<PdfPageBuilder, PdfDocumentBuilder.AddedFont>[] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var page in pages)
            {
                page(builder.AddPage(200, 200), font);
            }
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        /// <summary>
        /// One page per string, drawn in 12 point at (20, 100), so each surviving page can be told
        /// apart by its read-back text.
        /// </summary>
        private string TextPdf(string name, params string[] texts)
        {
            return Pdf(name, texts.Select(t => (Action<PdfPageBuilder, PdfDocumentBuilder.AddedFont>)((p, f) => p.AddText(t, 12, new PdfPoint(20, 100), f))).ToArray());
        }

        /// <summary>
        /// Reads the file back from disk, so assertions see what the Remover saved.
        /// </summary>
        private static string[] PageTexts(string path)
        {
            using (var pdf = PdfDocument.Open(path))
            {
                return pdf.GetPages().Select(p => p.Text).ToArray();
            }
        }

        /// <summary>
        /// Writes all frames into one multi-frame file, with the format taken from the name's
        /// extension.
        /// </summary>
        private string Tiff(string name, params MagickImage[] frames)
        {
            string path = Path.Combine(folder, name);
            using (var collection = new MagickImageCollection(frames))
            {
                collection.Write(path);
            }
            return path;
        }

        private static uint[] FrameWidths(string path)
        {
            using (var frames = new MagickImageCollection(path))
            {
                return frames.Select(f => f.Width).ToArray();
            }
        }

        [Fact]
        public void RemovingDocumentsDropsEmptiedParentsAndMarksErrors()
        {
            // A chain A, B, C in which only C has a file. Removing C is expected to also drop B
            // and then A once they have no children left.
            var process = new DocumentProcess();
            var a = new WorkflowDocument("A", (Medium)null);
            var b = new WorkflowDocument("B", (Medium)null) { Parent = a };
            a.Children.Add(b);
            b.Children.Add(new WorkflowDocument("C", Path.Combine(folder, "c.pdf")) { Parent = b });
            process.Attachments.Add(a);
            // Default RemovalSettings remove documents, since their type object is
            // DocumentRemovalSettings (see EveryRemovalTypeSurvivesXml).
            Run(process, new RemovalSettings());
            Assert.Empty(process.Attachments);

            // An illegal path character makes removal fail for the first document only.
            WorkflowDocument top = process.Import("Import", new[] { TextPdf("good.pdf", "P1") });
            // Inserted at index 0 so it is handled before good.pdf. The path holds a NUL
            // character.
            top.Children.Insert(0, new WorkflowDocument("bad", "bad\0.pdf") { Parent = top });
            // Without IgnoreErrorDocuments, the failure leaves Execute as an ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => Run(process, new RemovalSettings()));

            // With errors ignored, good.pdf is removed and the bad document stays, marked Error.
            // Its note is repeated in a warning message.
            process.IgnoreErrorDocuments = true;
            Run(process, new RemovalSettings());
            WorkflowDocument bad = Assert.Single(top.Children);
            Assert.Equal(DocumentState.DocumentStates.Error, bad.DocumentState.State);
            Assert.False(string.IsNullOrEmpty(bad.DocumentState.Note));
            Assert.Contains(messages, m => m.Type == ProgressTypes.Warning && m.Message.Contains(bad.DocumentState.Note));
        }

        [Fact]
        public void FixedPagesGoFromPdfAndTiff()
        {
            string pdf = TextPdf("fixed.pdf", "P1", "P2", "P3", "P4", "P5");
            string tif = Tiff("fixed.tif", new[] { 11, 12, 13, 14, 15 }.Select(w => new MagickImage(MagickColors.White, (uint)w, 10)).ToArray());
            var process = new DocumentProcess();
            WorkflowDocument top = process.Import("Import", new[] { pdf, tif });

            // Pages 1, 3 and 5 go, which are indexes 0, 2 and 4. The range 3-9 is cut to 3-5 by
            // the page count, and step 2 skips page 4.
            Run(process, Fixed("1,3-9", 2));

            Assert.Equal(new[] { "P2", "P4" }, PageTexts(pdf));
            Assert.Equal(new uint[] { 12, 14 }, FrameWidths(tif));
            Assert.Equal(new[] { 0, 2, 4 }, top.Children[0].Media[0].RemovedPages);
            Assert.Equal(new[] { 0, 2, 4 }, top.Children[1].Media[0].RemovedPages);
            // The PDF medium keeps one OCR result, listing only the kept pages, renumbered from
            // zero.
            OcrResult ocr = Assert.Single(top.Children[0].Media[0].OcrResults);
            Assert.Equal(new[] { "0:P2", "1:P4" }, ocr.Pages.Select(p => p.PageIndex + ":" + p.Text));
        }

        [Fact]
        public void BlankPagesGoFromPdfAndTiff()
        {
            // Images are made with Magick.NET, which so loads its native library before
            // System.Drawing's (see the example's Program).
            byte[] white = new MagickImage(MagickColors.White, 20, 20) { Format = MagickFormat.Png24 }.ToByteArray();
            byte[] black = new MagickImage(MagickColors.Black, 20, 20) { Format = MagickFormat.Png24 }.ToByteArray();
            // Pages in order: text, empty, white image, black image, and a filled black rectangle.
            // Only the empty page and the white-image page count as blank.
            string pdf = Pdf("blank.pdf",
                (p, f) => p.AddText("Text", 12, new PdfPoint(20, 100), f),
                (p, f) => { },
                (p, f) => p.AddPng(white, new PdfRectangle(10, 10, 60, 60)),
                (p, f) => p.AddPng(black, new PdfRectangle(10, 10, 60, 60)),
                (p, f) => { p.SetTextAndFillColor(0, 0, 0); p.DrawRectangle(new PdfPoint(10, 10), 50, 50, 1, true); });
            // A single black pixel is enough to keep this frame (width 12). The all-white frame
            // (width 11) goes.
            var dotted = new MagickImage(MagickColors.White, 12, 10);
            dotted.GetPixels().SetPixel(3, 3, new byte[] { 0, 0, 0 });
            string tif = Tiff("blank.tif", new MagickImage(MagickColors.White, 11, 10), dotted);
            var process = new DocumentProcess();
            WorkflowDocument top = process.Import("Import", new[] { pdf, tif });

            Run(process, SettingsTests.Pages(PageRemovalTypes.Blank));

            Assert.Equal(new[] { 1, 2 }, top.Children[0].Media[0].RemovedPages);
            Assert.Equal(3, PageTexts(pdf).Length);
            Assert.Equal(new[] { 0 }, top.Children[1].Media[0].RemovedPages);
            Assert.Equal(new uint[] { 12 }, FrameWidths(tif));
        }

        [Fact]
        public void LocatorPagesGoOnceEach()
        {
            // The third page matches the locator twice but must be listed once in RemovedPages.
            string pdf = TextPdf("locator.pdf", "Invoice", "Letter", "Invoice Invoice", "Letter");
            var process = new DocumentProcess();
            WorkflowDocument top = process.Import("Import", new[] { pdf });
            var settings = SettingsTests.Pages(PageRemovalTypes.Locator);
            SettingsTests.TypeObject<PageRemovalTypeLocator>(settings).LocatorId = SettingsTests.Register("Invoice").Id;

            Run(process, settings);

            Assert.Equal(new[] { 0, 2 }, top.Children[0].Media[0].RemovedPages);
            Assert.Equal(new[] { "Letter", "Letter" }, PageTexts(pdf));
        }

        [Fact]
        public void PatternsCombineLocatorsByAllAndAny()
        {
            Guid a = SettingsTests.Register("Alpha").Id, b = SettingsTests.Register("Beta").Id;
            // With All, a page goes only if both locators match, which is page 3 here. With Any,
            // every page matching either one goes, and only "Gamma" is left.
            foreach (MatchLogic logic in new[] { MatchLogic.All, MatchLogic.Any })
            {
                string pdf = TextPdf(logic + ".pdf", "Alpha", "Beta", "Alpha Beta", "Gamma");
                var process = new DocumentProcess();
                WorkflowDocument top = process.Import("Import", new[] { pdf });
                var settings = SettingsTests.Pages(PageRemovalTypes.Complex);
                // A new Complex pattern already holds one child pattern. Its locator is set to
                // Alpha, and a second child is added for Beta.
                var pattern = (ExtractionPattern)SettingsTests.TypeObject<PageRemovalTypePattern>(settings).Pattern;
                pattern.MatchLogic = logic;
                pattern.Patterns[0].LocatorId = a;
                pattern.Patterns.Add(new ExtractionPattern { LocatorId = b });

                Run(process, settings);

                Medium medium = top.Children[0].Media[0];
                string[] kept = logic == MatchLogic.All ? new[] { "Alpha", "Beta", "Gamma" } : new[] { "Gamma" };
                Assert.Equal(logic == MatchLogic.All ? new[] { 2 } : new[] { 0, 1, 2 }, medium.RemovedPages);
                Assert.Equal(kept, PageTexts(pdf));
                // The kept pages' OCR text is renumbered from zero in the same order as the kept
                // texts.
                Assert.Equal(kept.Select((t, i) => i + ":" + t), Assert.Single(medium.OcrResults).Pages.Select(p => p.PageIndex + ":" + p.Text));
                Assert.False(File.Exists(pdf + "_tmp.pdf"));
            }
        }

        [Fact]
        public void EmptiedMediaRemoveTheDocumentOrFail()
        {
            var process = new DocumentProcess();
            // Removing both pages of the only document leaves no attachments, under the default
            // RemoveDocument handling.
            process.Import("Import", new[] { TextPdf("empty.pdf", "P1", "P2") });
            Run(process, Fixed("1-2", 1));
            Assert.Empty(process.Attachments);

            // The earlier document is already gone, so only this one-frame TIFF is processed.
            // ThrowError turns the empty medium into an exception naming the file.
            process.Import("Import", new[] { Tiff("empty.tif", new MagickImage(MagickColors.White, 10, 10)) });
            var error = Assert.Throws<Exception>(() => Run(process, Fixed("1", 1, EmptyMediaHandling.ThrowError)));
            Assert.Equal("Document 'empty.tif' contains no more pages", error.Message);
        }

        [Fact]
        public void UnsupportedMediaAreRefused()
        {
            // This file is never written; the test expects the refusal because of the media type.
            string png = Path.Combine(folder, "picture.png");
            var process = new DocumentProcess();
            WorkflowDocument top = process.Import("Import", new[] { png, TextPdf("other.pdf", "P1", "P2") });
            Assert.Equal("Page removal requires document media to be TIF or PDF", Assert.Throws<Exception>(() => Run(process, Fixed("1", 1))).Message);

            process.IgnoreErrorDocuments = true;
            // With errors ignored, the PNG document is marked Error and a warning is reported,
            // while other.pdf still loses page 1.
            Run(process, Fixed("1", 1));
            Assert.Equal(DocumentState.DocumentStates.Error, top.Children[0].DocumentState.State);
            Assert.Equal("Page removal requires document media to be TIF or PDF", top.Children[0].DocumentState.Note);
            Assert.Contains(messages, m => m.Type == ProgressTypes.Warning);
            Assert.Equal(new[] { "P2" }, PageTexts(top.Children[1].Media[0].FileName));

            // A second medium on the PDF document breaks the one-file rule. Run still throws even
            // though IgnoreErrorDocuments is set.
            top.Children[1].Media.Add(new Medium { FileName = png });
            Assert.Equal("Page removal requires 1 file as media", Assert.Throws<Exception>(() => Run(process, Fixed("1", 1))).Message);
        }
    }
}
