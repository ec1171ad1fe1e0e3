using System;
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    /// <summary>
    /// A process type that works through a pattern of locators, saved as its Pattern element.
    /// </summary>
    [Serializable]
    public class ActivityProcessTypePattern : ActivityProcessType
    {
        public IExtractionPattern Pattern { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            var xeMain = base.SaveToXml(xml);
            xeMain.AppendChild(Pattern.SaveToXml(xml));

            return xeMain;
        }

        /// <summary>
        /// A missing Pattern element leaves the current pattern in place.
        /// </summary>
        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            var xnPattern = xnMain.SelectSingleNode("Pattern");
            if (xnPattern != null)
            {
                Pattern.LoadFromXml(xnPattern, optional);
            }

            return this;
        }
    }
}
