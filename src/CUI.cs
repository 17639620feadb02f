using System.Collections.Generic;

using UnityEngine;
using ChatServer;
using ScottGarland;

/// <summary>UI 기본 클래스입니다.</summary>
public partial class CUI : MonoBehaviour
{
	private float m_fAddChildUITime = 0.0f;				

	protected AsyncOperation async = null;				

	private float m_fPressedTime = 0.0f;				
	private float m_fOnCheckTimeStartTime = 0.0f;		
	private int m_iOnCheckTimeProcessTime = 0;			
	private int m_iOnCheckTimeSystemTime = 0;			
	private long m_lOnCheckTimeStartProcessTick = 0;	
	private long m_lOnCheckTimeStartSystemTick = 0;		

	public  GameObject m_goUIRoot = null;				
	public  GameObject m_go3DUIRoot = null;				
	private CChatClient m_pChatClient = null;			


	/// <summary>자식 UI 리스트</summary>
	protected Dictionary<CChildUI.EChildID, CChildUI> m_dicChildUI = new Dictionary<CChildUI.EChildID, CChildUI>();

	protected Component m_pComponent = null;

	/// <summary>루트 AudioSource</summary>
	protected AudioSource m_pAudioSource = null;
	
	/// <summary>버튼</summary>
	protected UIButton m_pUIButton = null;

	/// <summary>조이스틱</summary>
	protected UIJoystick m_pUIJoystick = null;
	
	/// <summary>스크롤뷰</summary>
	protected UIScrollView m_pUIScrollView = null;

	/// <summary>리유즈스크롤뷰</summary>
	protected UIReuseScrollView m_pUIReuseScrollView = null;

	/// <summary>변경되는 버튼 메세지</summary>
	protected UIButtonMessage m_pUIButtonMessage = null;
	
	/// <summary>움직이는 버튼</summary>
	protected UIDragObject m_pUIDragObject = null;

	/// <summary>애니매이션</summary>
	protected Animation m_pAnimation = null;
	
	/// <summary>카메라</summary>
	protected GameObject m_goCamera = null;

	protected Dictionary<string, Component> m_dicUI = new Dictionary<string, Component>();
	private Dictionary<string, AudioSource> m_dicAudioSource = new Dictionary<string, AudioSource>();
	private Dictionary<string, UIButton> m_dicUIButton = new Dictionary<string, UIButton>();
	private Dictionary<string, UIJoystick> m_dicUIJoystick = new Dictionary<string, UIJoystick>();
	private Dictionary<string, UIScrollView> m_dicUIScrollView = new Dictionary<string, UIScrollView>();
	private Dictionary<string, UIReuseScrollView> m_dicUIReuseScrollView = new Dictionary<string, UIReuseScrollView>();
	/// <summary>
	/// A single object name can carry several UIButtonMessage components, one per trigger, so they
	/// are keyed by name first and then by trigger.
	/// </summary>
	private Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>> m_dicUIButtonMessage = new Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>>();
	private Dictionary<string, UIDragObject> m_dicUIDragObject = new Dictionary<string, UIDragObject>();
	private Dictionary<string, Animation> m_dicAnimation = new Dictionary<string, Animation>();
	private List<CAnimationUI> m_lstPlayingAnimation = new List<CAnimationUI>();
	private Dictionary<string, CFadeUI> m_dicFadeUI = new Dictionary<string, CFadeUI>();
	/// <summary>
	/// Names queued here are taken out of m_dicFadeUI in a separate step, because removing entries
	/// from a Dictionary while it is being enumerated throws. The other m_lstDelete lists pair with
	/// their dictionaries for the same reason.
	/// </summary>
	private List<string> m_lstDeleteFadeUI = new List<string>();
	private Dictionary<string, CImpactUI> m_dicImpactUI = new Dictionary<string, CImpactUI>();
	private List<string> m_lstDeleteImpactUI = new List<string>();
	private Dictionary<string, CMovingUI> m_dicMovingUI = new Dictionary<string, CMovingUI>();
	private List<string> m_lstDeleteMovingUI = new List<string>();
	private Dictionary<string, CRotatingUI> m_dicRotatingUI = new Dictionary<string, CRotatingUI>();
	private List<string> m_lstDeleteRotatingUI = new List<string>();
	private Dictionary<string, CUISpriteFillAmount> m_dicUISpriteFillAmount = new Dictionary<string, CUISpriteFillAmount>();
	private List<string> m_lstDeleteUISpriteFillAmount = new List<string>();
	private Dictionary<string, CEditUILabelTextNumber> m_dicEditUILabelTextNumber = new Dictionary<string, CEditUILabelTextNumber>();
	private List<string> m_lstDeleteEditUILabelTextNumber = new List<string>();
	
