using UnityEngine;

/// <summary>One cell object of a UIReuseGrid; subclasses fill their widgets from the item they are given.</summary>
public class UIReuseScrollViewCell : MonoBehaviour
{
	public CReuseCellData m_CellData = null;
	private string m_strIndex = string.Empty;

	/// <summary>The suffix the cell's widgets were registered with (AddDynamicUI), e.g. "3".</summary>
	public string GetIndex()
	{
		return m_strIndex;
	}

	public void SetIndex(string strIndex)
	{
		m_strIndex = strIndex;
	}

	public virtual void UpdateData()
	{
		UpdateData(m_CellData);
	}

	public virtual void UpdateData(IReuseCellData CellData)
	{
		m_CellData = CellData as CReuseCellData;
	}
}
