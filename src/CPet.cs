/// <summary>
/// 펫: a pet the user owns. Its level is its upgrade progress: every 10 levels fill one skill
/// slot, so slot i has the power of the levels past i * 10, at most 10.
/// </summary>
public class CPet
{
    const int SKILL_MAX_POWER = 10;

    public int iPetIndex;
    public int iLevel;
    public bool bEquip;
    public bool bSelected;

    CUserInfo m_pUserInfo;

    public void SetUserInfo(CUserInfo pUserInfo)
    {
        m_pUserInfo = pUserInfo;
    }

    public void SetLevel(int iValue)
    {
        iLevel = iValue < 0 ? 0 : iValue;
    }

    /// <summary>
    /// The power of skill slot iSkill (0 = not unlocked yet).
    /// </summary>
    public int GetGradeAllSkillPower(int iSkill)
    {
        int iPower = iLevel - iSkill * SKILL_MAX_POWER;
        if (iPower < 0) return 0;
        return iPower > SKILL_MAX_POWER ? SKILL_MAX_POWER : iPower;
    }

    public int GetGradeMaxSkillPower(int iSkill)
    {
        return SKILL_MAX_POWER;
    }
}
