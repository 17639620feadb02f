
/// <summary>Battle result panel.</summary>
public class CChildResultUI : CChildUI
{
	private bool m_bPVPPointSet = false;

	/// <summary>Marks that the server's PvP points for this result have arrived.</summary>
	public void SetPVPPointSet()
	{
		m_bPVPPointSet = true;
	}

	/// <summary>In auto play, once the points are in, the result closes by itself (as Escape does).</summary>
	public void ResultAutoPopup()
	{
		if (m_bPVPPointSet)
			Escape();
	}
}
