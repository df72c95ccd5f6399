/// <summary>
/// Extension method that turns the five predefined XML entities back into their characters. Null or
/// empty input is returned unchanged, and each entity is handled by a plain string replacement.
/// </summary>
public static class StringExtensions
{
    public static string UnescapeXML(this string s)
    {
        if (string.IsNullOrEmpty(s)) return s;

        string returnString = s;
        returnString = returnString.Replace("&apos;", "'");
        returnString = returnString.Replace("&quot;", "\"");
        returnString = returnString.Replace("&gt;", ">");
        returnString = returnString.Replace("&lt;", "<");
        // &amp; is replaced last so "&amp;lt;" becomes "&lt;" rather than "<".
        returnString = returnString.Replace("&amp;", "&");
        return returnString;
    }
}
