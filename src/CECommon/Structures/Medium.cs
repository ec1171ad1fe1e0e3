using System;
using System.Collections.Generic;

namespace CECommon.Structures
{
    /// <summary>
    /// One file of a document, with its OCR results and the zero-based pages last removed from it.
    /// </summary>
    public class Medium
    {
        public string FileName { get; set; }
        public List<OcrResult> OcrResults { get; } = new List<OcrResult>();
        public List<int> RemovedPages { get; } = new List<int>();
    }

    /// <summary>
    /// The pages one OCR profile recognised in a medium's file.
    /// </summary>
    public class OcrResult
    {
        public string MediaFileName { get; set; }
        public Guid ProfileId { get; set; }
        public List<OcrPage> Pages { get; } = new List<OcrPage>();
        public string ResultType { get; set; }
    }

    public class OcrPage
    {
        public int PageIndex { get; set; }
        public string Text { get; set; }
    }
}
