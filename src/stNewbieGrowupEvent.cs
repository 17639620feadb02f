// 신규 성장 이벤트 한 칸
public class stNewbieGrowupEvent
{
    public byte btIndex;
    public byte btType;
    public byte btDataType;
    public byte btDataCount;
    public int iItemIndex;
    public int iItemCount;
}
