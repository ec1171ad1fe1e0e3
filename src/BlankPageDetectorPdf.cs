/*
 * Scans the PDF named by the first media entry page by page and returns one alternative per page
 * judged blank, carrying its zero-based position. A page is blank when it has no text and either
 * has no content operators and no annotations, or has only pure-white images and only white
 * content colours. Before each page the cancellation token is checked and progress is reported
 * under the process id given at construction.
 */
using CECommon.Interfaces;
using Aspose.Pdf.Text;
using CECommon.Structures;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace EvtaNo;

public class BlankPageDetectorPdf
{
    private readonly IProgress<ProgressMessage>? progress;
    private readonly int processId;
    private readonly CancellationToken ct;

    public BlankPageDetectorPdf(IProgress<ProgressMessage>? progress, int processId, CancellationToken ct)
    {
        this.progress = progress;
        this.processId = processId;
        this.ct = ct;
    }

    public List<IAlternative> Execute(WorkflowDocument file)
    {
        List<IAlternative> res = new List<IAlternative>();
        using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(file.Media[0].FileName))
        {
            // Zero-based count of pages visited, used both in progress text and as the reported
            // PageIndex.
            int pageNumber = 0;
            foreach (Aspose.Pdf.Page page in doc.Pages)
            {
                // Cancelling throws here, discarding pages found so far; the using block still
                // disposes the document.
                ct.ThrowIfCancellationRequested();
                progress?.Report(new ProgressMessage("Checking page: " + pageNumber.ToString(), processId));

                if (IsBlankPage(page))
                {
                    res.Add(new Alternative() { PageIndex = pageNumber });
                }
                page.Dispose();
                pageNumber++;
            }
        }
        return res;
    }

    /// <summary>
    /// False when the page's content sets a fill or stroke colour that is not white: gray and RGB
    /// components are white at 1, CMYK (k, K) at 0 0 0 0.
    /// </summary>
    private bool HasOnlyWhiteColor(Aspose.Pdf.Page page)
    {
        foreach (Aspose.Pdf.Operator op in page.Contents)
        {
            // The lowercase comparison makes both k and K use 0 as white; every other operator
            // uses 1.
            double white = op.Name.ToLower() == "k" ? 0 : 1;
            if (op.Color.Any(c => c != white))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsWhiteImage(Aspose.Pdf.XImage image)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            // The image is re-encoded into memory so a Bitmap can decode it for per-pixel checks.
            image.Save(ms);

            using (Bitmap bmp = new Bitmap(ms))
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        Color pixel = bmp.GetPixel(x, y);

                        // Alpha is ignored; a pixel such as (254, 255, 255) already makes the
                        // image non-white.
                        if (pixel.R != 255 || pixel.G != 255 || pixel.B != 255)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    private bool HasOnlyWhiteImages(Aspose.Pdf.Page page)
    {
        // A page without images passes this check.
        if (page.Resources.Images.Count == 0)
        {
            return true;
        }

        foreach (Aspose.Pdf.XImage image in page.Resources.Images)
        {
            if (!IsWhiteImage(image))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsBlankPage(Aspose.Pdf.Page page)
    {
        // Since && binds tighter than ||, either emptiness test suffices, but the no-text test
        // always applies.
        return (page.Contents.Count == 0 && page.Annotations.Count == 0 || HasOnlyWhiteImages(page) && HasOnlyWhiteColor(page)) && PdfPageHasNoText(page);
    }

    private bool PdfPageHasNoText(Aspose.Pdf.Page page)
    {
        TextAbsorber textAbsorber = new TextAbsorber();
        page.Accept(textAbsorber);
        // Text made only of whitespace counts as no text.
        if(textAbsorber.Text.Trim().Length == 0)
        {
            return true;
        }
        return false;
    }
}
