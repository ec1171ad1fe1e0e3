using System.Collections.Generic;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    /// <summary>
    /// The host's documents of one process. The export document lists are lists of their own, so
    /// documents may be removed from the tree while a step loops over them.
    /// </summary>
    public interface IDocumentProcess
    {
        List<WorkflowDocument> CurrentExportDocuments { get; }
        List<WorkflowDocument> AllExportDocuments { get; }
        List<WorkflowDocument> Attachments { get; }
        int ProcessId { get; }
        ISelectedWorkflow ISelectedWorkflow { get; }
    }

    public interface ISelectedWorkflow
    {
        bool IgnoreErrorDocuments { get; }
    }
}
