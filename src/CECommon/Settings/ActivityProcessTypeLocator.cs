using System;
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    /// <summary>
    /// A process type that works through a locator, saved by its id.
    /// </summary>
    [Serializable]
    public abstract class ActivityProcessTypeLocator : ActivityProcessType
    {
        protected Guid locatorId;

        public Guid LocatorId
        {
            get { return locatorId; }
            set { locatorId = value; }
        }

        public abstract ILocator Locator { get; set; }

        /// <summary>
        /// The locator kept with the rule while it is copied, so that pasting can add it where it
        /// is missing.
        /// </summary>
        public ILocator StoredLocator { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            var xeMain = base.SaveToXml(xml);

            var xeLocatorId = xml.CreateElement("LocatorId");
            xeLocatorId.InnerText = locatorId.ToString();
            xeMain.AppendChild(xeLocatorId);

            return xeMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);
            locatorId = SettingsLoader.LoadGuid(xnMain, "LocatorId", optional);

            return this;
        }

        public override void StoreItems()
        {
            base.StoreItems();
            StoredLocator = Locator;
        }

        public override void UnStoreItems()
        {
            base.UnStoreItems();
            StoredLocator = null;
        }
    }
}
