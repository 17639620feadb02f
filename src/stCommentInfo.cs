/// <summary>
/// A row of the comment (speech bubble) table.
/// </summary>
public struct stCommentInfo
{
    public enum e_Type
    {
        /// <summary>
        /// ingame is pinned to 0, so skill is 1, boss 2 and rotation 3, and a default or all-zero
        /// row reads as ingame.
        /// </summary>
        ingame = 0,
        skill,
        boss,
        rotation,
    }

    public int iIndex;
    public e_Type eType;
    public string strPrefab;
    public float fWidth;
    public float fHeight;
    public byte btLine;
    public float fTime;
    public string strComment;
    public int iCodeComment;
    public string strComment2;
    public int iCodeComment2;
    public string strComment3;
    public int iCodeComment3;
}
