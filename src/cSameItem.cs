using System.Collections.Generic;

// 같은 아이템으로 묶이는 아이템 목록 (수량을 합산)
public class cSameItem
{
    public int iIndex;
    public List<int> lstItem = new List<int>();

    public bool IsSameItem(int iItemIndex)
    {
        return iItemIndex == iIndex || lstItem.Contains(iItemIndex);
    }
}
