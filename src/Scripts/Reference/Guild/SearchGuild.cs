/// <summary>
/// A Guild that adds one m_searched flag and inherits everything else.
/// </summary>
public class SearchGuild : Guild {

	public bool m_searched;
	
	public SearchGuild() {
	}
}
