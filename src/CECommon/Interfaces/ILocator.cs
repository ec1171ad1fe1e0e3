using System;
using System.Collections.Generic;
using System.Threading;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    public interface IAlternative
    {
        int PageIndex { get; set; }
    }

    public interface ILocator
    {
        Guid Id { get; }

        /// <summary>
        /// Finds the locator's hits in the documents whose names match documentFilter, one
        /// alternative per hit with its zero-based page index; with allMatches false it stops at
        /// the first hit.
        /// </summary>
        List<IAlternative> Execute(object context, List<WorkflowDocument> documents, int processId, IProgress<ProgressMessage> progress, CancellationToken ct, bool allMatches, string documentFilter, IDocumentProcess docProcess, bool reportProgress);

        void UpdateFromStored(RulePasteLogic logic);
    }
}
