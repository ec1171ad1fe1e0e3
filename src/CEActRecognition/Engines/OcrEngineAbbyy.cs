using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CEActImageCleanup.Settings.Filters;
using CECommon.Interfaces;
using CECommon.Structures;
using EvtaNo;
using ImageMagick;

namespace CEActRecognition.Engines
{
    /// <summary>
    /// Blank-page detection. The ABBYY engine is not available here: PDF pages go through
    /// BlankPageDetectorPdf, and a TIFF frame counts as blank when every pixel is white.
    /// </summary>
    public class OcrEngineAbbyy
    {
        private readonly IProgress<ProgressMessage> progress;
        private readonly int processId;
        private readonly CancellationToken ct;

        public OcrEngineAbbyy(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        /// <summary>
        /// Zero-based indices of the blank pages of a PDF or TIFF file.
        /// </summary>
        public List<IAlternative> GetBlankPagesIndices(string fileName, BlankPageRemoval settings)
        {
            if (Path.GetExtension(fileName).ToLower() == ".pdf")
            {
                return new BlankPageDetectorPdf(progress, processId, ct).Execute(new WorkflowDocument(Path.GetFileName(fileName), fileName));
            }

            var res = new List<IAlternative>();
            using (MagickImageCollection frames = new MagickImageCollection(fileName))
            {
                for (int i = 0; i < frames.Count; i++)
                {
                    ct.ThrowIfCancellationRequested();

                    // As for PDF images, only R, G and B all 255 count as white.
                    using (IPixelCollection<byte> pixels = frames[i].GetPixels())
                    {
                        if (pixels.ToByteArray("RGB").All(v => v == 255))
                        {
                            res.Add(new Alternative() { PageIndex = i });
                        }
                    }
                }
            }

            return res;
        }
    }
}
