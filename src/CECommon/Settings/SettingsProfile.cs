using System;
using System.Collections.Generic;
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    /// <summary>
    /// Base of a rule's settings: the project it belongs to, its XML and the hooks a rule overrides
    /// to validate, to carry the items it refers to when copied and pasted, and to follow renamed
    /// locators and profiles.
    /// </summary>
    [Serializable]
    public class SettingsProfile : ISettingsObject
    {
        public Guid ProjectId { get; set; }

        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            return SaveBaseToXml(xml, xml.CreateElement(GetType().FullName));
        }

        public virtual ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);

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

        public XmlElement SaveBaseToXml(XmlDocument xml, XmlElement xeMain)
        {
            var xeProjectId = xml.CreateElement("ProjectId");
            xeProjectId.InnerText = ProjectId.ToString();
            xeMain.AppendChild(xeProjectId);

            return xeMain;
        }

        public void LoadBaseToXml(XmlNode xnMain)
        {
            ProjectId = SettingsLoader.LoadGuid(xnMain, "ProjectId", true);
        }
    }
}
