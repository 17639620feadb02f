using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list view that keeps a fixed number of cell objects (made from m_goCellPrefab under this grid) and a
/// list of items; cell k shows item m_iScrollStart + k and is refreshed from it.
/// </summary>
public class UIReuseGrid : MonoBehaviour
{
	public GameObject m_goCellPrefab = null;
	public int m_iCellCount = 8;
	public int m_Column = 1;
	public float m_cellWidth = 100f;
	public float m_cellHeight = 100f;
	public int m_iScrollStart = 0;

	private List<IReuseCellData> m_lstData = new List<IReuseCellData>();
	private List<UIReuseScrollViewCell> m_lstCell = new List<UIReuseScrollViewCell>();

	public int MaxCellData { get { return m_lstData.Count; } }

	public int GetCellCount()
	{
		return m_iCellCount;
	}

	public void InitData(List<IReuseCellData> lstData)
	{
		m_lstData = lstData != null ? new List<IReuseCellData>(lstData) : new List<IReuseCellData>();
		m_iScrollStart = 0;
		UpdateAllCellData();
	}

	public IReuseCellData GetCellData(int iIndex)
	{
		if (iIndex < 0 || iIndex >= m_lstData.Count)
			return null;
		return m_lstData[iIndex];
	}

	/// <summary>The item whose value (data) is the given object.</summary>
	public CReuseCellData GetCellData(object data)
	{
		for (int i = 0; i < m_lstData.Count; i++)
		{
			CReuseCellData pData = m_lstData[i] as CReuseCellData;
			if (pData != null && object.Equals(pData.data, data))
				return pData;
		}
		return null;
	}

	/// <summary>The cell now showing the item whose value is the given object.</summary>
	public UIReuseScrollViewCell GetUIReuseScrollViewCell(object data)
	{
		CReuseCellData pData = GetCellData(data);
		if (pData == null)
			return null;
		for (int i = 0; i < m_lstCell.Count; i++)
		{
			if (m_lstCell[i] != null && m_lstCell[i].m_CellData == pData)
				return m_lstCell[i];
		}
		return null;
	}

	/// <summary>
	/// The k-th cell object, made from the cell prefab the first time it is asked for. Without a prefab the
	/// grid's first child that is a cell serves as the template (it is hidden and never shows data itself).
	/// </summary>
	public UIReuseScrollViewCell GetScrollViewCell(int iIndex)
	{
		if (iIndex < 0 || iIndex >= m_iCellCount)
			return null;
		FindTemplate();
		while (m_lstCell.Count <= iIndex)
			m_lstCell.Add(null);
		if (m_lstCell[iIndex] == null && m_goCellPrefab != null)
		{
			GameObject go = (GameObject)Instantiate(m_goCellPrefab);
			go.SetActive(true);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3((iIndex % Mathf.Max(1, m_Column)) * m_cellWidth, -(iIndex / Mathf.Max(1, m_Column)) * m_cellHeight, 0f);
			go.transform.localScale = Vector3.one;
			m_lstCell[iIndex] = (UIReuseScrollViewCell)go.GetComponent(typeof(UIReuseScrollViewCell));
		}
		return m_lstCell[iIndex];
	}

	void Awake()
	{
		FindTemplate();
	}

	void FindTemplate()
	{
		if (m_goCellPrefab != null)
			return;
		for (int i = 0; i < transform.childCount && m_goCellPrefab == null; i++)
		{
			if (transform.GetChild(i).GetComponent(typeof(UIReuseScrollViewCell)) != null)
				m_goCellPrefab = transform.GetChild(i).gameObject;
		}
		if (m_goCellPrefab != null)
		{
			m_goCellPrefab.SetActive(false);
			// A prefab asset sits outside the panel: the panel's registration must not rename the template.
			m_goCellPrefab.transform.parent = null;
		}
	}

	public UIReuseScrollViewCell GetScrollViewCell(string strName)
	{
		for (int i = 0; i < m_lstCell.Count; i++)
		{
			if (m_lstCell[i] != null && m_lstCell[i].name == strName)
				return m_lstCell[i];
		}
		return null;
	}

	/// <summary>The list position of the item shown by the cell whose object has this name, or -1.</summary>
	public int GetScrollCellIndex(string strName)
	{
		for (int i = 0; i < m_lstCell.Count; i++)
		{
			if (m_lstCell[i] == null)
				continue;
			Component[] pComponents = m_lstCell[i].GetComponentsInChildren<Component>(true);
			for (int j = 0; j < pComponents.Length; j++)
			{
				if (pComponents[j].name == strName)
					return m_iScrollStart + i;
			}
		}
		return -1;
	}

	public void AddItem(IReuseCellData ListData, bool Update = true)
	{
		m_lstData.Add(ListData);
		if (Update)
			UpdateAllCellData();
	}

	public void InsertItem(int idx, IReuseCellData ListData, bool Update = true)
	{
		m_lstData.Insert(Mathf.Clamp(idx, 0, m_lstData.Count), ListData);
		if (Update)
			UpdateAllCellData();
	}

	public void RemoveItem(IReuseCellData ListData, bool Update = true)
	{
		m_lstData.Remove(ListData);
		if (Update)
			UpdateAllCellData();
	}

	public void ClearItem(bool Update = true)
	{
		m_lstData.Clear();
		m_iScrollStart = 0;
		if (Update)
			UpdateAllCellData();
	}

	/// <summary>Each cell shows its item (by scroll position) and is hidden when there is none.</summary>
	public void UpdateAllCellData()
	{
		if (m_iScrollStart > Mathf.Max(0, m_lstData.Count - m_lstCell.Count))
			m_iScrollStart = Mathf.Max(0, m_lstData.Count - m_lstCell.Count);
		for (int i = 0; i < m_lstCell.Count; i++)
		{
			UIReuseScrollViewCell pCell = m_lstCell[i];
			if (pCell == null)
				continue;
			int iData = m_iScrollStart + i;
			if (iData < m_lstData.Count)
			{
				pCell.gameObject.SetActive(true);
				pCell.UpdateData(m_lstData[iData]);
			}
			else
			{
				pCell.m_CellData = null;
				pCell.gameObject.SetActive(false);
			}
		}
	}

	public void AllValidate()
	{
		UpdateAllCellData();
	}
}
