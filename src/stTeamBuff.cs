/*
 * Holds one row of the team buff table as public fields, with no logic of its own.
 */
using System.Collections.Generic;

// 팀 버프: lstCharacter 의 캐릭터가 팀에 있으면 적용
public class stTeamBuff
{
    public enum e_SetBuff
    {
        self,
    }

    public enum e_TypeBuff
    {
        goblingoldup,
        boxrubyup,
    }

    public int iIndex;
    public e_SetBuff eSetType;
    public e_TypeBuff eBuffType;
    public float fValue;
    public int iCodeName;
    public int iCodeBuff;
    /// <summary>
    /// Starts as an empty list rather than null, so a new row is safe to read or add to.
    /// </summary>
    public List<int> lstCharacter = new List<int>();
}
