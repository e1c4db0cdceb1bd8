/*
 * Marks the owner of a UI list: the extension that a button list belongs to.
 */
namespace SOLNOTEC.SDK.Extension
{
    public interface ICPLLCOwner
    {
    }
}
