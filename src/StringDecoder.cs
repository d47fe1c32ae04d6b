/// <summary>
/// Source of the code's hidden strings. No table is shipped, so every id gives an empty string.
/// </summary>
internal static class StringDecoder
{
    public static string Decode(int id)
    {
        return string.Empty;
    }
}
