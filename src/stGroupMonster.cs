using UnityEngine;

/// <summary>
/// One entry of a monster group of the map file: btCount monsters of a card placed in pairs
/// around v3Position, fDistance apart along fRotation.
/// </summary>
public struct stGroupMonster
{
    public string strGroup;
    public int iIndex;
    public int iMonsterIndex;
    public byte btCount;
    public float fDistance;
    public float fRotation;
    public Vector3 v3Position;
    public string strFX;
}
