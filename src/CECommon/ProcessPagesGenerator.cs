using System;
using System.Collections.Generic;
using System.Linq;

namespace CECommon
{
    public static class ProcessPagesGenerator
    {
        /// <summary>
        /// Turns a comma-separated list of page numbers and ranges "a-b" into one-based page
        /// numbers, ascending and without repeats. A range walks from a to b by step; pages past
        /// pageCount are left out. Empty, non-numeric, zero or reversed input throws.
        /// </summary>
        public static List<int> GenerateProcessPages(string pages, int pageCount, int step)
        {
            if (step < 1) throw new ArgumentException("Step must be at least 1");

            var result = new SortedSet<int>();
            foreach (string part in pages.Split(','))
            {
                string[] bounds = part.Split('-');
                int from = int.Parse(bounds[0]);
                int to = int.Parse(bounds[bounds.Length - 1]);
                if (bounds.Length > 2 || from < 1 || to < from) throw new FormatException("Invalid page range: " + part);

                for (int page = from; page <= to && page <= pageCount; page += step)
                {
                    result.Add(page);
                }
            }

            return result.ToList();
        }
    }
}
