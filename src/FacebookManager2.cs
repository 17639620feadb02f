using Facebook.Unity;

/// <summary>
/// Facebook sign-in for cloud saves: GoLogin asks the SDK to log in (the answer comes through its
/// callback) and the provider UID is the logged-in user's id.
/// </summary>
public class FacebookManager2 : CSingletonMono<FacebookManager2>
{
	public string m_strProviderUID = string.Empty;
	private bool m_bLogin = false;
	private CUI m_CUI = null;

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	public bool IsLogin()
	{
		return m_bLogin;
	}

	/// <summary>True when logged in; otherwise asks for a login and answers false (the caller stops there).</summary>
	public bool GoLogin()
	{
		if (IsLogin())
			return true;

		FB.LogInWithReadPermissions(new[] { "public_profile" }, OnLogin);
		return false;
	}

	void OnLogin(ILoginResult result)
	{
		m_bLogin = result.AccessToken != null;
		m_strProviderUID = m_bLogin ? result.AccessToken.UserId : string.Empty;

		// The options panel, when open, shows the new state.
		CChildOptionUI pOptionUI = m_CUI != null ? m_CUI.GetChildUI(CChildUI.EChildID.option) as CChildOptionUI : null;
		if (pOptionUI != null)
			pOptionUI.StartCoroutine(pOptionUI.DelaySetTextFacebookLogin(0.1f));
	}

	public void LogOut()
	{
		FB.LogOut();
		m_bLogin = false;
		m_strProviderUID = string.Empty;
	}
}
