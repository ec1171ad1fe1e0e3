namespace CECommon
{
    public class ValidateResult
    {
        public ValidateResult(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>
    /// How a pasted rule treats the items it carries: add them under their own ids, add them
    /// under new ids beside the originals, or overwrite the originals.
    /// </summary>
    public enum RulePasteLogic
    {
        CreateNew,
        CreateRenamed,
        Overwrite
    }
}
