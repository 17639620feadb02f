using System.Collections.Generic;

/// <summary>
/// The boss and normal monster pictures shown for a stage.
/// </summary>
public struct stMonsterImage
{
    public int iIndex;
    public List<string> lstMonsterBoss;
    public List<string> lstMonsterNormal;
}
