using System.Collections.Generic;

/// <summary>
/// A row of the sound table: the sound file of each motion of an animation set.
/// </summary>
public struct stSoundTable
{
    public int iIndex;
    public Dictionary<string, string> dicMotion;
}
