/// <summary>
/// Stores the cell's record and hands it, with the cell index, to
/// CChildGuildCoopRankUI.DiplayElement, which draws the whole row.
/// </summary>
public class CReuseCellUIGuildCoopRankElement : UIReuseScrollViewCell
{
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData CellData1 = CellData as CReuseCellData;
        if (null == CellData1)
            return;

        m_CellData = CellData1;
        cCoopRank data = (cCoopRank)CellData1.data;

        CSingletonMono<CChildGuildCoopRankUI>.Instance.DiplayElement(GetIndex(), data);
    }
}
