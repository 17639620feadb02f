/// <summary>
/// The play session's mode: the chosen map and round, the opponents of the PvP kinds, and the
/// outcome flags the battle sets.
/// </summary>
public class CGameMode
{
	/// <summary>The chosen map; until one is chosen, the main map (1-1, where EH_btn_GoMain goes).</summary>
	public int iSelectMap = 1010;
	public int iSelectRound;
	public long l3v3UserSeq;
	public long lChaos3v3UserSeq;
	public long lGuildWar3v3UserSeq;
	public float fStartTime;
	public byte btContinue;
	public bool bAutoFire;
	public bool bWin;
	public bool bLose;
	public bool bDie;
	public bool bEnd;
	public bool bTimeOver;
	public bool bMonsterDieEvent;

	/// <summary>
	/// Starts a play afresh: clears the last outcome and refills the continues from the chosen
	/// map; the map choice and opponents stay.
	/// </summary>
	public void ClearMode()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_MAP_CONTROL);
		stMapInfo sMapInfo = pMapControl != null ? pMapControl.GetMapInfo(iSelectMap) : null;
		btContinue = sMapInfo != null ? sMapInfo.btContinue : (byte)0;
		bWin = false;
		bLose = false;
		bDie = false;
		bEnd = false;
		bTimeOver = false;
		bMonsterDieEvent = false;
	}
}
