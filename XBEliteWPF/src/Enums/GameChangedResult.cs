/*
 * Four outcomes: None, which is 0 and the default, then Save, DoNotSave and Cancel.
 */
namespace XBEliteWPF.Enums
{
    public enum GameChangedResult
    {
        None,
        Save,
        DoNotSave,
        Cancel
    }
}
