/*
 * Page-removal method that selects pages by a locator. Only the locator's Guid is stored, and it
 * is resolved through the shared LocatorsCollection each time Locator is read. UpdateFromStored
 * registers a locator carried along with pasted settings, according to the paste mode.
 */
using System;
using CECommon.Settings;
using CECommon.Interfaces;
using System.Collections.Generic;
using CECommon;
using CEActExtraction.Settings.ExtractionTypes;
using CEActExtraction.Settings;

namespace EvtaNo.Settings
{
    [Serializable]
    public class PageRemovalTypeLocator : ActivityProcessTypeLocator
    {
        public override ILocator Locator
        {
            get
            {
                // Guid.Empty means no locator, so the getter returns null without doing a lookup.
                if (locatorId.Equals(Guid.Empty)) return null;

                return LocatorsCollection.GetItem(locatorId);
            }
            set
            {
                if (value == null) locatorId = Guid.Empty;
                else locatorId = value.Id;
            }
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            if (StoredLocator != null)
            {
                // CreateNew and CreateRenamed add the stored locator globally, differing only in
                // the flag passed, and point this method at its Id. Overwrite replaces the global
                // item and leaves LocatorId as it was.
                switch (logic)
                {
                    case RulePasteLogic.CreateNew:
                        LocatorsCollection.AddItemGlobal(StoredLocator as BaseLocator, false);
                        LocatorId = StoredLocator.Id;
                        break;
                    case RulePasteLogic.CreateRenamed:
                        LocatorsCollection.AddItemGlobal(StoredLocator as BaseLocator, true);
                        LocatorId = StoredLocator.Id;
                        break;
                    case RulePasteLogic.Overwrite:
                        LocatorsCollection.ReplaceItemGlobal(StoredLocator as BaseLocator);
                        break;
                }

                StoredLocator.UpdateFromStored(logic);

            }
        }

        public override List<ValidateResult> Validate()
        {
            var results = new List<ValidateResult>();

            // Null here covers both an empty id and a lookup that found nothing.
            if (Locator == null) results.Add(new ValidateResult("Page removal type locator has no valid locator set"));

            return results;
        }
    }
}
