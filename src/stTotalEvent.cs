/// <summary>Table row of the event menu: which tab an event opens and its function.</summary>
public class stTotalEvent
{
	public int iIndex;
	public CGlobalUI.e_EventTab eEventTab;
	public string strFunc;
}
