/// <summary>
/// Kinds of pooled buff effect; each AttachEffect records its kind in m_type.
/// </summary>
public enum ATTACH_EFFECT
{
    FirstTalentBuff,
    SecondTalentBuff,
    ThirdTalentBuff,
    BasicAutoCreatureBuff
}
