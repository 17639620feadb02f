// 길드 스킬 단계별 수치
public class cGuildSkillLevelInfo
{
    public int iIndex;
    public cGuildSkillInfo.e_Type eType;
    public int iLevel;
    public int iValue1;
    public int iValue2;
    public int iValue3;
}
