// Replacement for the paid Aspose.PDF package: only the members this project calls, handing the
// work on to PdfPig. A document is a list of pages, each still read from the PDF it came from.
using System;
using System.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public class Document : IDisposable
    {
        private readonly PdfDocument source;

        public Document()
        {
        }

        /// <summary>
        /// The file is read into memory, so it may be replaced while the document is open.
        /// </summary>
        public Document(string fileName)
        {
            source = PdfDocument.Open(File.ReadAllBytes(fileName));
            for (int i = 1; i <= source.NumberOfPages; i++)
            {
                Pages.Add(new Page(source, i));
            }
        }

        public PageCollection Pages { get; } = new PageCollection();

        /// <summary>
        /// Writes a new PDF holding copies of the pages now in the collection, in their order.
        /// </summary>
        public void Save(string fileName)
        {
            using (PdfDocumentBuilder builder = new PdfDocumentBuilder())
            {
                foreach (Page page in Pages)
                {
                    builder.AddPage(page.Source, page.Number);
                }
                File.WriteAllBytes(fileName, builder.Build());
            }
        }

        /// <summary>
        /// Closes only the PDF this document opened; pages added from other documents stay theirs.
        /// </summary>
        public void Dispose()
        {
            source?.Dispose();
        }
    }
}
