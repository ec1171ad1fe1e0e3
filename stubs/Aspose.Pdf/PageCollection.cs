// Replacement for the paid Aspose.PDF package: the pages of a Document, numbered from one.
using System.Collections;
using System.Collections.Generic;

namespace Aspose.Pdf
{
    public class PageCollection : IEnumerable<Page>
    {
        private readonly List<Page> pages = new List<Page>();

        public int Count => pages.Count;

        public Page this[int number] => pages[number - 1];

        /// <summary>
        /// Adds a page of any open document; it is copied from there when this document is saved.
        /// </summary>
        public void Add(Page page)
        {
            pages.Add(page);
        }

        public void Delete(int number)
        {
            pages.RemoveAt(number - 1);
        }

        public IEnumerator<Page> GetEnumerator() => pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
