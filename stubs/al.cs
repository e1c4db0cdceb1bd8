// Stand-in for the driver's hidden-string table (the obfuscator's class `al`).
// al.mb(key) gives the key's own digits as text: every hidden string stays hidden, distinct keys
// stay distinct, and nothing is decoded. Compiled into the driver's assembly.
public static class al
{
    public static string mb(int key)
    {
        return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
