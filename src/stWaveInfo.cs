using System.Collections.Generic;

/// <summary>
/// A wave of the map file: which monsters come, where, how many at once, how often and how many
/// times.
/// </summary>
public struct stWaveInfo
{
    public enum e_RandomPlace
    {
        locked = 0,
        random,
        random_place,
    }

    public enum e_RemoveMonster
    {
        remove = 0,
        dieAll,
    }

    public int iIndex;
    public byte btMonsterCount;
    public byte btSpin;
    public e_RandomPlace eRandomPlace;
    public e_RemoveMonster eRemoveMonster;
    public float fFirstDelay;
    public float fRegenDelay;
    /// <summary>
    /// 0 means the wave repeats without end.
    /// </summary>
    public ushort usWaveCount;
    /// <summary>
    /// Stats the wave's monsters get instead of their card's (0 keeps the card's).
    /// </summary>
    public float fAttack;
    public float fDeffence;
    public float fHP;
    public List<string> lstMonsterIndex;
    public List<string> lstRegenPoint;
}
