using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf.Text;
using CECommon.Interfaces;
using CECommon.Structures;

namespace EvtaNo.Example
{
    /// <summary>
    /// The workflow host's document process: the imported document tree and the workflow's
    /// options, as the host hands them to a step.
    /// </summary>
    public class DocumentProcess : IDocumentProcess, ISelectedWorkflow
    {
        public List<WorkflowDocument> Attachments { get; } = new List<WorkflowDocument>();
        public int ProcessId { get; set; } = 1;
        public bool IgnoreErrorDocuments { get; set; }
        public ISelectedWorkflow ISelectedWorkflow => this;

        /// <summary>
        /// Every document of the tree that holds media, in a new list on each read.
        /// </summary>
        public List<WorkflowDocument> AllExportDocuments => Flatten(Attachments).Where(d => d.Media.Count > 0).ToList();
        public List<WorkflowDocument> CurrentExportDocuments => AllExportDocuments;

        private static IEnumerable<WorkflowDocument> Flatten(IEnumerable<WorkflowDocument> docs)
        {
            return docs.SelectMany(d => new[] { d }.Concat(Flatten(d.Children)));
        }

        /// <summary>
        /// Imports the files as child documents, one medium each, of a new top-level document. In
        /// place of the recognition step, each PDF medium gets one OCR result holding its pages'
        /// text; a TIFF gets none, as there is no OCR engine here.
        /// </summary>
        public WorkflowDocument Import(string name, IEnumerable<string> files)
        {
            var top = new WorkflowDocument(name, (Medium)null);
            foreach (string file in files)
            {
                var medium = new Medium { FileName = file };
                if (Path.GetExtension(file).ToLower() == ".pdf")
                {
                    medium.OcrResults.Add(ReadText(file));
                }
                top.Children.Add(new WorkflowDocument(Path.GetFileName(file), medium) { Parent = top });
            }
            Attachments.Add(top);

            return top;
        }

        private static OcrResult ReadText(string file)
        {
            var result = new OcrResult { MediaFileName = file, ProfileId = Guid.Empty };
            using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(file))
            {
                for (int i = 1; i <= doc.Pages.Count; i++)
                {
                    var absorber = new TextAbsorber();
                    doc.Pages[i].Accept(absorber);
                    result.Pages.Add(new OcrPage { PageIndex = i - 1, Text = absorber.Text });
                }
            }

            return result;
        }
    }
}
