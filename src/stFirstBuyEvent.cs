using System.Collections.Generic;

// 첫 구매 / 한정 / 후원 상품 보상
public class stFirstBuyEvent
{
    public int iIndex;
    public int iCodeName;
    public int iRubyCount;
    public List<CItem> lstReward = new List<CItem>();
}
