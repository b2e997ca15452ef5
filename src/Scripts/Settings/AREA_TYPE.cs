// the areas are the rows of AreaSettings.m_areaData: no area is named in code
public enum AREA_TYPE
{
}
