// 무한 던전 보상: 고정 또는 범위 안에서 무작위
public class stInfinityReward
{
    public bool bRand;
    public int iItemIndex;
    public int iItemValue;
    public int iRandIndexStart;
    public int iRandIndexEnd;
    public int iRandValueStart;
    public int iRandValueEnd;
}
