/// <summary>
/// Forwards this cell's record, cast to stStageRank, with the cell's own index to the
/// CChildStageRankUI singleton, which draws the row; input that is not a CReuseCellData is ignored.
/// </summary>
public class CReuseCellUIStageRankElement : UIReuseScrollViewCell
{
    // CTor
    public CReuseCellUIStageRankElement() : base()
    {
    }



    // Method
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Celldata = CellData as CReuseCellData;

        if (Celldata == null)
            return;

        m_CellData = Celldata;
        stStageRank stData = (stStageRank) Celldata.data;

        CSingletonMono<CChildStageRankUI>.Instance.DiplayElement(GetIndex(), stData);
    }
}
