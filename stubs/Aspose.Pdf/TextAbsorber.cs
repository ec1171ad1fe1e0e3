// Replacement for the paid Aspose.PDF package: collects the text of the page that accepts it.
namespace Aspose.Pdf.Text
{
    public class TextAbsorber
    {
        public string Text { get; internal set; } = "";
    }
}
