/*
 * Removes either whole workflow documents or selected pages from a document's single PDF or TIF
 * medium, as chosen by the removal settings passed to Execute. Execute loops over the current
 * export documents and hands each one to RemoveDocument or RemovePages, and RemovePages picks the
 * PDF or TIF routine by file extension. Both page routines first collect zero-based page indices
 * from a fixed list, blank-page detection, a locator or a per-page pattern match. They then record
 * those indices on the medium, delete them from the file starting with the highest index, and
 * replace the file under its original name. When no page remains, the document is either detached
 * from its tree through RemoveDocument or an exception is raised.
 */
using CEActRecognition.Engines;
using EvtaNo.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;
using ImageMagick;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace EvtaNo
{
    /// <summary>
    /// Keeps the progress sink, process id and cancellation token given at construction and reuses
    /// them for progress messages, engine, locator and pattern calls, and cancellation checks.
    /// </summary>
    public class Remover : IActivity, IDisposable
    {
        private IProgress<ProgressMessage> progress;
        private int processId;
        private CancellationToken ct;

        /// <summary>
        /// When true, the page routines still rewrite the file and fill RemovedPages but skip
        /// UpdateDeletedPages on the workflow document.
        /// </summary>
        public bool IsTest { get; set; }

        public Remover(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        /// <summary>
        /// Applies the settings' removal type to each document in CurrentExportDocuments and
        /// returns true whenever no exception escapes; a RemovalType matching neither case changes
        /// nothing.
        /// </summary>
        public bool Execute(IDocumentProcess docProcess, CECommon.Settings.SettingsProfile baseSettings, IFieldPopulator pop)
        {
            // baseSettings must be a RemovalSettings; the as cast yields null for any other type.
            RemovalSettings settings = baseSettings as RemovalSettings;

            switch (settings.RemovalType)
            {
                case RemovalTypes.RemoveDocument:
                    foreach (WorkflowDocument doc in docProcess.CurrentExportDocuments)
                    {
                        try
                        {
                            RemoveDocument(docProcess, doc, settings);
                        }
                        catch (Exception ex)
                        {
                            // With IgnoreErrorDocuments set, the failure is absorbed only if at
                            // least one export document other than this one exists: the document
                            // is marked Error, the message becomes its note and a warning is
                            // reported. Otherwise, or with the flag off, the exception is rethrown
                            // and ends Execute.
                            if (docProcess.ISelectedWorkflow.IgnoreErrorDocuments)
                            {
                                if (docProcess.AllExportDocuments.Any(p => p != doc))
                                {
                                    doc.DocumentState.State = CECommon.Structures.DocumentState.DocumentStates.Error;
                                    doc.DocumentState.Note = ex.Message;
                                    progress.Report(new ProgressMessage("Error processing file: " + doc.Media[0].FileName + ". File will be ignored from further processing. Message: " + ex.Message, docProcess.ProcessId, ProgressTypes.Warning));
                                }
                                else
                                    throw;
                            }
                            else
                                throw;
                        }
                    }
                    break;
                case RemovalTypes.RemovePages:
                    foreach (WorkflowDocument doc in docProcess.CurrentExportDocuments)
                    {
                        // This check sits outside the try, so a document without exactly one
                        // medium throws even when error documents are ignored.
                        if (doc.Media.Count != 1)
                        {
                            throw new Exception("Page removal requires 1 file as media");
                        }
                        else
                        {
                            try
                            {
                                progress.Report(new ProgressMessage("Performing page removal: " + Path.GetFileName(doc.Media[0].FileName), processId, ProgressTypes.Info));
                                RemovePages(docProcess, doc, settings.RemovalTypeObject as PageRemovalSettings, settings.ProjectId);
                            }
                            catch(Exception ex)
                            {
                                // Same rule as for document removal: the page failure is recorded
                                // on this document only while other export documents exist.
                                if (docProcess.ISelectedWorkflow.IgnoreErrorDocuments)
                                {
                                    if (docProcess.AllExportDocuments.Any(p => p != doc))
                                    {
                                        doc.DocumentState.State = CECommon.Structures.DocumentState.DocumentStates.Error;
                                        doc.DocumentState.Note = ex.Message;
                                        progress.Report(new ProgressMessage("Error processing file: " + doc.Media[0].FileName + ". File will be ignored from further processing. Message: " + ex.Message, docProcess.ProcessId, ProgressTypes.Warning));
                                    }
                                    else
                                        throw;
                                }
                                else
                                    throw;
                            }
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Chooses the routine from the lowercased extension of the first medium, so ".PDF" and
        /// ".Tif" are accepted too. It returns the zero-based indices that were selected, also when
        /// the document itself was removed because no pages remained.
        /// </summary>
        public List<int> RemovePages(IDocumentProcess docProcess, WorkflowDocument doc, PageRemovalSettings settings, Guid projectId)
        {
            switch (Path.GetExtension(doc.Media.First().FileName.ToLower()))
            {
                case ".pdf":
                    return RemovePagesPdf(doc.Media.First(), settings, doc, docProcess, projectId);
                case ".tiff":
                case ".tif":
                    return RemovePagesTif(doc.Media.First(), settings, doc, docProcess, projectId);
                default:
                    throw new Exception("Page removal requires document media to be TIF or PDF");
            }
        }

        /// <summary>
        /// Detaches currDoc from its parent's Children, or from docProcess.Attachments when it has
        /// no parent, then walks upward and removes each ancestor left without children. Example:
        /// for Attachments → A → B → C, where C is B's only child and B is A's only child, removing
        /// C removes B from A and then A from Attachments. The loop stops when parent becomes null.
        /// </summary>
        public void RemoveDocument(IDocumentProcess docProcess, WorkflowDocument currDoc, RemovalSettings settings)
        {
            // A null docProcess makes this a no-op, and no progress message is reported.
            if (docProcess == null) return;

            progress.Report(new ProgressMessage("Removing document: " + Path.GetFileName(currDoc.Media.First().FileName)));

            WorkflowDocument parent = currDoc.Parent;
            if (parent != null)
            {
                parent.Children.Remove(currDoc);
            }
            else
            {
                docProcess.Attachments.Remove(currDoc);
            }

            // Stops at the first ancestor that still has children, so ancestors shared with other
            // documents keep them.
            while (parent != null && parent.Children.Count == 0)
            {
                if (parent.Parent != null)
                {
                    parent.Parent.Children.Remove(parent);
                }
                else
                {
                    docProcess.Attachments.Remove(parent);
                }
                parent = parent.Parent;
            }
        }

        /// <summary>
        /// Holds nothing to release; the Aspose and Magick objects are disposed inside each method
        /// by using blocks.
        /// </summary>
        public void Dispose()
        {
        }

        #region Private methods
        /// <summary>
        /// Collects zero-based indices according to PageRemovalType, stores them in RemovedPages of
        /// the main document's first medium, deletes them from the PDF and rewrites the file in
        /// place. Aspose numbers pages from 1, so indices are shifted both ways: index - 1 when
        /// collecting and PageIndex + 1 when deleting.
        /// </summary>
        private List<int> RemovePagesPdf(Medium srcFile, PageRemovalSettings settings, WorkflowDocument mainDoc, IDocumentProcess docProcess, Guid projectId)
        {
            List<IAlternative> pagesToRemove = new List<IAlternative>();

            switch (settings.PageRemovalType)
            {
                case PageRemovalTypes.Fixed:
                    PageRemovalTypeFixed options = settings.PageRemovalTypeObject as PageRemovalTypeFixed;
                    int pageCount = 0;
                    // The PDF is opened only to count pages and is closed before the generator
                    // runs.
                    using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(srcFile.FileName))
                    {
                        pageCount = doc.Pages.Count;
                    }
                    // The numbers GenerateProcessPages yields from PagesToRemove, the page count
                    // and Step are treated as one-based, so page 1 becomes index 0.
                    foreach (int index in ProcessPagesGenerator.GenerateProcessPages(options.PagesToRemove, pageCount, options.Step))
                    {
                        pagesToRemove.Add(new Alternative() { PageIndex = index - 1 });
                    }
                    break;
                case PageRemovalTypes.Blank:
                    PageRemovalTypeBlankPage blankPageOptions = settings.PageRemovalTypeObject as PageRemovalTypeBlankPage;

                    // The engine's list replaces pagesToRemove outright, and its PageIndex values
                    // are used as zero-based indices below.
                    pagesToRemove = new OcrEngineAbbyy(progress, processId, ct).GetBlankPagesIndices(srcFile.FileName, blankPageOptions.BlankPageRemoval);
                    break;
                case PageRemovalTypes.Locator:
                    PageRemovalTypeLocator locatorOptions = settings.PageRemovalTypeObject as PageRemovalTypeLocator;
                    WorkflowDocument locatorDoc = new WorkflowDocument(Path.GetFileName(srcFile.FileName), srcFile);

                    // The locator runs on a standalone WorkflowDocument that wraps the source
                    // medium.
                    List<IAlternative> matches = locatorOptions.Locator.Execute(null, new List<WorkflowDocument> { locatorDoc }, processId, progress, ct, true, ".*", docProcess, false);
                    if (matches != null)
                    {
                        // A locator can match the same page several times. Grouping by PageIndex
                        // keeps the first match per page, so no page is deleted twice, and a null
                        // result leaves the list empty.
                        pagesToRemove = matches.GroupBy(p => p.PageIndex).Select(g => g.First()).ToList();
                    }
                    break;
                case PageRemovalTypes.Complex:
                    PageRemovalTypePattern complexOptions = settings.PageRemovalTypeObject as PageRemovalTypePattern;
                    // One temporary single-page file is reused for every page and deleted after
                    // the loop, also when the loop fails.
                    string tmpFileName = srcFile.FileName + "_tmp.pdf";
                    // Gathers the OCR results handled in the loop, one per ProfileId, so they can
                    // be merged back into the source medium afterwards.
                    List<OcrResult> ocrResult = new List<OcrResult>();

                    try
                    {
                        using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(srcFile.FileName))
                        {
                            // i runs from 1 to Count because Aspose pages start at 1, while OCR
                            // pages use i - 1; for i = 3 the OCR page with PageIndex 2 is used.
                            for (int i = 1; i <= doc.Pages.Count; i++)
                            {
                                ct.ThrowIfCancellationRequested();

                                using (Aspose.Pdf.Document tmpDoc = new Aspose.Pdf.Document())
                                {
                                    // Each pass copies only page i into a fresh document and
                                    // overwrites the same temporary file.
                                    tmpDoc.Pages.Add(doc.Pages[i]);
                                    tmpDoc.Save(tmpFileName);

                                    // The pattern gets a parent document with one child, and that
                                    // child receives this page's OCR results.
                                    WorkflowDocument testDoc = new WorkflowDocument(Path.GetFileName(tmpFileName), tmpFileName);
                                    testDoc.Children.Add(new WorkflowDocument(Path.GetFileName(tmpFileName), tmpFileName));

                                    foreach (OcrResult res in srcFile.OcrResults)
                                    {
                                        // The single-page file has only page 0, so the matching OCR
                                        // page is renumbered to 0 before the pattern sees it. The page
                                        // object is shared, not copied, so its index changes on the
                                        // source result too until it is set back below, also when
                                        // the pattern throws.
                                        OcrPage page = res.Pages.FirstOrDefault(p => p.PageIndex == i - 1);
                                        if (page != null)
                                        {
                                            page.PageIndex = 0;
                                            OcrResult newRes = new OcrResult { MediaFileName = tmpFileName, ProfileId = res.ProfileId };
                                            newRes.Pages.Add(page);
                                            newRes.ResultType = res.ResultType;
                                            testDoc.Children.Last().Media[0].OcrResults.Add(newRes);
                                        }
                                    }

                                    try
                                    {
                                        if (complexOptions.Pattern.IsMatch(testDoc, true, progress, ct, projectId, docProcess, true))
                                        {
                                            pagesToRemove.Add(new Alternative() { PageIndex = i - 1 });
                                        }
                                    }
                                    finally
                                    {
                                        //store dummy ocr results
                                        foreach (OcrResult res in testDoc.Children.First().Media[0].OcrResults)
                                        {
                                            // Every result on the child after matching is set back
                                            // to the real page index and gathered by ProfileId.
                                            // The first result per profile becomes the container
                                            // and later pages are appended to it; each result must
                                            // hold at least one page here.
                                            res.Pages.First().PageIndex = i - 1;

                                            OcrResult existingRes = ocrResult.FirstOrDefault(p => p.ProfileId.Equals(res.ProfileId));
                                            if (existingRes != null)
                                            {
                                                existingRes.Pages.Add(res.Pages.First());
                                            }
                                            else
                                            {
                                                ocrResult.Add(res);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Runs only after every page was tested, so a cancellation or exception
                        // inside the loop skips the merge.
                        UpdateOcrResults(srcFile, mainDoc, ocrResult);
                    }
                    finally
                    {
                        File.Delete(tmpFileName);
                    }
                    break;
            }

            // RemovedPages is replaced with the selected indices in the order they were found,
            // before any deletion and even when the list is empty.
            List<int> removedPages = pagesToRemove.Select(p => p.PageIndex).ToList();
            mainDoc.Media.First().RemovedPages.Clear();
            mainDoc.Media.First().RemovedPages.AddRange(removedPages);

            // Deleting from the highest index down keeps lower indices valid. For indices 1 and 3
            // in a five-page file, Aspose page 4 goes first and then page 2; in ascending order
            // the second delete would hit the wrong page.
            IOrderedEnumerable<IAlternative> toRemove = pagesToRemove.OrderByDescending(p => p.PageIndex);
            progress.Report(new ProgressMessage("Pages to remove found: " + pagesToRemove.Count, processId, ProgressTypes.Info));

            if (toRemove.Count() > 0)
            {
                using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(srcFile.FileName))
                {
                    foreach (IAlternative page in toRemove)
                    {
                        doc.Pages.Delete(page.PageIndex + 1);
                    }

                    // When every page was selected the file is not rewritten. An
                    // EmptyMediaHandling value other than the two handled leaves both the file and
                    // the document as they are.
                    if (doc.Pages.Count == 0)
                    {
                        switch (settings.EmptyMediaHandling)
                        {
                            case EmptyMediaHandling.RemoveDocument:
                                progress.Report(new ProgressMessage("Document '" + Path.GetFileName(srcFile.FileName) + "' contains no more pages and will be removed", processId, ProgressTypes.Warning));
                                RemoveDocument(docProcess, mainDoc, null);
                                break;
                            case EmptyMediaHandling.ThrowError:
                                throw new Exception("Document '" + Path.GetFileName(srcFile.FileName) + "' contains no more pages");
                        }
                    }
                    else
                    {
                        // The result is saved beside the source and then moved over it, so the
                        // medium's FileName still points to the edited file.
                        doc.Save(srcFile.FileName + "_rem.pdf");
                        File.Delete(srcFile.FileName);
                        File.Move(srcFile.FileName + "_rem.pdf", srcFile.FileName);

                        if (!IsTest)
                        {
                            // UpdateDeletedPages receives the same zero-based indices that were
                            // stored in RemovedPages.
                            mainDoc.UpdateDeletedPages(srcFile, removedPages);
                        }
                    }
                }
            }

            return removedPages;
        }

        /// <summary>
        /// Merges collected OCR results into the source medium. A result whose ProfileId is new is
        /// added whole; otherwise only pages with a PageIndex the existing result lacks are
        /// appended, so an index already present is not added again.
        /// </summary>
        private static void UpdateOcrResults(Medium srcFile, WorkflowDocument mainDoc, List<OcrResult> ocrResult)
        {
            foreach (OcrResult res in ocrResult)
            {
                OcrResult existingRes = srcFile.OcrResults.FirstOrDefault(p => p.ProfileId.Equals(res.ProfileId));
                if (existingRes != null)
                {
                    foreach (OcrPage page in res.Pages)
                    {
                        if (!existingRes.Pages.Any(p => p.PageIndex == page.PageIndex))
                        {
                            existingRes.Pages.Add(page);
                        }
                    }
                }
                else
                {
                    srcFile.OcrResults.Add(res);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the PDF routine, using Magick.NET frames instead of Aspose
        /// pages. Frames are indexed from 0, so page numbers and PageIndex need no conversion.
        /// </summary>
        private List<int> RemovePagesTif(Medium srcFile, PageRemovalSettings settings, WorkflowDocument mainDoc, IDocumentProcess docProcess, Guid projectId)
        {
            List<IAlternative> pagesToRemove = new List<IAlternative>();

            switch (settings.PageRemovalType)
            {
                case PageRemovalTypes.Fixed:
                    PageRemovalTypeFixed options = settings.PageRemovalTypeObject as PageRemovalTypeFixed;
                    int pageCount = 0;
                    using (MagickImageCollection doc = new MagickImageCollection(srcFile.FileName))
                    {
                        pageCount = doc.Count;
                    }
                    // As in the PDF routine, the generated numbers are shifted to zero-based frame
                    // indices.
                    foreach (int index in ProcessPagesGenerator.GenerateProcessPages(options.PagesToRemove, pageCount, options.Step))
                    {
                        pagesToRemove.Add(new Alternative() { PageIndex = index - 1 });
                    }
                    break;
                case PageRemovalTypes.Blank:
                    PageRemovalTypeBlankPage blankPageOptions = settings.PageRemovalTypeObject as PageRemovalTypeBlankPage;

                    pagesToRemove = new OcrEngineAbbyy(progress, processId, ct).GetBlankPagesIndices(srcFile.FileName, blankPageOptions.BlankPageRemoval);
                    break;
                case PageRemovalTypes.Locator:
                    PageRemovalTypeLocator locatorOptions = settings.PageRemovalTypeObject as PageRemovalTypeLocator;
                    WorkflowDocument locatorDoc = new WorkflowDocument(Path.GetFileName(srcFile.FileName), srcFile);

                    List<IAlternative> matches = locatorOptions.Locator.Execute(null, new List<WorkflowDocument> { locatorDoc }, processId, progress, ct, true, ".*", docProcess, false);
                    if (matches != null)
                    {
                        pagesToRemove = matches.GroupBy(p => p.PageIndex).Select(g => g.First()).ToList();
                    }
                    break;
                case PageRemovalTypes.Complex:
                    PageRemovalTypePattern complexOptions = settings.PageRemovalTypeObject as PageRemovalTypePattern;
                    // One temporary single-frame TIF is reused for every frame and deleted in the
                    // finally block below, also when the loop fails.
                    string tmpFileName = srcFile.FileName + "_tmp.tif";
                    List<OcrResult> ocrResult = new List<OcrResult>();

                    try
                    {
                        using (MagickImageCollection doc = new MagickImageCollection())
                        {
                            doc.Read(srcFile.FileName);
                            // i is already zero-based, so frame i and OCR page i refer to the same
                            // page.
                            for (int i = 0; i < doc.Count; i++)
                            {
                                ct.ThrowIfCancellationRequested();

                                using (Aspose.Pdf.Document tmpDoc = new Aspose.Pdf.Document())
                                {
                                    // Writes only frame i, overwriting the temporary file from the
                                    // previous pass.
                                    doc[i].Write(tmpFileName);

                                    WorkflowDocument testDoc = new WorkflowDocument(Path.GetFileName(tmpFileName), tmpFileName);
                                    testDoc.Children.Add(new WorkflowDocument(Path.GetFileName(tmpFileName), tmpFileName));

                                    foreach (OcrResult res in srcFile.OcrResults)
                                    {
                                        // The shared OCR page is renumbered to 0 for the test and
                                        // set back to i in the finally block, as in the PDF
                                        // routine.
                                        OcrPage page = res.Pages.FirstOrDefault(p => p.PageIndex == i);
                                        if (page != null)
                                        {
                                            page.PageIndex = 0;
                                            OcrResult newRes = new OcrResult { ProfileId = res.ProfileId };
                                            newRes.Pages.Add(page);
                                            newRes.ResultType = res.ResultType;
                                            testDoc.Children.Last().Media[0].OcrResults.Add(newRes);
                                        }
                                    }

                                    try
                                    {
                                        if (complexOptions.Pattern.IsMatch(testDoc, true, progress, ct, projectId, docProcess, true))
                                        {
                                            pagesToRemove.Add(new Alternative() { PageIndex = i });
                                        }
                                    }
                                    finally
                                    {
                                        //store dummy ocr results
                                        foreach (OcrResult res in testDoc.Children.First().Media[0].OcrResults)
                                        {
                                            // Restores the real frame index even if the pattern
                                            // threw, then gathers the result by ProfileId.
                                            res.Pages.First().PageIndex = i;

                                            OcrResult existingRes = ocrResult.FirstOrDefault(p => p.ProfileId.Equals(res.ProfileId));
                                            if (existingRes != null)
                                            {
                                                existingRes.Pages.Add(res.Pages.First());
                                            }
                                            else
                                            {
                                                ocrResult.Add(res);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Merges only after every frame was tested.
                        UpdateOcrResults(srcFile, mainDoc, ocrResult);
                    }
                    finally
                    {
                        File.Delete(tmpFileName);
                    }

                    break;
            }

            List<int> removedPages = pagesToRemove.Select(p => p.PageIndex).ToList();
            mainDoc.Media.First().RemovedPages.Clear();
            mainDoc.Media.First().RemovedPages.AddRange(removedPages);

            // Frames are removed from the highest index down. Removing 0 and 2 from three frames
            // drops frame 2 and then frame 0, leaving the original frame 1.
            IOrderedEnumerable<IAlternative> toRemove = pagesToRemove.OrderByDescending(p => p.PageIndex);
            progress.Report(new ProgressMessage("Pages to remove found: " + pagesToRemove.Count, processId, ProgressTypes.Info));

            if (toRemove.Any())
            {
                using (MagickImageCollection doc = new MagickImageCollection(srcFile.FileName))
                {
                    foreach (IAlternative page in toRemove)
                    {
                        doc.RemoveAt(page.PageIndex);
                    }

                    // If no frames remain, the file is left untouched and EmptyMediaHandling
                    // decides between removing the document and throwing.
                    if (doc.Count == 0)
                    {
                        switch (settings.EmptyMediaHandling)
                        {
                            case EmptyMediaHandling.RemoveDocument:
                                progress.Report(new ProgressMessage("Document '" + Path.GetFileName(srcFile.FileName) + "' contains no more pages and will be removed", processId, ProgressTypes.Warning));
                                RemoveDocument(docProcess, mainDoc, null);
                                break;
                            case EmptyMediaHandling.ThrowError:
                                throw new Exception("Document '" + Path.GetFileName(srcFile.FileName) + "' contains no more pages");
                        }
                    }
                    else
                    {
                        // The result is written under a temporary name first and then moved over
                        // the source, so the medium keeps its file name.
                        doc.Write(srcFile.FileName + "_rem.tif");
                        File.Delete(srcFile.FileName);
                        File.Move(srcFile.FileName + "_rem.tif", srcFile.FileName);

                        if (!IsTest)
                        {
                            mainDoc.UpdateDeletedPages(srcFile, removedPages);
                        }
                    }
                }
            }

            // Returns the indices stored in RemovedPages, also when the document was removed
            // because it had no frames left.
            return removedPages;
        }
        #endregion
    }
}
