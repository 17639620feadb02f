using UnityEngine;

/// <summary>
/// The game's bridge to the Tapjoy SDK: one placement per e_TapjoyMenu, named after it. Content
/// shows only when its placement is ready; an AutoPlayVideo shown to its end is rewarded as the
/// tapjoy video ad.
/// </summary>
public class TapjoyManager : MonoBehaviour
{
	public enum e_TapjoyMenu
	{
		Main1,
		Store,
		OfferWall,
		AutoPlayVideo,
		User_Pause,
		Exit,
	}

	private CUI m_CUI = null;

	public static TapjoyManager newInstance
	{
		get { return CSingletonMono<TapjoyManager>.newInstance; }
	}

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	public bool IsContentReady(e_TapjoyMenu eMenu)
	{
		return TapjoyUnity.Tapjoy.IsContentReady(eMenu.ToString());
	}

	// Returns false when the placement has no content to show.
	public bool ShowContent(e_TapjoyMenu eMenu)
	{
		if (!IsContentReady(eMenu))
			return false;

		bool bCompleted = TapjoyUnity.Tapjoy.ShowContent(eMenu.ToString());
		if (bCompleted && eMenu == e_TapjoyMenu.AutoPlayVideo && m_CUI != null)
			m_CUI.MovieSuccess(COptionControl.e_SelectVideoAds.tapjoy);

		return true;
	}

	// Shows the main placement's content when it is ready; true while it is on screen.
	public bool ReadyMainContent()
	{
		return ShowContent(e_TapjoyMenu.Main1);
	}

	public void ConfigureGDPR(bool bUserConsent)
	{
		TapjoyUnity.Tapjoy.SetUserConsent(bUserConsent ? "1" : "0");
	}

	public void TrackPurchase(string strProductId, string strCurrencyCode, double dPrice, string strCampaignId)
	{
		TapjoyUnity.Tapjoy.TrackPurchase(strProductId, strCurrencyCode, dPrice, strCampaignId);
	}
}
