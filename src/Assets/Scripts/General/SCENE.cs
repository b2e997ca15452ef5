/// <summary>
/// None is -1, outside Unity's build indices, which start at 0; Stage is 0.
/// </summary>
public enum SCENE
{
    None = -1,
    Stage = 0
}
