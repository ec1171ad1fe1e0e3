using System;
using System.Collections.Generic;
using System.Xml;

namespace CECommon.Settings
{
    /// <summary>
    /// Base of the options of one way a step works. Its XML element is always named
    /// ActivityProcessType; the step saves which type it is beside it.
    /// </summary>
    [Serializable]
    public class ActivityProcessType
    {
        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            return xml.CreateElement("ActivityProcessType");
        }

        public virtual ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            return this;
        }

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
    }
}