	/// <summary>활성 UI 관련</summary>
	private Dictionary<string, CActiveUI> m_dicActiveUI = new Dictionary<string, CActiveUI>();
	private List<string> m_lstDeleteActiveUI = new List<string>();
	/// <summary>
	/// Maps a UI name to a float, kept apart from m_dicActiveUI so that an entry stays recorded
	/// when its CActiveUI entry is removed.
	/// </summary>
	private Dictionary<string, float> m_dicAllActiveUI = new Dictionary<string, float>();
	
	/// <summary>
	/// Starts at int.MaxValue, so the counter is at the top of its range before any fade key is
	/// built from it; code that changes it must not step past that limit.
	/// </summary>
	private int m_iFadeCount = 2147483647;
	private int m_iImpactCount = 2147483647;
	private int m_iMovingCount = 2147483647;
	private int m_iRotatingCount = 2147483647;
	
	
	/// <summary> 다시시작클릭 판단</summary>
	private string m_strInputScene = string.Empty;
	private Dictionary<string, float> m_dicUserPressedTime = new Dictionary<string, float>();
	
	/// <summary>팝업뷰 관련</summary> 
	private List<cPopupUI> m_lstPopupUI = new List<cPopupUI>();
	private float m_fRemovePopupUITime = 0.0f;

	/// <summary>텍스처 2D 관련</summary>
	private Dictionary<string, Texture2D> m_dicTexture2D = new Dictionary<string, Texture2D>();

	/// <summary>리소스 쪽에서 로드한 UI 관련</summary>
	private Dictionary<string, COriginalUIInfo> m_dicOriginalUIInfo = new Dictionary<string, COriginalUIInfo>();
	
	
	/// <summary>자신이 속한 Scene 명</summary>
	protected string m_strThisScene = string.Empty;

	/// <summary>메세지를 처리하는 함수 리스트</summary>
	private List<CMessageProcess> m_lstMessageProcess = new List<CMessageProcess>();

	/// <summary>문자열 처리용</summary>
	private System.Text.StringBuilder sb = new System.Text.StringBuilder();

	private bool m_bBuyCharacterSkip = false;					
	
	
	/// <summary>소재가챠 관련</summary>
	public string m_strPotentialMessage = string.Empty;

	/// <summary>소재가챠 관련</summary>
	public List<int> m_lstGachaIndex = new List<int>();
	/// <summary>
	/// BigInteger holds counts that can go beyond the range of long. The entry at each index lines
	/// up with the same index in m_lstGachaIndex, m_lstGachaType and m_lstGachaDelay, so the four
	/// lists must be added to and cleared together.
	/// </summary>
	public List<BigInteger> m_lstGachaCount = new List<BigInteger>();
	public List<int> m_lstGachaType = new List<int>();
	public List<float> m_lstGachaDelay = new List<float>();


	private string m_strPressItemDetailButtonName = string.Empty;
	public byte m_btGachaType = 0;
	public byte m_btGachaCount = 0;

	/// <summary>
	/// Channels are divided by 255 because Color takes 0 to 1 values; for example 141 / 255 gives
	/// about 0.553 for red, and alpha is fully opaque.
	/// </summary>
	private Color m_colorSmelt = new Color(141.0f / 255.0f, 93.0f / 255.0f, 75.0f / 255.0f, 255.0f / 255.0f);

	/// <summary>리뷰 관련</summary>
	public enum e_Review
	{
		INFORMATION,
		TRYAGAIN,
		REVIEW,
		FEEDBACK,
	}

	/// <summary>
	/// Review flow begins at INFORMATION each time a screen is created.
	/// </summary>
	public e_Review m_eReview = e_Review.INFORMATION;

	/// <summary>
	/// Once set, the storage permission request is never sent again from this screen.
	/// </summary>
	protected bool m_bRequestPermissionStorage = false;	// 권한 요청을 한번만 보내기 위하여 사용
	protected bool m_bCheckPermissionStorage = false;	// 권한 체크를 한번만 보내기 위하여 사용

	/// <summary>해당 매니저의 정보를 얻는다.</summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		// Returns null while the CGamePlay singleton does not exist, for example before it is
		// created or after it is torn down, so callers must check the result.
		if (CSingletonMono<CGamePlay>.Instance == null)
			return null;
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	/// <summary>자식 UI 가져오기</summary>
	public CChildUI GetChildUI(CChildUI.EChildID eChildID)
	{
		// The null check keeps the lookup from throwing if the dictionary is ever set to null by a
		// derived screen.
		if (m_dicChildUI == null)
			return null;
		// An id that was never added yields null rather than throwing, so a panel can be asked for
		// before it is registered.
		if (m_dicChildUI.ContainsKey(eChildID) == true)
			return m_dicChildUI[eChildID];
		else
			return null;
	}

	
	private CUserInfo.e_AdsType m_eAdsType = CUserInfo.e_AdsType.INTERSTITIAL;
}
