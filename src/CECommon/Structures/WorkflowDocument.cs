using System.Collections.Generic;
using System.Linq;

namespace CECommon.Structures
{
    public class WorkflowDocument
    {
        /// <summary>
        /// A null medium gives a document without media, such as a folder of child documents.
        /// </summary>
        public WorkflowDocument(string name, Medium medium)
        {
            Name = name;
            if (medium != null) Media.Add(medium);
        }

        public WorkflowDocument(string name, string fileName) : this(name, new Medium { FileName = fileName })
        {
        }

        public string Name { get; set; }
        public List<Medium> Media { get; } = new List<Medium>();
        public List<WorkflowDocument> Children { get; } = new List<WorkflowDocument>();
        public WorkflowDocument Parent { get; set; }
        public DocumentState DocumentState { get; } = new DocumentState();

        /// <summary>
        /// After the zero-based removedPages were deleted from the medium's file, drops them from
        /// its OCR results and renumbers the pages after them so indices match the new file.
        /// </summary>
        public void UpdateDeletedPages(Medium medium, List<int> removedPages)
        {
            foreach (OcrResult result in medium.OcrResults)
            {
                result.Pages.RemoveAll(p => removedPages.Contains(p.PageIndex));
                foreach (OcrPage page in result.Pages)
                {
                    page.PageIndex -= removedPages.Count(r => r < page.PageIndex);
                }
            }
        }
    }

    public class DocumentState
    {
        public enum DocumentStates
        {
            Ok,
            Error
        }

        public DocumentStates State { get; set; }
        public string Note { get; set; }
    }
}
