using System;
using System.Xml;
using CECommon;
using CECommon.Settings;

namespace CEActImageCleanup.Settings.Filters
{
    /// <summary>
    /// Blank-page detection options: the image cleanup advanced settings profile to use.
    /// </summary>
    [Serializable]
    public class BlankPageRemoval
    {
        public Guid ImageCleanupAdvancedSettingsId { get; set; }

        public XmlElement SaveToXml(XmlDocument xml)
        {
            var xeMain = xml.CreateElement("BlankPageRemoval");

            var xeId = xml.CreateElement("ImageCleanupAdvancedSettingsId");
            xeId.InnerText = ImageCleanupAdvancedSettingsId.ToString();
            xeMain.AppendChild(xeId);

            return xeMain;
        }

        public BlankPageRemoval LoadFromXml(XmlNode xnMain, bool optional)
        {
            ImageCleanupAdvancedSettingsId = SettingsLoader.LoadGuid(xnMain, "ImageCleanupAdvancedSettingsId", optional);

            return this;
        }

        // The profile is referred to by id only and belongs to the host's image cleanup settings,
        // so the filter holds no item of its own to store, unstore or update when pasted.
        public void StoreItems()
        {
        }

        public void UnstoreItems()
        {
        }

        public void UpdateFromStored(RulePasteLogic logic)
        {
        }
    }
}
