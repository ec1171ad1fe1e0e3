using CECommon.Settings;

namespace CECommon.Interfaces
{
    /// <summary>
    /// A workflow step; the host creates it, hands in the document process and the rule's settings
    /// and calls Execute.
    /// </summary>
    public interface IActivity
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile settings, IFieldPopulator pop);
    }

    /// <summary>
    /// Handed in by the host for steps that fill fields.
    /// </summary>
    public interface IFieldPopulator
    {
    }
}
