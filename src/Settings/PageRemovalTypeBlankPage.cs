/*
 * Page-removal method for blank pages. It carries a BlankPageRemoval filter settings object from
 * the image-cleanup library and forwards XML save/load, store, unstore and paste updates to it
 * after the base class has handled each call.
 */
using System.Xml;
using CECommon.Settings;
using CEActImageCleanup.Settings.Filters;
using CECommon.Interfaces;
using CECommon;

namespace EvtaNo.Settings
{
    [System.Serializable]
    public class PageRemovalTypeBlankPage : ActivityProcessType
    {
        public PageRemovalTypeBlankPage()
        {
            BlankPageRemoval = new BlankPageRemoval();
        }

        public BlankPageRemoval BlankPageRemoval { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            var xmlRlt = base.SaveToXml(xml);

            xmlRlt.AppendChild(BlankPageRemoval.SaveToXml(xml));

            return xmlRlt;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // The filter is replaced by whatever its LoadFromXml returns for the BlankPageRemoval
            // child node. The as cast leaves null if that result is of another type.
            BlankPageRemoval = BlankPageRemoval.LoadFromXml(xnMain.SelectSingleNode("BlankPageRemoval"), optional) as BlankPageRemoval;

            return this;
        }

        public override void StoreItems()
        {
            base.StoreItems();
            BlankPageRemoval.StoreItems();
        }

        public override void UnStoreItems()
        {
            base.UnStoreItems();
            BlankPageRemoval.UnstoreItems();
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            base.UpdateFromStored(logic);
            BlankPageRemoval.UpdateFromStored(logic);
        }
    }
}
