using System;
using System.Collections.Generic;
using System.Threading;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public abstract class BaseLocator : ILocator
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public abstract List<IAlternative> Execute(object context, List<WorkflowDocument> documents, int processId, IProgress<ProgressMessage> progress, CancellationToken ct, bool allMatches, string documentFilter, IDocumentProcess docProcess, bool reportProgress);

        /// <summary>
        /// A locator that refers to no further stored items has nothing to update when pasted.
        /// </summary>
        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }
    }
}
