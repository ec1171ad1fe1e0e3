/*
 * Enumerations that select the removal kind, the page-selection method and the empty-media
 * behaviour. PageRemovalSettings and RemovalSettings save these as integers, so the explicit
 * numbers are part of the stored XML.
 */
namespace EvtaNo.Settings
{
    public enum RemovalTypes
    {
        [System.ComponentModel.Description("Remove documents")]
        RemoveDocument = 0,
        [System.ComponentModel.Description("Remove pages of document media")]
        RemovePages = 1
    }
    public enum PageRemovalTypes
    {
        Fixed = 0,
        Blank = 1,
        Locator = 2,
        Complex = 3,
    }
    public enum EmptyMediaHandling
    {
        [System.ComponentModel.Description("Remove document")]
        RemoveDocument = 0,
        [System.ComponentModel.Description("Generate error")]
        ThrowError = 1
    }
}
