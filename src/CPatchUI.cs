using UnityEngine;

/// <summary>
/// Driver of the patch scene's screen: keeps the download progress that ResourceSwitcher
/// reports and whether a server has been chosen. Instance is the live one (null outside the
/// patch scene).
/// </summary>
public class CPatchUI : CSingletonMono<CPatchUI>
{
	float m_fProgress;
	string m_strProgress = string.Empty;
	bool m_bSelectServer;

	/// <summary>Takes the download's total progress (0..1) and its text from ResourceSwitcher.</summary>
	public void ProgressBar()
	{
		m_fProgress = Mathf.Clamp01(ResourceSwitcher.fChekTotalProgress);
		m_strProgress = ResourceSwitcher.strProgress;
	}

	public void SetSelectServer(bool bSelect)
	{
		m_bSelectServer = bSelect;
	}
}
