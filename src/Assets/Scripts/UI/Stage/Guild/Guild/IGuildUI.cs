/// <summary>
/// A page of the guild screen that GuildMainUI opens and closes.
/// </summary>
public interface IGuildUI
{
    void Open();
    void Close();
}
