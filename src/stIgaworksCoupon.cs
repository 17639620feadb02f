using System.Collections.Generic;

// 쿠폰 보상 (lstItem[i] 를 lstCount[i] 개)
public class stIgaworksCoupon
{
    public int iIndex;
    public byte btType;
    public string strName;
    public int iNameCode;
    public List<int> lstItem = new List<int>();
    public List<int> lstCount = new List<int>();
}
