/*
 * Holds the settings for removing pages: the selection method, a settings object specific to that
 * method, and the empty-media behaviour. The PageRemovalType setter keeps the enum and
 * PageRemovalTypeObject in step by building a fresh object for the chosen method. XML save/load,
 * validation, store/unstore, paste updates and locator/profile id lookups all pass through to that
 * object, most of them alongside the base class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;

namespace EvtaNo.Settings
{
    [Serializable]
    public class PageRemovalSettings : ObjectRemovalSettings
    {
        public PageRemovalSettings()
        {
            // Going through the setter also creates the default PageRemovalTypeFixed object, so
            // PageRemovalTypeObject is populated from construction on.
            PageRemovalType = PageRemovalTypes.Fixed;
        }

        /// <summary>
        /// The getter gives the enum name, e.g. "Blank". Enum.Parse throws on an unknown name. A
        /// numeric string outside 0–3 parses, but then reaches the setter's default case and
        /// throws.
        /// </summary>
        public string PageRemovalTypeString
        {
            get { return PageRemovalType.ToString(); }
            set { PageRemovalType = (PageRemovalTypes) Enum.Parse(typeof (PageRemovalTypes), value); }
        }

        private PageRemovalTypes pageRemovalType;
        public PageRemovalTypes PageRemovalType
        {
            get { return pageRemovalType; }
            // Every assignment, even of the current value, throws away the existing
            // PageRemovalTypeObject and its settings for a new default instance.
            set
            {
                pageRemovalType = value;

                switch (pageRemovalType)
                {
                    case PageRemovalTypes.Locator:
                        PageRemovalTypeObject = new PageRemovalTypeLocator();
                        break;
                    case PageRemovalTypes.Fixed:
                        PageRemovalTypeObject = new PageRemovalTypeFixed();
                        break;
                    case PageRemovalTypes.Complex:
                        PageRemovalTypeObject = new PageRemovalTypePattern();
                        break;
                    case PageRemovalTypes.Blank:
                        PageRemovalTypeObject = new PageRemovalTypeBlankPage();
                        break;
                    default:
                        throw new Exception("Unknown page removal type: " + pageRemovalType.ToString());
                }
            }
        }

        public ActivityProcessType PageRemovalTypeObject { get; set; }

        public EmptyMediaHandling EmptyMediaHandling { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            var xmlRlt = base.SaveToXml(xml);

            var xePageRemovalType = xml.CreateElement("PageRemovalType");
            // Stored as the integer value, e.g. Complex is written as "3".
            xePageRemovalType.InnerText = ((int) PageRemovalType).ToString();
            xmlRlt.AppendChild(xePageRemovalType);

            xmlRlt.AppendChild(PageRemovalTypeObject.SaveToXml(xml));

            var xeEmptyMediaHandling = xml.CreateElement("EmptyMediaHandling");
            xeEmptyMediaHandling.InnerText = ((int)EmptyMediaHandling).ToString();
            xmlRlt.AppendChild(xeEmptyMediaHandling);

            return xmlRlt;
        }

        public override ObjectRemovalSettings LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // This must run before the ActivityProcessType node is read, because this assignment
            // replaces PageRemovalTypeObject with a fresh instance of the matching class, and that
            // instance is what gets filled below.
            PageRemovalType = (PageRemovalTypes) SettingsLoader.LoadInteger(xnMain, "PageRemovalType", optional);

            EmptyMediaHandling = (EmptyMediaHandling)SettingsLoader.LoadInteger(xnMain, "EmptyMediaHandling", optional);

            // If the node is absent, the fresh object keeps its constructor defaults, e.g.
            // PagesToRemove "1" for Fixed.
            var xnType = xnMain.SelectSingleNode("ActivityProcessType");
            if (xnType != null)
            {
                PageRemovalTypeObject.LoadFromXml(xnType, optional);
            }

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            var results = new List<ValidateResult>();
            // Only the method object's results are returned. Nothing is checked at this level.
            results.AddRange(PageRemovalTypeObject.Validate());

            return results;
        }

        public override void StoreItems()
        {
            PageRemovalTypeObject.StoreItems();
        }

        public override void UnStoreItems()
        {
            base.UnStoreItems();
            PageRemovalTypeObject.UnStoreItems();
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            base.UpdateFromStored(logic);
            PageRemovalTypeObject.UpdateFromStored(logic);
        }

        /// <summary>
        /// Besides the base check, only the Locator method (its single LocatorId) and the Complex
        /// method (its pattern tree) can match. Fixed and Blank contribute nothing.
        /// </summary>
        public override bool HasLocatorId(Guid id)
        {
            if (base.HasLocatorId(id)) return true;

            if (PageRemovalTypeObject is PageRemovalTypeLocator)
            {
                var pt = PageRemovalTypeObject as PageRemovalTypeLocator;
                if (pt.LocatorId.Equals(id)) return true;
            }

            if (PageRemovalTypeObject is PageRemovalTypePattern)
            {
                var pt = PageRemovalTypeObject as PageRemovalTypePattern;
                if (pt.Pattern.HasLocatorId(id)) return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same dispatch as HasLocatorId. A Locator method whose id differs from oldId is
        /// left unchanged.
        /// </summary>
        public override void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            base.ReplaceLocatorId(oldId, newId);

            if (PageRemovalTypeObject is PageRemovalTypeLocator)
            {
                var pt = PageRemovalTypeObject as PageRemovalTypeLocator;
                if (pt.LocatorId.Equals(oldId)) pt.LocatorId = newId;
            }

            if (PageRemovalTypeObject is PageRemovalTypePattern)
            {
                var pt = PageRemovalTypeObject as PageRemovalTypePattern;
                pt.Pattern.ReplaceLocatorId(oldId, newId);
            }
        }

        /// <summary>
        /// Only the Blank method refers to a profile, through its BlankPageRemoval image-cleanup
        /// settings id. Every other method returns false.
        /// </summary>
        public override bool HasProfileId(Guid id)
        {
            if (PageRemovalTypeObject is PageRemovalTypeBlankPage)
            {
                var ptb = PageRemovalTypeObject as PageRemovalTypeBlankPage;

                if (ptb.BlankPageRemoval.ImageCleanupAdvancedSettingsId == id) return true;
            }

            return false;
        }

        public override void ReplaceProfileId(Guid oldId, Guid newId)
        {
            base.ReplaceProfileId(oldId, newId);

            if (PageRemovalTypeObject is PageRemovalTypeBlankPage)
            {
                var ptb = PageRemovalTypeObject as PageRemovalTypeBlankPage;

                if (ptb.BlankPageRemoval.ImageCleanupAdvancedSettingsId == oldId) ptb.BlankPageRemoval.ImageCleanupAdvancedSettingsId = newId;
            }
        }
    }
}
