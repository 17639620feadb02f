// 시간 던전 (lstDungeonTimeInfo 의 11칸)
public class CDungeonInfo
{
    public enum e_Type
    {
        gold1 = 0,
        max = 11,
    }
}
