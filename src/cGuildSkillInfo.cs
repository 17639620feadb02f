// 길드 스킬 테이블 한 줄
public class cGuildSkillInfo
{
    // The table's index is the type (CSkillControl), and the skills are numbered from 1
    // (stLiveItem.GetGuildSkillIndex, the reservations' index 0 = none).
    public enum e_Type
    {
        skill_normal = 1,
        skill_dungeon,
        skill_hellgate,
        skill_buff_time,
        skill_max_spirit,
        skill_guildreliccount,
        skill_guildreliceffect,
        need_contribute,
        need_guildreliccontribute,
    }

    public int iIndex;
    public e_Type eType;
    public string strIcon;
    public int iCodeName;
    public int iCodeExplain;
    public int iCodeExplain2;
    public int iCode1;
    public int iCode2;
    public int iCode3;
    public int iCode4;
}
