/*
 * Display name and short code of a driver or extension, used in its log lines, exception areas and
 * list item codes.
 */
namespace SOLNOTEC.SDK.Extension
{
    public class ExtensionTheme
    {
        public ExtensionTheme(string name, string code)
        {
            this.Name = name;
            this.Code = code;
        }
        public string Name { get; }
        public string Code { get; }
    }
}
