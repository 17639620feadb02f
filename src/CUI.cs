/*
 * A MonoBehaviour base for UI screens that finds widgets by name and animates them over time.
 * Registries built from loaded UI map each object name to its component, its button messages by
 * trigger, its scroll views, joysticks, audio sources, animations, and the position, scale and
 * colour it was loaded with. Name-based helpers look a name up with a SetUI-style call, which
 * stores the match in a shared cursor field such as m_pComponent, and then act on that field.
 * Timed effects (fade, impact, move, rotate, fill, number count, delayed activation) are stored as
 * records keyed by widget name, with start and end times taken from Time.time. Each Update method
 * advances its records by their progress and removes the finished ones after its loop, and adding
 * an effect again for the same name replaces the pending one.
 */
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

	/// <summary>
	/// The widget found by the last name lookup. Helpers read it right after SetUI succeeds, so any
	/// other lookup in between replaces it.
	/// </summary>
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

	/// <summary>
	/// Name-to-component registry that GetUI and SetUI resolve against. AddSlot also uses its Count
	/// as the running number in slot names.
	/// </summary>
	protected Dictionary<string, Component> m_dicUI = new Dictionary<string, Component>();
	private Dictionary<string, AudioSource> m_dicAudioSource = new Dictionary<string, AudioSource>();
	private Dictionary<string, UIButton> m_dicUIButton = new Dictionary<string, UIButton>();
	private Dictionary<string, UIJoystick> m_dicUIJoystick = new Dictionary<string, UIJoystick>();
	private Dictionary<string, UIScrollView> m_dicUIScrollView = new Dictionary<string, UIScrollView>();
	private Dictionary<string, UIReuseScrollView> m_dicUIReuseScrollView = new Dictionary<string, UIReuseScrollView>();
	/// <summary>
	/// Nested by trigger so one widget name can have a separate button message for each trigger,
	/// such as click or press.
	/// </summary>
	private Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>> m_dicUIButtonMessage = new Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>>();
	private Dictionary<string, UIDragObject> m_dicUIDragObject = new Dictionary<string, UIDragObject>();
	private Dictionary<string, Animation> m_dicAnimation = new Dictionary<string, Animation>();
	/// <summary>
	/// Animations started by name. UpdateAnimationUI drops an entry once its clip is no longer
	/// playing or its name has no Animation.
	/// </summary>
	private List<CAnimationUI> m_lstPlayingAnimation = new List<CAnimationUI>();
	/// <summary>
	/// Each effect dictionary has a matching delete list. Finished keys are collected during the
	/// foreach and removed afterwards, because removing from a Dictionary while enumerating it
	/// throws InvalidOperationException.
	/// </summary>
	private Dictionary<string, CFadeUI> m_dicFadeUI = new Dictionary<string, CFadeUI>();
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
	/// Time.time of the last immediate activation change for each name. It is written only when
	/// ActiveUI actually switches an object, not when it just queues a delayed request.
	/// </summary>
	private Dictionary<string, float> m_dicAllActiveUI = new Dictionary<string, float>();
	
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
	public List<BigInteger> m_lstGachaCount = new List<BigInteger>();
	public List<int> m_lstGachaType = new List<int>();
	public List<float> m_lstGachaDelay = new List<float>();


	private string m_strPressItemDetailButtonName = string.Empty;
	public byte m_btGachaType = 0;
	public byte m_btGachaCount = 0;

	/// <summary>
	/// Unity Color channels are floats from 0 to 1, so each 0–255 channel value is divided by 255.
	/// The alpha of 255/255 gives 1, which is fully opaque.
	/// </summary>
	private Color m_colorSmelt = new Color(141.0f / 255.0f, 93.0f / 255.0f, 75.0f / 255.0f, 255.0f / 255.0f);

	public e_Review m_eReview = e_Review.INFORMATION;

	protected bool m_bRequestPermissionStorage = false;	// 권한 요청을 한번만 보내기 위하여 사용
	protected bool m_bCheckPermissionStorage = false;	// 권한 체크를 한번만 보내기 위하여 사용

	/// <summary>해당 매니저의 정보를 얻는다.</summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		// Returns null when the CGamePlay singleton instance is null, so callers must null-check
		// the manager before using it.
		if (CSingletonMono<CGamePlay>.Instance == null)
			return null;
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	/// <summary>자식 UI 가져오기</summary>
	public CChildUI GetChildUI(CChildUI.EChildID eChildID)
	{
		// ContainsKey is checked before indexing so an unknown id gives null instead of a
		// KeyNotFoundException.
		if (m_dicChildUI == null)
			return null;
		if (m_dicChildUI.ContainsKey(eChildID) == true)
			return m_dicChildUI[eChildID];
		else
			return null;
	}

	
	private CUserInfo.e_AdsType m_eAdsType = CUserInfo.e_AdsType.INTERSTITIAL;

	#region UI registry and basic edits (name-keyed helpers used by every screen)

	/// <summary>Data attached to a widget name per trigger (SetUIData / SetUIData2 / SetUIData3).</summary>
	private Dictionary<string, object[]> m_dicUIData = new Dictionary<string, object[]>();

	/// <summary>
	/// Joins the name and the trigger's integer value, so one name keeps separate data per trigger.
	/// For example, name "Btn" with a trigger whose value is 2 gives the key "Btn|2".
	/// </summary>
	private string UIDataKey(string strUIName, UIButtonMessage.Trigger trigger)
	{
		return strUIName + "|" + (int)trigger;
	}

	/// <summary>
	/// Creates the three-slot array the first time a key is used. Writing one slot leaves the other
	/// two as they were, and an iSlot outside 0–2 would throw IndexOutOfRangeException.
	/// </summary>
	private void SetUIDataSlot(string strUIName, int iSlot, object data, UIButtonMessage.Trigger trigger)
	{
		string strKey = UIDataKey(strUIName, trigger);
		if (m_dicUIData.ContainsKey(strKey) == false)
			m_dicUIData.Add(strKey, new object[3]);
		m_dicUIData[strKey][iSlot] = data;
	}

	/// <summary>
	/// Returns null for a null name, for a key never set, and for a slot never written, so callers
	/// cannot tell these cases apart.
	/// </summary>
	private object GetUIDataSlot(string strUIName, int iSlot, UIButtonMessage.Trigger trigger)
	{
		object[] data;
		if (strUIName == null || m_dicUIData.TryGetValue(UIDataKey(strUIName, trigger), out data) == false)
			return null;
		return data[iSlot];
	}

	/// <summary>
	/// The three setters write slots 0, 1 and 2 under the same name and trigger key. Data set with
	/// the default OnClick is only read back by a getter that also uses OnClick.
	/// </summary>
	public void SetUIData(string strUIName, object data, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { SetUIDataSlot(strUIName, 0, data, trigger); }
	public void SetUIData2(string strUIName, object data, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { SetUIDataSlot(strUIName, 1, data, trigger); }
	public void SetUIData3(string strUIName, object data, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { SetUIDataSlot(strUIName, 2, data, trigger); }
	public object GetUIData(string strUIName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { return GetUIDataSlot(strUIName, 0, trigger); }
	public object GetUIData2(string strUIName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { return GetUIDataSlot(strUIName, 1, trigger); }
	public object GetUIData3(string strUIName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick) { return GetUIDataSlot(strUIName, 2, trigger); }

	/// <summary>The clicked object a button handler receives.</summary>
	public GameObject GetData(object data)
	{
		// Uses an as-cast, so anything that is not a GameObject, including null, gives null rather
		// than throwing.
		return data as GameObject;
	}

	/// <summary>Attaches data to the button (for that trigger) in the object go; the handler reads it by the button's name.</summary>
	public void EditButtonData(GameObject go, object data, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		// The data is stored under the found message's GameObject name, not under go's name. Two
		// buttons that share a name therefore share the same data slot.
		UIButtonMessage pMessage = FindButtonMessage(go, trigger);
		if (pMessage != null)
			SetUIData(pMessage.gameObject.name, data, trigger);
	}

	/// <summary>Points the widget's button message (for that trigger) at the object (script or GameObject) that holds the handler.</summary>
	public void EditButtonLinkScript(string strUIName, object pScript, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		// SetUIButtonMessage fills m_pUIButtonMessage. If the name or trigger is not registered,
		// nothing is changed.
		if (SetUIButtonMessage(strUIName, trigger))
			m_pUIButtonMessage.target = ScriptObject(pScript);
	}

	/// <summary>
	/// This overload searches go's own hierarchy instead of the name registry, so it works on
	/// objects whose names were never registered.
	/// </summary>
	public void EditButtonLinkScript(GameObject go, object pScript, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = FindButtonMessage(go, trigger);
		if (pMessage != null)
			pMessage.target = ScriptObject(pScript);
	}

	/// <summary>
	/// Takes either a GameObject or a Component and returns its GameObject. Any other object, or
	/// null, yields a null target.
	/// </summary>
	private GameObject ScriptObject(object pScript)
	{
		if (pScript is GameObject)
			return (GameObject)pScript;
		Component pComponent = pScript as Component;
		return pComponent != null ? pComponent.gameObject : null;
	}

	public void EditButtonLinkFunction(string strUIName, string strFunction, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		if (SetUIButtonMessage(strUIName, trigger))
			m_pUIButtonMessage.functionName = strFunction;
	}

	/// <summary>
	/// Sets the handler method name on the first message matching the trigger within go's
	/// hierarchy.
	/// </summary>
	public void EditButtonLinkFunction(GameObject go, string strFunction, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = FindButtonMessage(go, trigger);
		if (pMessage != null)
			pMessage.functionName = strFunction;
	}

	private UIButtonMessage FindButtonMessage(GameObject go, UIButtonMessage.Trigger trigger)
	{
		if (go == null)
			return null;
		// includeInactive is true, so disabled children are searched too. The first matching
		// message in hierarchy order wins.
		UIButtonMessage[] pMessages = go.GetComponentsInChildren<UIButtonMessage>(true);
		for (int i = 0; i < pMessages.Length; i++)
		{
			if (pMessages[i].trigger == trigger)
				return pMessages[i];
		}
		return null;
	}

	/// <summary>
	/// Returns null when the name or trigger has no registered message.
	/// </summary>
	public GameObject GetButtonLinkScript(string strUIName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		if (SetUIButtonMessage(strUIName, trigger))
			return m_pUIButtonMessage.target;
		return null;
	}

	/// <summary>
	/// Returns an empty string, not null, when nothing is registered.
	/// </summary>
	public string GetButtonLinkFunction(string strUIName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		if (SetUIButtonMessage(strUIName, trigger))
			return m_pUIButtonMessage.functionName;
		return string.Empty;
	}

	/// <summary>
	/// The cursor is cleared first so a failed lookup never leaves a previous widget's message in
	/// place. The result is true only for a registered, non-null entry.
	/// </summary>
	private bool SetUIButtonMessage(string strKey, UIButtonMessage.Trigger trigger)
	{
		m_pUIButtonMessage = null;
		if (m_dicUIButtonMessage == null || m_dicUIButtonMessage.ContainsKey(strKey) == false || m_dicUIButtonMessage[strKey].ContainsKey(trigger) == false)
			return false;
		m_pUIButtonMessage = m_dicUIButtonMessage[strKey][trigger];
		return m_pUIButtonMessage != null;
	}

	/// <summary>
	/// Same pattern as SetUIButtonMessage: clear the cursor field, then fill it only from a
	/// registered non-null entry.
	/// </summary>
	private bool SetUIJoystick(string strKey)
	{
		m_pUIJoystick = null;
		if (m_dicUIJoystick == null || m_dicUIJoystick.ContainsKey(strKey) == false)
			return false;
		m_pUIJoystick = m_dicUIJoystick[strKey];
		return m_pUIJoystick != null;
	}

	private bool SetUIScrollView(string strKey)
	{
		m_pUIScrollView = null;
		if (m_dicUIScrollView == null || m_dicUIScrollView.ContainsKey(strKey) == false)
			return false;
		m_pUIScrollView = m_dicUIScrollView[strKey];
		return m_pUIScrollView != null;
	}

	private bool SetUIReuseScrollView(string strKey)
	{
		m_pUIReuseScrollView = null;
		if (m_dicUIReuseScrollView == null || m_dicUIReuseScrollView.ContainsKey(strKey) == false)
			return false;
		m_pUIReuseScrollView = m_dicUIReuseScrollView[strKey];
		return m_pUIReuseScrollView != null;
	}

	/// <summary>Components registered by name: bare Transforms and the NGUI parts screens look up by name.</summary>
	private bool IsUIType(Component pComponent)
	{
		// Transform is one of the accepted types, so a bare object with no NGUI parts still
		// qualifies through its Transform.
		return pComponent is Transform || pComponent is UIWidget || pComponent is UIPanel || pComponent is UIGrid ||
			pComponent is UIReuseGrid || pComponent is UIProgressBar || pComponent is UIToggle || pComponent is UIInput ||
			pComponent is UIScrollView || pComponent is UIReuseScrollView;
	}

	private bool IsNGUIWidget(Component pComponent) { return pComponent is UIWidget; }
	private bool IsUITweenerType(Component pComponent) { return pComponent is UITweener; }
	private bool IsAnimation(Component pComponent) { return pComponent is Animation; }

	/// <summary>
	/// The first component registered under a name wins, and later components with the same name
	/// keep that first record. Non-widgets record white as their colour.
	/// </summary>
	private void AddOriginalUIInfo(Component pComponent)
	{
		if (m_dicOriginalUIInfo.ContainsKey(pComponent.name))
			return;
		Color color = IsNGUIWidget(pComponent) ? ((UIWidget)pComponent).color : Color.white;
		m_dicOriginalUIInfo.Add(pComponent.name, new COriginalUIInfo(pComponent.transform.localPosition, pComponent.transform.localScale, color));
	}

	/// <summary>Keeps the depth (z) each registered widget starts at, by name.</summary>
	private void InitUIPosZ(ref Dictionary<string, float> Zpos, Component pComponent)
	{
		// Indexer assignment, so a later component with the same name overwrites the stored depth,
		// unlike AddOriginalUIInfo.
		Zpos[pComponent.name] = pComponent.transform.localPosition.z;
	}

	/// <summary>Puts the child object under the parent object, keeping its local placement (NGUI's AddChild).</summary>
	public void Attach(string strParent, string strChild)
	{
		Component pParent = GetUI(strParent);
		Component pChild = GetUI(strChild);
		if (pParent == null || pChild == null)
			return;
		// The local values are saved first because setting transform.parent keeps the world
		// position, which changes the local values. Restoring them keeps the child's placement
		// relative to its new parent.
		Vector3 v3Position = pChild.transform.localPosition;
		Vector3 v3Scale = pChild.transform.localScale;
		Quaternion qRotation = pChild.transform.localRotation;
		pChild.transform.parent = pParent.transform;
		pChild.transform.localPosition = v3Position;
		pChild.transform.localScale = v3Scale;
		pChild.transform.localRotation = qRotation;
	}

	/// <summary>Makes one list slot from Prefabs/UI/strPrefab; its root keeps the prefab name plus a running number.</summary>
	public GameObject AddSlot(string strPrefab)
	{
		// The suffix is m_dicUI.Count at the moment of the call. For example, with 12 names
		// registered the suffix is "12".
		GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load(SbString("Prefabs/UI/", strPrefab)));
		AddDynamicUI(go.transform, "Anchor", m_dicUI.Count.ToString());
		return go;
	}

	public void ActiveUI(string strUIName, bool bActive = true, bool bChild = false, float fTime = 0f)
	{
		// A positive delay only queues the request, replacing any pending one for the same name.
		// UpdateActiveUI applies it once Time.time reaches the start time, and a delay of zero or
		// less acts at once.
		if (fTime > 0f)
		{
			CActiveUI pActiveUI = new CActiveUI();
			pActiveUI.fStartTime = Time.time + fTime;
			pActiveUI.bChild = bChild;
			pActiveUI.bActive = bActive;
			m_dicActiveUI[strUIName] = pActiveUI;
			return;
		}
		if (SetUI(strUIName) == false || m_pComponent == null)
			return;
		m_dicAllActiveUI[strUIName] = Time.time;
		m_pComponent.gameObject.SetActive(bActive);
		if (bChild)
		{
			// GetComponentsInChildren includes the root itself and, with true, inactive children
			// too, so the whole subtree ends up in the same state.
			Transform[] pChildren = m_pComponent.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < pChildren.Length; i++)
				pChildren[i].gameObject.SetActive(bActive);
		}
	}

	public bool GetActiveUI(string strUIName)
	{
		if (SetUI(strUIName) == false || m_pComponent == null)
			return false;
		// activeSelf is true even when an ancestor is hidden. GetParentActiveUI reports the parent
		// side through activeInHierarchy.
		return m_pComponent.gameObject.activeSelf;
	}

	public bool GetParentActiveUI(string strUIName)
	{
		if (SetUI(strUIName) == false || m_pComponent == null || m_pComponent.transform.parent == null)
			return false;
		return m_pComponent.transform.parent.gameObject.activeInHierarchy;
	}

	public void RemoveActiveUI(string strUIName)
	{
		// Cancels only a pending delayed change. A state already applied stays as it is.
		m_dicActiveUI.Remove(strUIName);
	}

	private void UpdateActiveUI()
	{
		// Due keys are gathered first and handled in a second loop because removing them inside
		// this foreach would break the enumeration.
		foreach (KeyValuePair<string, CActiveUI> pair in m_dicActiveUI)
		{
			if (Time.time >= pair.Value.fStartTime)
				m_lstDeleteActiveUI.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteActiveUI.Count; i++)
		{
			// The record is read before its key is removed. It is then replayed with no delay, so
			// it applies immediately.
			CActiveUI pActiveUI = m_dicActiveUI[m_lstDeleteActiveUI[i]];
			m_dicActiveUI.Remove(m_lstDeleteActiveUI[i]);
			ActiveUI(m_lstDeleteActiveUI[i], pActiveUI.bActive, pActiveUI.bChild);
		}
		m_lstDeleteActiveUI.Clear();
	}

	public void SetColor(string strUIName, Color color, bool bChild = false)
	{
		if (SetUI(strUIName) == false || m_pComponent == null)
			return;
		// The root is coloured only if it is a widget. With bChild, the child list includes the
		// root too, so a root widget is simply set twice.
		if (IsNGUIWidget(m_pComponent))
			((UIWidget)m_pComponent).color = color;
		if (bChild)
		{
			UIWidget[] pWidgets = m_pComponent.GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < pWidgets.Length; i++)
				pWidgets[i].color = color;
		}
	}

	public void SetAlpha(string strUIName, float fAlpha, bool bChild = false)
	{
		if (SetUI(strUIName) == false || m_pComponent == null)
			return;
		// Uses the component itself if it is a UIRect, otherwise a UIRect on the same object. If
		// neither exists, the alpha is left alone.
		SetAlpha(m_pComponent, fAlpha);
		if (bChild)
		{
			UIRect[] pRects = m_pComponent.GetComponentsInChildren<UIRect>(true);
			for (int i = 0; i < pRects.Length; i++)
				pRects[i].alpha = fAlpha;
		}
	}

	private void SetAlpha(Component pComponent, float fAlpha)
	{
		UIRect pRect = pComponent as UIRect;
		if (pRect == null)
			pRect = (UIRect)pComponent.GetComponent(typeof(UIRect));
		if (pRect != null)
			pRect.alpha = fAlpha;
	}

	public void RevertOriginalColor(string strUIName, bool bChild = false)
	{
		if (SetUI(strUIName) == false || m_pComponent == null)
			return;
		// With bChild, the widgets of the subtree including the root are used, otherwise only the
		// found component. Originals are keyed by name, so same-named widgets all get the first
		// registered colour.
		Component[] pComponents = bChild ? m_pComponent.GetComponentsInChildren<UIWidget>(true) : new Component[] { m_pComponent };
		for (int i = 0; i < pComponents.Length; i++)
		{
			if (IsNGUIWidget(pComponents[i]) && m_dicOriginalUIInfo.ContainsKey(pComponents[i].name))
				((UIWidget)pComponents[i]).color = m_dicOriginalUIInfo[pComponents[i].name].color;
		}
	}

	public void RevertOriginalScale(string strUIName, bool bChild = false)
	{
		if (SetUI(strUIName) == false || m_pComponent == null)
			return;
		// Only names recorded in m_dicOriginalUIInfo are restored. Others keep their current
		// scale.
		Component[] pComponents = bChild ? m_pComponent.GetComponentsInChildren<Transform>(true) : new Component[] { m_pComponent };
		for (int i = 0; i < pComponents.Length; i++)
		{
			if (m_dicOriginalUIInfo.ContainsKey(pComponents[i].name))
				pComponents[i].transform.localScale = m_dicOriginalUIInfo[pComponents[i].name].v3Scale;
		}
	}

	public Color GetColor(string strUIName)
	{
		// When SetUI fails, m_pComponent is null and null is not a UIWidget, so this returns
		// white. A non-widget also returns white.
		if (SetUI(strUIName) == false || IsNGUIWidget(m_pComponent) == false)
			return Color.white;
		return ((UIWidget)m_pComponent).color;
	}

	public Vector3 GetLocalScale(string strUIName)
	{
		Transform pTransform = UITransform(strUIName, null);
		// An unknown name gives Vector3.one, the identity scale.
		return pTransform != null ? pTransform.localScale : Vector3.one;
	}

	public void SetLocalRotation(string strUIName, Vector3 v3Rotation)
	{
		Transform pTransform = UITransform(strUIName, null);
		if (pTransform != null)
			pTransform.localRotation = Quaternion.Euler(v3Rotation);
	}

	public void RevertOriginalPosition(string strUIName)
	{
		// Does nothing when the name's loaded position was never recorded.
		if (m_dicOriginalUIInfo.ContainsKey(strUIName))
			SetLocalPosition(strUIName, m_dicOriginalUIInfo[strUIName].v3Position);
	}

	public Vector3 GetOriginalUIPosition(string strUIName)
	{
		if (m_dicOriginalUIInfo.ContainsKey(strUIName))
			return m_dicOriginalUIInfo[strUIName].v3Position;
		// Zero is also returned for unrecorded names, so it cannot be told apart from a real
		// origin position.
		return Vector3.zero;
	}

	private Transform UITransform(string strUIName, GameObject pGameObject)
	{
		// An explicit object wins, and the name is then ignored.
		if (pGameObject != null)
			return pGameObject.transform;
		if (SetUI(strUIName) == false || m_pComponent == null)
			return null;
		return m_pComponent.transform;
	}

	/// <summary>The local position, or with bOriginal the position the widget was loaded with.</summary>
	public Vector3 GetLocalPosition(string strUIName, bool bOriginal = false)
	{
		if (bOriginal)
			return GetOriginalUIPosition(strUIName);
		Transform pTransform = UITransform(strUIName, null);
		return pTransform != null ? pTransform.localPosition : Vector3.zero;
	}

	public void SetLocalPosition(string strUIName, Vector3 v3Position, GameObject pGameObject = null)
	{
		// The position is local to the parent. An unknown name with no object is a no-op.
		Transform pTransform = UITransform(strUIName, pGameObject);
		if (pTransform != null)
			pTransform.localPosition = v3Position;
	}

	public Vector3 GetGlobalPosition(string strUIName)
	{
		Transform pTransform = UITransform(strUIName, null);
		return pTransform != null ? pTransform.position : Vector3.zero;
	}

	public void SetGlobalPosition(string strUIName, Vector3 v3Position)
	{
		Transform pTransform = UITransform(strUIName, null);
		if (pTransform != null)
			pTransform.position = v3Position;
	}

	public void SetLocalScale(string strUIName, Vector3 v3Scale, GameObject pGameObject = null)
	{
		Transform pTransform = UITransform(strUIName, pGameObject);
		if (pTransform != null)
			pTransform.localScale = v3Scale;
	}

	public void SetLocalScale(string strUIName, float fScale, GameObject pGameObject = null)
	{
		// Uniform scale: for example, 1.5 becomes (1.5, 1.5, 1.5).
		SetLocalScale(strUIName, Vector3.one * fScale, pGameObject);
	}

	public void EditScale(string strUIName, float fScale)
	{
		SetLocalScale(strUIName, fScale, null);
	}

	public void SetLayer(string strUIName, int iLayer, bool bChild, GameObject pGameObject = null)
	{
		Transform pTransform = UITransform(strUIName, pGameObject);
		if (pTransform == null)
			return;
		// The root is set first, then every descendant including inactive ones. The root is
		// reached again in the loop.
		pTransform.gameObject.layer = iLayer;
		if (bChild)
		{
			Transform[] pChildren = pTransform.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < pChildren.Length; i++)
				pChildren[i].gameObject.layer = iLayer;
		}
	}

	public void RendererEnableUI(string strUIName, bool bEnable, GameObject pGameObject = null)
	{
		Transform pTransform = UITransform(strUIName, pGameObject);
		if (pTransform == null)
			return;
		// includeInactive is true, so renderers under hidden children are switched as well.
		Renderer[] pRenderers = pTransform.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < pRenderers.Length; i++)
			pRenderers[i].enabled = bEnable;
	}

	public void SetParticleEnableUI(string strUIName, bool bEnable, GameObject pGameObject = null)
	{
		Transform pTransform = UITransform(strUIName, pGameObject);
		if (pTransform == null)
			return;
		ParticleSystem[] pParticles = pTransform.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < pParticles.Length; i++)
		{
			// Each particle system in the subtree is played or stopped on its own.
			if (bEnable)
				pParticles[i].Play();
			else
				pParticles[i].Stop();
		}
	}

	/// <summary>Puts a model's materials back to its own shaders and colours (as CVisualManager.RestoreShader does by index).</summary>
	public void RestoreShader(CVisual pVisual)
	{
		if (pVisual == null)
			return;
		// The alpha is reset even when the model has no renderer list.
		pVisual.fShaderAlpha = 1f;
		if (pVisual.lstRenderer == null)
			return;
		for (int i = 0; i < pVisual.lstRenderer.Count; i++)
		{
			Renderer renderer = pVisual.lstRenderer[i];
			// Renderers named "FX_blackshadow" are left with their current material.
			if (renderer == null || renderer.name == "FX_blackshadow" || renderer.materials == null)
				continue;
			for (int j = 0; j < renderer.materials.Length; j++)
			{
				// Materials are matched by name against dicShader. Those with no entry keep their
				// current shader and colour.
				if (pVisual.dicShader.ContainsKey(renderer.materials[j].name) == false)
					continue;
				// The shader is loaded by its stored name and the stored colour is written back to
				// "_Color".
				renderer.materials[j].shader = ResourceSwitcher.Load(pVisual.dicShader[renderer.materials[j].name].strName, typeof(Shader)) as Shader;
				renderer.materials[j].SetColor("_Color", pVisual.dicShader[renderer.materials[j].name].color);
			}
		}
	}

	public void SetAudioSourceMute(string strUIName, bool bMute)
	{
		if (SetAudioSource(strUIName))
			m_pAudioSource.mute = bMute;
	}

	public void SetAllAudioSourceMute(bool bMute)
	{
		foreach (AudioSource pAudioSource in m_dicAudioSource.Values)
		{
			// Destroyed or missing sources compare equal to null in Unity and are skipped.
			if (pAudioSource != null)
				pAudioSource.mute = bMute;
		}
	}

	#endregion

	#region Timed UI effects (fade, impact, moving, rotating, fill, number counting, animation)

	private float Progress(float fStartTime, float fEndTime)
	{
		// A duration of zero or less returns 1, so the effect jumps to its end state on the first
		// update and never divides by zero. For example, start 10, end 12 and Time.time 11 give
		// 0.5, and Time.time 13 is clamped to 1.
		if (fEndTime <= fStartTime)
			return 1f;
		return Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));
	}

	/// <summary>Fades the widget in (alpha 0 to 1) or out (1 to 0) over fTime seconds after fDelay.</summary>
	public void AddFadeUI(string strUIName, float fDelay, float fTime = 1f, bool bFadeIn = false)
	{
		Component pComponent = GetUI(strUIName);
		if (pComponent == null)
			return;
		CFadeUI pFade = new CFadeUI();
		pFade.pComponent = pComponent;
		pFade.color = IsNGUIWidget(pComponent) ? ((UIWidget)pComponent).color : Color.white;
		// Start and end are absolute Time.time values, so a delay of 0.5 at time 3 with fTime 1
		// runs from 3.5 to 4.5.
		pFade.fStartTime = Time.time + fDelay;
		pFade.fEndTime = pFade.fStartTime + fTime;
		pFade.bFadeIn = bFadeIn;
		// Replaces any running fade on the same name. The new fade starts from its own end values,
		// not from the current alpha.
		m_dicFadeUI[strUIName] = pFade;
	}

	public void DeleteFadeUI(string strUIName) { m_dicFadeUI.Remove(strUIName); }
	public void ClearFadeUI() { m_dicFadeUI.Clear(); }

	private void UpdateFadeUI()
	{
		foreach (KeyValuePair<string, CFadeUI> pair in m_dicFadeUI)
		{
			CFadeUI pFade = pair.Value;
			// A destroyed component drops the record.
			if (pFade.pComponent == null) { m_lstDeleteFadeUI.Add(pair.Key); continue; }
			if (Time.time < pFade.fStartTime)
				continue;
			pFade.bStart = true;
			float t = Progress(pFade.fStartTime, pFade.fEndTime);
			// Fade out writes 1 − t. At t = 0.25 the alpha is 0.75, and at the end it is exactly 0
			// because t is clamped to 1.
			SetAlpha(pFade.pComponent, pFade.bFadeIn ? t : 1f - t);
			if (t >= 1f)
				m_lstDeleteFadeUI.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteFadeUI.Count; i++)
			m_dicFadeUI.Remove(m_lstDeleteFadeUI[i]);
		m_lstDeleteFadeUI.Clear();
	}

	/// <summary>A pop: the widget starts fScaleDifference larger and settles back to its scale (mode 1: swells and settles).</summary>
	public void AddImpactUI(string strUIName, float fDelay, float fTime, float fScaleDifference, byte btImpactMode, bool bStartWithActive, bool bStart)
	{
		Component pComponent = GetUI(strUIName);
		if (pComponent == null)
			return;
		CImpactUI pImpact = new CImpactUI();
		pImpact.pComponent = pComponent;
		pImpact.fStartTime = Time.time + fDelay;
		pImpact.fEndTime = pImpact.fStartTime + fTime;
		pImpact.fScaleDifference = fScaleDifference;
		pImpact.btImpactMode = btImpactMode;
		pImpact.bStartWithActive = bStartWithActive;
		pImpact.bStart = bStart;
		// The base scale prefers the recorded loaded scale, so starting a new pop while one is
		// running does not build on the enlarged scale.
		pImpact.v3Scale = m_dicOriginalUIInfo.ContainsKey(strUIName) ? m_dicOriginalUIInfo[strUIName].v3Scale : pComponent.transform.localScale;
		m_dicImpactUI[strUIName] = pImpact;
	}

	public void AddImpactUI(string strUIName, float fDelay, float fTime, bool bLarge = true, bool bStartWithActive = false, bool bStart = false)
	{
		// Always mode 0, with a scale difference of 0.5 for large and 0.2 otherwise.
		AddImpactUI(strUIName, fDelay, fTime, bLarge ? 0.5f : 0.2f, 0, bStartWithActive, bStart);
	}

	public void ClearImpactUI() { m_dicImpactUI.Clear(); }

	private void UpdateImpactUI()
	{
		foreach (KeyValuePair<string, CImpactUI> pair in m_dicImpactUI)
		{
			CImpactUI pImpact = pair.Value;
			if (pImpact.pComponent == null) { m_lstDeleteImpactUI.Add(pair.Key); continue; }
			if (Time.time < pImpact.fStartTime)
				continue;
			// The object is activated only once, on the first update past the delay.
			if (pImpact.bStartWithActive)
			{
				pImpact.pComponent.gameObject.SetActive(true);
				pImpact.bStartWithActive = false;
			}
			pImpact.bStart = true;
			float t = Progress(pImpact.fStartTime, pImpact.fEndTime);
			// Mode 0 shrinks linearly: with a difference of 0.5 the scale is 1.5× at t = 0, 1.25×
			// at t = 0.5 and 1× at t = 1. Any other mode follows a sine, giving 1× at the start,
			// 1.5× at t = 0.5 and back to 1× at the end.
			float fScale = pImpact.btImpactMode == 0 ? pImpact.fScaleDifference * (1f - t) : pImpact.fScaleDifference * Mathf.Sin(t * Mathf.PI);
			pImpact.pComponent.transform.localScale = pImpact.v3Scale * (1f + fScale);
			if (t >= 1f)
				m_lstDeleteImpactUI.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteImpactUI.Count; i++)
			m_dicImpactUI.Remove(m_lstDeleteImpactUI[i]);
		m_lstDeleteImpactUI.Clear();
	}

	/// <summary>
	/// Moves the widget over fTime seconds after fDelay: by fMovingDistance toward eDirection, or to v3Target for E_TARGET.
	/// bIsMovingFrom moves the other way (from there back to where it is); bStart takes the start position now, not when the delay ends.
	/// </summary>
	public void AddMovingUI(string strUIName, float fDelay, float fTime, E_MOVING_UI_POSITION eDirection, float fMovingDistance, bool bIsMovingFrom = false, bool bStartWithActive = true, bool bStart = false, Vector3 v3Target = default(Vector3))
	{
		Component pComponent = GetUI(strUIName);
		if (pComponent == null)
			return;
		CMovingUI pMoving = new CMovingUI();
		pMoving.pComponent = pComponent;
		pMoving.fStartTime = Time.time + fDelay;
		pMoving.fEndTime = pMoving.fStartTime + fTime;
		pMoving.eMovingDirection = eDirection;
		pMoving.fMovingDistance = fMovingDistance;
		pMoving.bIsMovingFrom = bIsMovingFrom;
		pMoving.bStartWithActive = bStartWithActive;
		pMoving.v3Target = v3Target;
		m_dicMovingUI[strUIName] = pMoving;
		// With bStart the start and end positions are fixed now. Otherwise they are taken when the
		// delay ends.
		if (bStart)
			StartMovingUI(pMoving);
	}

	public void AddMovingUI(string strUIName, float fDelay, float fTime, E_MOVING_UI_POSITION eDirection, Vector3 v3Target)
	{
		AddMovingUI(strUIName, fDelay, fTime, eDirection, 0f, false, true, false, v3Target);
	}

	private void StartMovingUI(CMovingUI pMoving)
	{
		pMoving.bStart = true;
		Vector3 v3From = pMoving.pComponent.transform.localPosition;
		Vector3 v3To = pMoving.v3Target;
		if (pMoving.eMovingDirection != E_MOVING_UI_POSITION.E_TARGET)
		{
			int iDirection = (int)pMoving.eMovingDirection;
			// The enum value is read as a cell in a 3×3 grid: x = value % 3 − 1 and y = 1 − value
			// / 3. For example, 0 gives (−1, 1), 4 gives (0, 0) and 5 gives (1, 0), so value 5
			// with a distance of 100 from (0, 0) ends at (100, 0). Diagonals are not normalised
			// and travel √2 times the distance.
			Vector3 v3Direction = new Vector3(iDirection % 3 - 1, 1 - iDirection / 3, 0f);
			v3To = v3From + v3Direction * pMoving.fMovingDistance;
		}
		// bIsMovingFrom swaps the ends, so the widget jumps to the far point and travels back to
		// where it was.
		pMoving.v3Position = pMoving.bIsMovingFrom ? v3To : v3From;
		pMoving.v3Target = pMoving.bIsMovingFrom ? v3From : v3To;
	}

	public void DeleteMovingUI(string strUIName) { m_dicMovingUI.Remove(strUIName); }
	public void ClearMovingUI() { m_dicMovingUI.Clear(); }

	private void UpdateMovingUI()
	{
		foreach (KeyValuePair<string, CMovingUI> pair in m_dicMovingUI)
		{
			CMovingUI pMoving = pair.Value;
			if (pMoving.pComponent == null) { m_lstDeleteMovingUI.Add(pair.Key); continue; }
			if (Time.time < pMoving.fStartTime)
				continue;
			// A deferred start reads the position when the delay ends, so any move made during the
			// delay becomes the starting point.
			if (pMoving.bStart == false)
				StartMovingUI(pMoving);
			if (pMoving.bStartWithActive)
			{
				pMoving.pComponent.gameObject.SetActive(true);
				pMoving.bStartWithActive = false;
			}
			float t = Progress(pMoving.fStartTime, pMoving.fEndTime);
			// Linear interpolation. At t = 1 the widget sits exactly on the target.
			pMoving.pComponent.transform.localPosition = Vector3.Lerp(pMoving.v3Position, pMoving.v3Target, t);
			if (t >= 1f)
				m_lstDeleteMovingUI.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteMovingUI.Count; i++)
			m_dicMovingUI.Remove(m_lstDeleteMovingUI[i]);
		m_lstDeleteMovingUI.Clear();
	}

	public void ClearRotatingUI() { m_dicRotatingUI.Clear(); }

	private void UpdateRotatingUI()
	{
		foreach (KeyValuePair<string, CRotatingUI> pair in m_dicRotatingUI)
		{
			CRotatingUI pRotating = pair.Value;
			if (pRotating.pComponent == null || Time.time < pRotating.fStartTime)
				continue;
			float t = Progress(pRotating.fStartTime, pRotating.fEndTime);
			// Each axis adds its count of whole turns, negated when clockwise. For example, 2
			// clockwise turns on Z add −720° at t = 1.
			Vector3 v3Turns = new Vector3(pRotating.btRotatingCount_X * (pRotating.bRotatingClockwise_X ? -1 : 1), pRotating.btRotatingCount_Y * (pRotating.bRotatingClockwise_Y ? -1 : 1), pRotating.btRotatingCount_Z * (pRotating.bRotatingClockwise_Z ? -1 : 1));
			// Whole turns are added to the base rotation, so at t = 1 the orientation matches
			// v3Rotation again.
			pRotating.pComponent.transform.localRotation = Quaternion.Euler(pRotating.v3Rotation + v3Turns * 360f * t);
			if (t >= 1f)
				m_lstDeleteRotatingUI.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteRotatingUI.Count; i++)
			m_dicRotatingUI.Remove(m_lstDeleteRotatingUI[i]);
		m_lstDeleteRotatingUI.Clear();
	}

	public void ClearUISpriteFillAmount() { m_dicUISpriteFillAmount.Clear(); }

	private void UpdateUISpriteFillAmount()
	{
		foreach (KeyValuePair<string, CUISpriteFillAmount> pair in m_dicUISpriteFillAmount)
		{
			CUISpriteFillAmount pFill = pair.Value;
			if (pFill.pComponent == null || Time.time < pFill.fStartTime)
				continue;
			float t = Progress(pFill.fStartTime, pFill.fEndTime);
			// A component that is not a UIBasicSprite is not filled, but its record still times
			// out and is removed.
			UIBasicSprite pSprite = pFill.pComponent as UIBasicSprite;
			if (pSprite != null)
				pSprite.fillAmount = Mathf.Lerp(pFill.fStartValue, pFill.fEndValue, t);
			if (t >= 1f)
				m_lstDeleteUISpriteFillAmount.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteUISpriteFillAmount.Count; i++)
			m_dicUISpriteFillAmount.Remove(m_lstDeleteUISpriteFillAmount[i]);
		m_lstDeleteUISpriteFillAmount.Clear();
	}

	/// <summary>Counts the label's number from dStartValue to dEndValue over fTime after fDelay (dPointDigits decimals).</summary>
	public void AddEditUILabelTextNumber(string strUIName, float fDelay, float fTime, double dStartValue, double dEndValue, double dPointDigits = 0, string strAddHead = "", string strAddTail = "")
	{
		Component pComponent = GetUI(strUIName);
		if (pComponent == null)
			return;
		CEditUILabelTextNumber pEdit = new CEditUILabelTextNumber();
		pEdit.pComponent = pComponent;
		pEdit.fStartTime = Time.time + fDelay;
		pEdit.fEndTime = pEdit.fStartTime + fTime;
		pEdit.dStartValue = dStartValue;
		pEdit.dEndValue = dEndValue;
		pEdit.dPointDigits = dPointDigits;
		pEdit.strAddHead = strAddHead;
		pEdit.strAddTail = strAddTail;
		m_dicEditUILabelTextNumber[strUIName] = pEdit;
	}

	/// <summary>The same count for numbers beyond double's exact range.</summary>
	public void AddEditUILabelTextNumberBigInteger(string strUIName, float fDelay, float fTime, BigInteger biStartValue, BigInteger biEndValue, double dPointDigits = 0, string strAddHead = "", string strAddTail = "")
	{
		// The double version builds the record with zero values, then the BigInteger ends are
		// written over it. If GetUI found nothing, no record exists and the method returns.
		AddEditUILabelTextNumber(strUIName, fDelay, fTime, 0, 0, dPointDigits, strAddHead, strAddTail);
		if (m_dicEditUILabelTextNumber.ContainsKey(strUIName) == false)
			return;
		m_dicEditUILabelTextNumber[strUIName].biStartValue = biStartValue;
		m_dicEditUILabelTextNumber[strUIName].biEndValue = biEndValue;
	}

	/// <summary>Moves the sprite's fill amount from fStartValue to fEndValue over fTime after fDelay.</summary>
	public void AddUISpriteFillAmount(string strUIName, float fDelay, float fTime, float fStartValue, float fEndValue)
	{
		Component pComponent = GetUI(strUIName);
		if (pComponent == null)
			return;
		CUISpriteFillAmount pFill = new CUISpriteFillAmount();
		pFill.pComponent = pComponent;
		pFill.fStartTime = Time.time + fDelay;
		pFill.fEndTime = pFill.fStartTime + fTime;
		pFill.fStartValue = fStartValue;
		pFill.fEndValue = fEndValue;
		m_dicUISpriteFillAmount[strUIName] = pFill;
	}

	public void DeleteUISpriteFillAmount(string strUIName) { m_dicUISpriteFillAmount.Remove(strUIName); }

	public void DeleteEditUILabelTextNumber(string strUIName) { m_dicEditUILabelTextNumber.Remove(strUIName); }
	public void ClearEditUILabelTextNumber() { m_dicEditUILabelTextNumber.Clear(); }

	/// <summary>Counts a label's number from its start value to its end value.</summary>
	private void UpdateEditUILabelTextNumber()
	{
		foreach (KeyValuePair<string, CEditUILabelTextNumber> pair in m_dicEditUILabelTextNumber)
		{
			CEditUILabelTextNumber pEdit = pair.Value;
			if (pEdit.pComponent == null || Time.time < pEdit.fStartTime)
				continue;
			float t = Progress(pEdit.fStartTime, pEdit.fEndTime);
			UILabel pLabel = pEdit.pComponent as UILabel;
			if (pLabel != null)
			{
				// BigInteger counts are gold, shown with its unit letters as the game shows gold elsewhere
				string strNumber = pEdit.biStartValue != pEdit.biEndValue ?
					InsertAlphabet((pEdit.biStartValue + (pEdit.biEndValue - pEdit.biStartValue) * (int)(t * 1000f) / 1000).ToString()) :
					InsertComma(System.Math.Round(pEdit.dStartValue + (pEdit.dEndValue - pEdit.dStartValue) * t, (int)pEdit.dPointDigits).ToString());
				pLabel.text = pEdit.strAddHead + strNumber + pEdit.strAddTail;
			}
			if (t >= 1f)
				m_lstDeleteEditUILabelTextNumber.Add(pair.Key);
		}
		for (int i = 0; i < m_lstDeleteEditUILabelTextNumber.Count; i++)
			m_dicEditUILabelTextNumber.Remove(m_lstDeleteEditUILabelTextNumber[i]);
		m_lstDeleteEditUILabelTextNumber.Clear();
	}

	/// <summary>Drops animations that have finished playing.</summary>
	private void UpdateAnimationUI()
	{
		// The loop runs backwards so RemoveAt does not shift unvisited entries and skip one.
		for (int i = m_lstPlayingAnimation.Count - 1; i >= 0; i--)
		{
			Animation pAnimation = m_dicAnimation.ContainsKey(m_lstPlayingAnimation[i].strUIName) ? m_dicAnimation[m_lstPlayingAnimation[i].strUIName] : null;
			if (pAnimation == null || pAnimation.IsPlaying(m_lstPlayingAnimation[i].strAnimationName) == false)
				m_lstPlayingAnimation.RemoveAt(i);
		}
	}

	#endregion
}
