/*
 * Page-removal method that selects pages by extraction pattern, starting from a root pattern that
 * holds one sub-pattern with a new Guid and MatchLogic.All.
 */
using CEActExtraction.Settings;
using CECommon.Settings;

namespace EvtaNo.Settings
{
    [System.Serializable]
    public class PageRemovalTypePattern : ActivityProcessTypePattern
    {
        public PageRemovalTypePattern()
        {
            Pattern = new ExtractionPattern();

            (Pattern as ExtractionPattern).Patterns.Add(new ExtractionPattern()
            {
                Id = System.Guid.NewGuid(),
                MatchLogic = MatchLogic.All
            });
        }
    }
}
