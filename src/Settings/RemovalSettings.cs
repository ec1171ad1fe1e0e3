/*
 * Top-level removal profile that chooses between removing whole documents and removing pages, and
 * holds the matching ObjectRemovalSettings in RemovalTypeObject. The RemovalType setter creates a
 * fresh DocumentRemovalSettings or PageRemovalSettings. XML, validation, store/unstore, paste and
 * id-lookup calls are then forwarded to that object, most of them after the base profile's own
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;

namespace EvtaNo.Settings
{
    [System.Serializable]
    public class RemovalSettings : SettingsProfile
    {
        public RemovalSettings()
        {
            // Runs through the setter and creates a DocumentRemovalSettings object, so a new
            // profile defaults to removing documents.
            RemovalType = RemovalTypes.RemoveDocument;
        }

        public string RemovalTypeString
        {
            get { return RemovalType.ToString(); }
            // Enum.Parse accepts names such as "RemovePages" and throws on an unknown name. A
            // number other than 0 or 1 parses, but then reaches the setter's default case and
            // throws.
            set { RemovalType = (RemovalTypes) Enum.Parse(typeof (RemovalTypes), value); }
        }

        private RemovalTypes removalType;
        public RemovalTypes RemovalType
        {
            get { return removalType; }
            set
            {
                removalType = value;

                switch(removalType)
                {
                    case RemovalTypes.RemoveDocument:
                        RemovalTypeObject = new DocumentRemovalSettings();
                        break;
                    case RemovalTypes.RemovePages:
                        RemovalTypeObject = new PageRemovalSettings();
                        break;
                    default:
                        throw new Exception("Unknown removal type: " + removalType.ToString());
                }
            }
        }

        public ObjectRemovalSettings RemovalTypeObject { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The root element takes the full type name, e.g. EvtaNo.Settings.RemovalSettings. The
            // removal type below is stored as its integer.
            var xe = xml.CreateElement(GetType().FullName);
            xe = SaveBaseToXml(xml, xe);

            var xn = xml.CreateElement("RemovalType");
            xn.InnerText = ((int) RemovalType).ToString();
            xe.AppendChild(xn);

            xe.AppendChild(RemovalTypeObject.SaveToXml(xml));
            
            return xe;
        }

        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);


            // Setting the type first replaces RemovalTypeObject. The lookup below therefore uses
            // the short class name of the new object, e.g. PageRemovalSettings, and loads into it.
            // If no such child exists, the new object keeps its defaults.
            RemovalType = (RemovalTypes) SettingsLoader.LoadInteger(xnMain, "RemovalType", optional);
            if (xnMain.SelectSingleNode(RemovalTypeObject.GetType().Name) != null)
            {
                RemovalTypeObject.LoadFromXml(xnMain.SelectSingleNode(RemovalTypeObject.GetType().Name), optional);
            }
            return this;
        }

        public override List<ValidateResult> Validate()
        {
            var results = new List<ValidateResult>();
            results.AddRange(RemovalTypeObject.Validate());

            return results;
        }

        public override void StoreItems()
        {
            RemovalTypeObject.StoreItems();
        }

        public override void UnStoreItems()
        {
            base.UnStoreItems();
            RemovalTypeObject.UnStoreItems();
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            base.UpdateFromStored(logic);
            RemovalTypeObject.UpdateFromStored(logic);
        }

        public override bool HasLocatorId(Guid id)
        {
            if (base.HasLocatorId(id)) return true;
            return RemovalTypeObject.HasLocatorId(id);
        }

        public override void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            base.ReplaceLocatorId(oldId, newId);
            RemovalTypeObject.ReplaceLocatorId(oldId, newId);
        }

        /// <summary>
        /// A match in either the base profile or the selected removal object counts. For page
        /// removal, only a Blank method can match.
        /// </summary>
        public override bool HasProfileId(Guid id)
        {
            if (base.HasProfileId(id)) return true;

            return RemovalTypeObject.HasProfileId(id);
        }

        public override void ReplaceProfileId(Guid oldId, Guid newId)
        {
            base.ReplaceProfileId(oldId, newId);
            RemovalTypeObject.ReplaceProfileId(oldId, newId);
        }
    }
}
