/// <summary>
/// The plane of a 2D view, named by its pair of world axes.
/// </summary>
public enum View2D
{
    XY,
    XZ,
    YZ
}
