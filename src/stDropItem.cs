using UnityEngine;

/// <summary>
/// A row of the drop-item table: which monster drops it, when, and what it gives.
/// </summary>
public struct stDropItem
{
    public enum e_ItemSection
    {
        dropitem = 0,
    }

    public enum e_DropCondition
    {
        damage = 0,
        die,
    }

    public enum e_ItemType
    {
        none = 0,
        gold,
        ruby,
        recoverHp,
        fever,
        upgrade,
        pit,
        etc,
    }

    public int iIndex;
    public int iMonsterIndex;
    public byte btGrade;
    public e_DropCondition eCondition;
    public e_ItemType eType;
    public string strModel;
    public float fModelSize;
    public float fShadowSize;
    public int iItemIndex;
    public float fFeverTime;
    public float fRecoverHp;
    public float fRecoverTime;
    public int iEventIndex;
    public int iPercent;
}
