/*
 * Scans the OCR page text of the documents that pass the name filter, adding one alternative per
 * regular-expression match, and optionally reports each hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    /// <summary>
    /// Finds the pages whose OCR text matches a regular expression, in the OCR results of the
    /// documents' media; each match on a page is one hit.
    /// </summary>
    [Serializable]
    public class RegexLocator : BaseLocator
    {
        public string Expression { get; set; }

        public override List<IAlternative> Execute(object context, List<WorkflowDocument> documents, int processId, IProgress<ProgressMessage> progress, CancellationToken ct, bool allMatches, string documentFilter, IDocumentProcess docProcess, bool reportProgress)
        {
            var hits = new List<IAlternative>();

            // documentFilter is itself a regular expression tested against the document name.
            foreach (WorkflowDocument doc in documents.Where(d => Regex.IsMatch(d.Name, documentFilter)))
            {
                // Cancellation is checked once per document, not per page.
                ct.ThrowIfCancellationRequested();

                // Pages come from every OCR result of every medium, so a page recognised under two
                // profiles is searched twice.
                foreach (OcrPage page in doc.Media.SelectMany(m => m.OcrResults).SelectMany(r => r.Pages))
                {
                    // Each match counts, so a page with three matches yields three alternatives
                    // with the same PageIndex.
                    foreach (Match match in Regex.Matches(page.Text, Expression))
                    {
                        hits.Add(new Alternative() { PageIndex = page.PageIndex });
                        if (reportProgress) progress?.Report(new ProgressMessage("Locator hit on page: " + page.PageIndex, processId));
                        // With allMatches false the method returns after the first match, holding
                        // exactly one hit.
                        if (!allMatches) return hits;
                    }
                }
            }

            return hits;
        }
    }
}
