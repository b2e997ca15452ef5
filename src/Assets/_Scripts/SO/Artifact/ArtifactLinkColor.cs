/// <summary>
/// Declares no named values, so a variable of it holds zero by default.
/// </summary>
public enum ArtifactLinkColor
{
}
