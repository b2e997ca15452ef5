// Stand-in for UniPasteBoard (system clipboard plug-in): the clipboard is a string kept in memory.
public static class UniPasteBoard
{
    private static string s_text = string.Empty;

    public static string GetClipBoardString()
    {
        return s_text;
    }

    public static void SetClipBoardString(string text)
    {
        s_text = text ?? string.Empty;
    }
}
