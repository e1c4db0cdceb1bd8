/*
 * The kinds of UI list an extension can show; the device list interlock asks for a cover-type list.
 */
namespace SOLNOTEC.SDK.UI
{
    public enum cLIST
    {
        coverType
    }
}
