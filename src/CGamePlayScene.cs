using UnityEngine;

/// <summary>
/// A scene a round of the map plays in, with the loading of that scene.
/// </summary>
public class CGamePlayScene
{
    public int iRound;
    public int iSort;
    public string strName;
    public bool bFirst;
    public AsyncOperation pAsyncOperation;
}
