using System.Collections.Generic;

/// <summary>One drop set of the drop table: the map it belongs to and the items it can drop.</summary>
public class stDropSet
{
	public int iIndex;
	public int iCondition;
	public byte btMapType;
	public int iNameCode;
	public List<stDropSetItem> lstDropItemSet = new List<stDropSetItem>();

	/// <summary>The items this set can drop, each once, in table order (for reward views).</summary>
	public List<int> GetViewDropSet()
	{
		List<int> lstItem = new List<int>();
		for (int i = 0; i < lstDropItemSet.Count; i++)
		{
			if (lstDropItemSet[i].iDropItem != 0 && !lstItem.Contains(lstDropItemSet[i].iDropItem))
				lstItem.Add(lstDropItemSet[i].iDropItem);
		}
		return lstItem;
	}
}
