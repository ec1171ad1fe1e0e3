using System;
using System.Collections.Generic;
using CEActExtraction.Settings.ExtractionTypes;

namespace CEActExtraction.Settings
{
    /// <summary>
    /// The locators every rule can refer to, by id.
    /// </summary>
    public static class LocatorsCollection
    {
        private static readonly Dictionary<Guid, BaseLocator> items = new Dictionary<Guid, BaseLocator>();

        public static BaseLocator GetItem(Guid id)
        {
            items.TryGetValue(id, out BaseLocator item);

            return item;
        }

        /// <summary>
        /// Adds the locator under its id, which must be free; renamed gives it a new id first, so a
        /// copy stands beside its original.
        /// </summary>
        public static void AddItemGlobal(BaseLocator item, bool renamed)
        {
            if (renamed) item.Id = Guid.NewGuid();
            items.Add(item.Id, item);
        }

        public static void ReplaceItemGlobal(BaseLocator item)
        {
            items[item.Id] = item;
        }
    }
}
