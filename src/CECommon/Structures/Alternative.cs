/*
 * One locator hit, holding only the zero-based page index where it was found.
 */
using CECommon.Interfaces;

namespace CECommon.Structures
{
    public class Alternative : IAlternative
    {
        public int PageIndex { get; set; }
    }
}
