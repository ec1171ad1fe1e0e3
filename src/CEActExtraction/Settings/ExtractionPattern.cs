/*
 * Evaluates a tree of locator conditions against a workflow document and saves or loads that tree
 * as nested Pattern XML elements. IsMatch looks up its own locator in the static
 * LocatorsCollection, so locators must be registered there before a match runs. It then recurses
 * into every sub-pattern and combines all results by MatchLogic. HasLocatorId and ReplaceLocatorId
 * walk the same tree to find or rewrite locator references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActExtraction.Settings
{
    /// <summary>
    /// Saved as its integer value, so All is 0 and Any is 1 in the XML, and reordering the members
    /// would change what saved rules mean.
    /// </summary>
    public enum MatchLogic
    {
        All,
        Any
    }

    /// <summary>
    /// A tree of conditions: its own locator, if set, and its sub-patterns, combined by MatchLogic.
    /// A pattern with no condition matches nothing.
    /// </summary>
    [Serializable]
    public class ExtractionPattern : IExtractionPattern
    {
        public Guid Id { get; set; }
        public MatchLogic MatchLogic { get; set; }
        public Guid LocatorId { get; set; }
        public List<ExtractionPattern> Patterns { get; } = new List<ExtractionPattern>();

        /// <summary>
        /// The locator runs on the document's children when searchChildren is set, else on the
        /// document itself; a locator missing from the collection finds nothing.
        /// </summary>
        public bool IsMatch(WorkflowDocument doc, bool searchChildren, IProgress<ProgressMessage> progress, CancellationToken ct, Guid projectId, IDocumentProcess docProcess, bool reportProgress)
        {
            var conditions = new List<bool>();

            // Guid.Empty marks a pattern with no locator of its own, and only its sub-patterns
            // then count.
            if (!LocatorId.Equals(Guid.Empty))
            {
                ILocator locator = LocatorsCollection.GetItem(LocatorId);
                List<WorkflowDocument> docs = searchChildren ? doc.Children : new List<WorkflowDocument> { doc };
                // The filter ".*" admits every document name, and allMatches false lets the
                // locator stop at its first hit, since only whether any hit exists matters.
                conditions.Add(locator != null && locator.Execute(projectId, docs, docProcess.ProcessId, progress, ct, false, ".*", docProcess, reportProgress).Count > 0);
            }

            // Every sub-pattern is evaluated even when the outcome is already decided, because
            // AddRange runs the whole Select before the results are combined.
            conditions.AddRange(Patterns.Select(p => p.IsMatch(doc, searchChildren, progress, ct, projectId, docProcess, reportProgress)));

            // For example, conditions [true, false] give false under All and true under Any. An
            // empty list gives false, not the true that All alone would return for an empty list.
            return conditions.Count > 0 && (MatchLogic == MatchLogic.All ? conditions.All(c => c) : conditions.Any(c => c));
        }

        public bool HasLocatorId(Guid id)
        {
            return LocatorId.Equals(id) || Patterns.Any(p => p.HasLocatorId(id));
        }

        public void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            if (LocatorId.Equals(oldId)) LocatorId = newId;
            Patterns.ForEach(p => p.ReplaceLocatorId(oldId, newId));
        }

        public XmlElement SaveToXml(XmlDocument xml)
        {
            var xeMain = xml.CreateElement("Pattern");

            var xeId = xml.CreateElement("Id");
            xeId.InnerText = Id.ToString();
            xeMain.AppendChild(xeId);

            var xeMatchLogic = xml.CreateElement("MatchLogic");
            xeMatchLogic.InnerText = ((int)MatchLogic).ToString();
            xeMain.AppendChild(xeMatchLogic);

            var xeLocatorId = xml.CreateElement("LocatorId");
            xeLocatorId.InnerText = LocatorId.ToString();
            xeMain.AppendChild(xeLocatorId);

            Patterns.ForEach(p => xeMain.AppendChild(p.SaveToXml(xml)));

            return xeMain;
        }

        /// <summary>
        /// The loaded sub-patterns replace the current ones.
        /// </summary>
        public IExtractionPattern LoadFromXml(XmlNode xnMain, bool optional)
        {
            // With optional set, a missing element loads as Guid.Empty or 0, which means no
            // locator and All logic.
            Id = SettingsLoader.LoadGuid(xnMain, "Id", optional);
            MatchLogic = (MatchLogic)SettingsLoader.LoadInteger(xnMain, "MatchLogic", optional);
            LocatorId = SettingsLoader.LoadGuid(xnMain, "LocatorId", optional);

            Patterns.Clear();
            // Only direct child Pattern elements are read here, and each one loads its own
            // sub-patterns recursively.
            foreach (XmlNode xnPattern in xnMain.SelectNodes("Pattern"))
            {
                Patterns.Add((ExtractionPattern)new ExtractionPattern().LoadFromXml(xnPattern, optional));
            }

            return this;
        }
    }
}
