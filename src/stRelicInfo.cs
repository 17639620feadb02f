/*
 * Holds one relic table row, which stGuildRelicInfo inherits unchanged for guild relics;
 * lstMaxLevel is created empty with each row, so a loader can append to it directly.
 */
using System.Collections.Generic;

// 유물 테이블 한 줄
public class stRelicInfo
{
    public int iIndex;
    public string strName;
    public int iCodeName;
    public string strIcon;
    public int iSellPrice;
    public string strOption;
    public int iCodeOption;
    public int iCodeExplain;
    public int iCodeStats;
    public stCardInfo.e_TankDeal eTankDeal;     // none = 모든 캐릭터
    public CItem.e_OptionType eOption;
    public float fOptionValue1;
    public float fOptionValue2;
    public float fOptionValue3;
    public float fCoolTime;
    public byte btGrade;
    public int iMaxCount;
    public List<int> lstMaxLevel = new List<int>();    // 단계별 누적 최대 수량
}
