/*
 * Adds no state to ObjectRemovalSettings: saving and loading defer to the base, and LoadFromXml
 * returns this same instance.
 */
using System;
using System.Xml;

namespace EvtaNo.Settings
{
    [Serializable]
    public class DocumentRemovalSettings : ObjectRemovalSettings
    {
        public override XmlElement SaveToXml(XmlDocument xml)
        {
            return base.SaveToXml(xml);
        }

        public override ObjectRemovalSettings LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            return this;
        }
    }
}
