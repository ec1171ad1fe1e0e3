/*
 * Base settings for object removal, where every virtual member is a no-op or gives a default
 * answer (an empty element, this, an empty list or false). Subclasses override only the members
 * that apply to them.
 */
using CECommon;
using CECommon.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvtaNo.Settings
{
    [Serializable]
    public class ObjectRemovalSettings
    {
        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            // The element is named after the runtime type, so a DocumentRemovalSettings instance
            // writes a DocumentRemovalSettings element.
            XmlElement xeMain = xml.CreateElement(GetType().Name);

            return xeMain;
        }

        /// <summary>
        /// Reads nothing from xnMain, ignores optional, and returns this so callers can use the
        /// result as the loaded instance.
        /// </summary>
        public virtual ObjectRemovalSettings LoadFromXml(XmlNode xnMain, bool optional)
        {
            return this;
        }

        /// <summary>
        /// An empty list means the settings raise no validation results.
        /// </summary>
        public virtual List<ValidateResult> Validate()
        {
            return new List<ValidateResult>();
        }

        public virtual void StoreItems()
        {
        }

        public virtual void UnStoreItems()
        {
        }

        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }

        public virtual bool HasLocatorId(Guid id)
        {
            return false;
        }

        public virtual void ReplaceLocatorId(Guid oldId, Guid newId)
        {
        }

        public virtual bool HasProfileId(Guid id)
        {
            return false;
        }

        public virtual void ReplaceProfileId(Guid oldId, Guid newId)
        {
        }
    }
}
