/*
 * Declares a locator pattern that can test a document and find or rename its locator ids, and a
 * settings object that validates itself. Both save to an XmlElement and load from an XmlNode,
 * where optional tolerates missing elements.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    public interface IExtractionPattern
    {
        bool IsMatch(WorkflowDocument doc, bool searchChildren, IProgress<ProgressMessage> progress, CancellationToken ct, Guid projectId, IDocumentProcess docProcess, bool reportProgress);
        bool HasLocatorId(Guid id);
        void ReplaceLocatorId(Guid oldId, Guid newId);
        XmlElement SaveToXml(XmlDocument xml);
        IExtractionPattern LoadFromXml(XmlNode xnMain, bool optional);
    }

    public interface ISettingsObject
    {
        XmlElement SaveToXml(XmlDocument xml);
        ISettingsObject LoadFromXml(XmlNode xnMain, bool optional);
        List<ValidateResult> Validate();
    }
}
