/*
 * Tests RemovalSettings without running a removal: XML round trips for each removal type,
 * validation messages, the store-and-paste cycle that carries a locator inside a copied rule,
 * finding and replacing locator and profile ids, and page-string parsing. It also supplies the
 * helpers RemoverTests uses to build page-removal settings and to register locators. Pages picks
 * the kind, TypeObject reaches that kind's settings, and Register adds a locator to the global
 * LocatorsCollection so settings can refer to it by Id.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CECommon;
using EvtaNo.Settings;
using Xunit;

namespace EvtaNo.Tests
{
    public class SettingsTests
    {
        internal static RemovalSettings Pages(PageRemovalTypes type)
        {
            // RemovalType is set first because it is what makes RemovalTypeObject a
            // PageRemovalSettings; the default is DocumentRemovalSettings, and the cast on the
            // next line would fail.
            var settings = new RemovalSettings { RemovalType = RemovalTypes.RemovePages };
            ((PageRemovalSettings)settings.RemovalTypeObject).PageRemovalType = type;
            return settings;
        }

        internal static T TypeObject<T>(RemovalSettings settings) where T : class
        {
            // Uses as, so it returns null rather than throwing when T is not the kind chosen in
            // Pages.
            return ((PageRemovalSettings)settings.RemovalTypeObject).PageRemovalTypeObject as T;
        }

        private static RemovalSettings RoundTrip(RemovalSettings settings)
        {
            var xml = new XmlDocument();
            // Saves into a fresh XmlDocument and loads into a new RemovalSettings from the root
            // element, so nothing carries over but what the XML holds.
            xml.AppendChild(settings.SaveToXml(xml));
            return (RemovalSettings)new RemovalSettings().LoadFromXml(xml.DocumentElement, false);
        }

        // What the host does when a rule is copied and pasted: it travels serialized.
        private static T Paste<T>(T settings)
        {
            // A BinaryFormatter round trip gives a deep copy that shares no references with the
            // input, so each Paste returns a separate rule with its own stored locator.
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, settings);
                stream.Position = 0;
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        internal static RegexLocator Register(string expression)
        {
            // The returned instance is the one the collection holds, as the Assert.Same checks in
            // the paste test show.
            var locator = new RegexLocator { Expression = expression };
            LocatorsCollection.AddItemGlobal(locator, false);
            return locator;
        }

        [Fact]
        public void EveryRemovalTypeSurvivesXml()
        {
            // Default settings remove documents. ProjectId and the document type object must both
            // survive loading.
            var documents = new RemovalSettings { ProjectId = Guid.NewGuid() };
            Assert.Equal(documents.ProjectId, RoundTrip(documents).ProjectId);
            Assert.IsType<DocumentRemovalSettings>(RoundTrip(documents).RemovalTypeObject);

            var fixedPages = Pages(PageRemovalTypes.Fixed);
            ((PageRemovalSettings)fixedPages.RemovalTypeObject).EmptyMediaHandling = EmptyMediaHandling.ThrowError;
            TypeObject<PageRemovalTypeFixed>(fixedPages).PagesToRemove = "2,4-9";
            TypeObject<PageRemovalTypeFixed>(fixedPages).Step = 3;
            var loadedFixed = RoundTrip(fixedPages);
            Assert.Equal(EmptyMediaHandling.ThrowError, ((PageRemovalSettings)loadedFixed.RemovalTypeObject).EmptyMediaHandling);
            Assert.Equal("2,4-9", TypeObject<PageRemovalTypeFixed>(loadedFixed).PagesToRemove);
            Assert.Equal(3, TypeObject<PageRemovalTypeFixed>(loadedFixed).Step);

            var blank = Pages(PageRemovalTypes.Blank);
            TypeObject<PageRemovalTypeBlankPage>(blank).BlankPageRemoval.ImageCleanupAdvancedSettingsId = Guid.NewGuid();
            Assert.Equal(TypeObject<PageRemovalTypeBlankPage>(blank).BlankPageRemoval.ImageCleanupAdvancedSettingsId,
                TypeObject<PageRemovalTypeBlankPage>(RoundTrip(blank)).BlankPageRemoval.ImageCleanupAdvancedSettingsId);

            var locator = Pages(PageRemovalTypes.Locator);
            TypeObject<PageRemovalTypeLocator>(locator).LocatorId = Guid.NewGuid();
            Assert.Equal(TypeObject<PageRemovalTypeLocator>(locator).LocatorId, TypeObject<PageRemovalTypeLocator>(RoundTrip(locator)).LocatorId);

            // A three-level tree: the root's MatchLogic, its preset first child, and a grandchild.
            // Loading must keep ids, locator ids and nesting.
            var complex = Pages(PageRemovalTypes.Complex);
            var pattern = (ExtractionPattern)TypeObject<PageRemovalTypePattern>(complex).Pattern;
            pattern.MatchLogic = MatchLogic.Any;
            pattern.Patterns[0].LocatorId = Guid.NewGuid();
            pattern.Patterns[0].Patterns.Add(new ExtractionPattern { Id = Guid.NewGuid(), LocatorId = Guid.NewGuid() });
            var loaded = (ExtractionPattern)TypeObject<PageRemovalTypePattern>(RoundTrip(complex)).Pattern;
            Assert.Equal(MatchLogic.Any, loaded.MatchLogic);
            // Assert.Single shows that loading neither drops nor duplicates the preset child.
            Assert.Equal(pattern.Patterns[0].Id, Assert.Single(loaded.Patterns).Id);
            Assert.Equal(pattern.Patterns[0].LocatorId, loaded.Patterns[0].LocatorId);
            Assert.Equal(pattern.Patterns[0].Patterns[0].LocatorId, Assert.Single(loaded.Patterns[0].Patterns).LocatorId);
        }

        [Fact]
        public void ValidateReportsBadPagesAndMissingLocator()
        {
            var fixedPages = Pages(PageRemovalTypes.Fixed);
            // Default fixed settings are valid. An empty page string gives two messages, and a
            // malformed range gives only one.
            Assert.Empty(fixedPages.Validate());
            TypeObject<PageRemovalTypeFixed>(fixedPages).PagesToRemove = "";
            Assert.Equal(2, fixedPages.Validate().Count);
            TypeObject<PageRemovalTypeFixed>(fixedPages).PagesToRemove = "3-x";
            Assert.Equal("Pages to remove string is not valid", Assert.Single(fixedPages.Validate()).Message);

            var locator = Pages(PageRemovalTypes.Locator);
            // A locator rule is invalid both with no locator and with an id that is not
            // registered. Only a registered id passes.
            Assert.Single(locator.Validate());
            TypeObject<PageRemovalTypeLocator>(locator).LocatorId = Guid.NewGuid();
            Assert.Single(locator.Validate());
            TypeObject<PageRemovalTypeLocator>(locator).LocatorId = Register("x").Id;
            Assert.Empty(locator.Validate());
        }

        [Fact]
        public void PastedLocatorRuleAddsRenamesOrOverwritesItsLocator()
        {
            RegexLocator original = Register("Invoice");
            var rule = Pages(PageRemovalTypes.Locator);
            TypeObject<PageRemovalTypeLocator>(rule).LocatorId = original.Id;

            // StoreItems must run before copying so the locator travels inside the rule as
            // StoredLocator. UnStoreItems then clears it from the original.
            rule.StoreItems();
            RemovalSettings renamed = Paste(rule);
            RemovalSettings overwriting = Paste(rule);
            rule.UnStoreItems();
            Assert.Null(TypeObject<PageRemovalTypeLocator>(rule).StoredLocator);

            // CreateRenamed registers a copy under a new id with the same expression and leaves
            // the original locator in place.
            renamed.UpdateFromStored(RulePasteLogic.CreateRenamed);
            Guid copyId = TypeObject<PageRemovalTypeLocator>(renamed).LocatorId;
            Assert.NotEqual(original.Id, copyId);
            Assert.Equal("Invoice", ((RegexLocator)LocatorsCollection.GetItem(copyId)).Expression);
            Assert.Same(original, LocatorsCollection.GetItem(original.Id));

            ((RegexLocator)TypeObject<PageRemovalTypeLocator>(overwriting).StoredLocator).Expression = "Order";
            overwriting.UpdateFromStored(RulePasteLogic.Overwrite);
            Assert.Equal(original.Id, TypeObject<PageRemovalTypeLocator>(overwriting).LocatorId);
            Assert.Equal("Order", ((RegexLocator)LocatorsCollection.GetItem(original.Id)).Expression);

            // Pasted where its locator is unknown: the locator is added under its own id.
            var foreign = new RegexLocator { Expression = "Receipt" };
            var fresh = Pages(PageRemovalTypes.Locator);
            TypeObject<PageRemovalTypeLocator>(fresh).StoredLocator = foreign;
            fresh.UpdateFromStored(RulePasteLogic.CreateNew);
            Assert.Equal(foreign.Id, TypeObject<PageRemovalTypeLocator>(fresh).LocatorId);
            Assert.Same(foreign, LocatorsCollection.GetItem(foreign.Id));
            // Once the foreign id is registered, pasting another copy carrying it with CreateNew
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Paste(fresh).UpdateFromStored(RulePasteLogic.CreateNew));
        }

        [Fact]
        public void LocatorAndProfileIdsAreFoundAndReplaced()
        {
            Guid oldId = Guid.NewGuid(), newId = Guid.NewGuid();

            var locator = Pages(PageRemovalTypes.Locator);
            TypeObject<PageRemovalTypeLocator>(locator).LocatorId = oldId;
            // HasLocatorId finds the id on the rule itself. For the complex rule it also finds it
            // two levels down in the pattern tree.
            Assert.True(locator.HasLocatorId(oldId));
            locator.ReplaceLocatorId(oldId, newId);
            Assert.False(locator.HasLocatorId(oldId));
            Assert.True(locator.HasLocatorId(newId));

            var complex = Pages(PageRemovalTypes.Complex);
            var pattern = (ExtractionPattern)TypeObject<PageRemovalTypePattern>(complex).Pattern;
            pattern.Patterns[0].Patterns.Add(new ExtractionPattern { LocatorId = oldId });
            Assert.True(complex.HasLocatorId(oldId));
            complex.ReplaceLocatorId(oldId, newId);
            Assert.Equal(newId, pattern.Patterns[0].Patterns[0].LocatorId);
            Assert.False(complex.HasLocatorId(oldId));
            // Checks with Guid.Empty find nothing where no id of that kind was set, so an unset id
            // does not count as a reference.
            Assert.False(complex.HasProfileId(Guid.Empty));

            var blank = Pages(PageRemovalTypes.Blank);
            TypeObject<PageRemovalTypeBlankPage>(blank).BlankPageRemoval.ImageCleanupAdvancedSettingsId = oldId;
            Assert.True(blank.HasProfileId(oldId));
            blank.ReplaceProfileId(oldId, newId);
            Assert.True(blank.HasProfileId(newId));
            Assert.False(blank.HasProfileId(oldId));
            Assert.False(blank.HasLocatorId(Guid.Empty));
        }

        [Fact]
        public void PageStringsGivePagesInOrder()
        {
            // Pages are one-based, sorted and without duplicates. Ranges are cut to the page count
            // and stepped from their start, and single pages past the end are dropped. For
            // example, "9, 3-9,2" with step 2 gives 2, 3, 5, 7 and 9, and "4-20,30" on five pages
            // gives 4 and 5.
            Assert.Equal(new[] { 1 }, ProcessPagesGenerator.GenerateProcessPages("1", 10, 1));
            Assert.Equal(new[] { 2, 3, 5, 7, 9 }, ProcessPagesGenerator.GenerateProcessPages("9, 3-9,2", 10, 2));
            Assert.Equal(new[] { 4, 5 }, ProcessPagesGenerator.GenerateProcessPages("4-20,30", 5, 1));
            // Empty, non-numeric, zero, reversed, multi-dash, open-ended and empty-item strings
            // all throw.
            foreach (string bad in new[] { "", " ", "a", "0", "3-1", "1-2-3", "-2", "1,,2" })
            {
                Assert.ThrowsAny<Exception>(() => ProcessPagesGenerator.GenerateProcessPages(bad, 10, 1));
            }
            // A step of zero is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => ProcessPagesGenerator.GenerateProcessPages("1", 10, 0));
        }
    }
}
