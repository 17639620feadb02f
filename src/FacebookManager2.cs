/// <summary>
/// Facebook sign-in for cloud saves. No Facebook SDK is linked into this build, so a login never
/// completes: IsLogin stays false and m_strProviderUID empty.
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

	/// <summary>Asks for a login and answers whether the user is logged in.</summary>
	public bool GoLogin()
	{
		return IsLogin();
	}

	public void LogOut()
	{
		m_bLogin = false;
		m_strProviderUID = string.Empty;
	}
}
