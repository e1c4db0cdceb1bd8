/*
 * Settings of one extension that the host reads: whether it stands alone, whether it is in testing,
 * whether the host keeps its state, and the title of its UI.
 */
namespace SOLNOTEC.SDK.Extension
{
    public class ExtensionSettings
    {
        public bool isExtension { get; set; } = true;
        public bool isTesting { get; set; }
        public bool useSaveState { get; set; } = true;
        public string uiTitle { get; set; }
    }
}
