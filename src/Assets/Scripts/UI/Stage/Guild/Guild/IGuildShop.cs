/// <summary>
/// A guild shop view that its owner can close.
/// </summary>
public interface IGuildShop
{
    void Close();
}
