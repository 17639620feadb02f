// PvP 순위 보상
public class stPvpReward
{
    public int iIndex;
    public e_ArenaRank eArenaRank;
    public int iRankStart;
    public int iRankEnd;
    public int iRankPer;
    public int iRankPoint;
    /// <summary>
    /// Two item rewards for the row's rank range, each an item index paired with its count.
    /// </summary>
    public int iItemIndex1;
    public int iItemCount1;
    public int iItemIndex2;
    public int iItemCount2;
}
