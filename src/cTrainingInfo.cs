/// <summary>
/// A row of the hunter training table: how long a training takes for a grade, mastery and
/// master rank, and what it pays.
/// </summary>
public class cTrainingInfo
{
    public int iIndex;
    public byte btGrade;
    public byte btMastery;
    public byte btMasterRank;
    public float fTime;
    public float fGoldPercent;
    public float fTearPercent;
}
