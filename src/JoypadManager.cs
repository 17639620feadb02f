/*
 * Moves a pointer between on-screen buttons in response to a joystick, and forwards joystick
 * button presses to the current scene's UI. Update polls the device every frame and turns a fresh
 * stick or axis push into a directional search. InputJoyPadUpdateDone, or InputJoyPadOne, fills
 * m_lstInputJoyPad with candidate buttons. InputJoyPadSearch chooses one by name into
 * m_strCurrentInputJoyPad. InputJoyPadSelect then attaches the pointer object to it and records
 * the choice in m_lstInputJoyPadSave, which InputJoyPadSearchPrev reads to restore focus later.
 * Most methods use m_CUI without a null check, so they rely on Update having found one first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JoypadManager : MonoBehaviour {
	/// <summary>
	/// Changed only through SetUseInputJoypadMode; while false, every search, select and click
	/// method returns at once.
	/// </summary>
	private bool m_bUseInputJoypadMode;
	/// <summary>
	/// GameObject name of the focused button; buttons are matched by name, so with duplicate names
	/// the first match in the list wins. Empty means no focus, and InputJoyPadSearch then picks a
	/// starting button instead of moving.
	/// </summary>
	private string m_strCurrentInputJoyPad = string.Empty;
	/// <summary>
	/// Snapshot of the focus taken when button 0 goes down; InputJoyPadClick fires only if the
	/// focus is unchanged at release, so moving the stick between press and release cancels the
	/// click.
	/// </summary>
	private string m_strKeydownInputJoyPad = string.Empty;
	/// <summary>
	/// Candidate buttons for navigation, cleared and rebuilt by InputJoyPadUpdateDone and
	/// InputJoyPadOne; entries may become null or inactive later, so every reader skips those.
	/// </summary>
	private List<UIButtonMessage> m_lstInputJoyPad = new List<UIButtonMessage>();

	/// <summary>
	/// One remembered focus: the scene, the name of the enclosing UI found by InputJoyPadSelect,
	/// and the selected button name.
	/// </summary>
	public class cInputJoyPadSave
	{
		public string strScene = string.Empty;
		public string strUI = string.Empty;
		public string strSelectUI = string.Empty;
	}
	/// <summary>
	/// Entries are updated in place when scene and UI name match, otherwise appended; the shown
	/// code never removes one, and the component outlives scene loads.
	/// </summary>
	private List<cInputJoyPadSave> m_lstInputJoyPadSave = new List<cInputJoyPadSave>();
	/// <summary>
	/// Quantized axis from the last frame; a move fires only on the change from zero to non-zero,
	/// so holding the stick gives one step.
	/// </summary>
	private Vector2 m_v2PrevAxis = Vector2.zero;
	/// <summary>
	/// Realtime deadline shared by all running InputJoyPadUpdateTry coroutines; each new call
	/// overwrites it, which also lengthens the wait of coroutines already looping on it.
	/// </summary>
	private float m_fInputJoyPadUpdate = 0f;

	private CUI m_CUI = null;

	/// <summary>
	/// Only add is told apart in InputJoyPadUpdateTry; init and remove take the same path there.
	/// </summary>
	public enum e_TryType
	{
		init = 0,
		add,
		remove,
	};
	
	/// <summary>
	/// 초기화
	/// </summary>
	public void Init(){
	}

	public void SetUI(CUI pUI){
		m_CUI = pUI;
	}

	private void Awake()
	{
		// Keeps the manager and its saved focus list across scene loads, which is why Update has
		// to find the new scene's UI again.
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Each scene has its own screen; once the last one is gone, the new scene's screen is taken.
		if(m_CUI == null) {
			// On finding a new UI while the mode is already on, the candidate list is rebuilt
			// after 0.1 s, since the old list refers to the previous scene.
			SetUI((CUI)FindObjectOfType(typeof(CUI)));
			if(m_CUI == null) {
				return;
			}
			if(m_bUseInputJoypadMode == true) {
				StartCoroutine(InputJoyPadUpdateTry(0.1f, e_TryType.init));
			}
		}
		// 조이패드가 하나라도 존재하면 🎮 표시
		for(int i = 0; i < Input.GetJoystickNames().Length; i++) {
			if(string.IsNullOrEmpty(Input.GetJoystickNames()[i]) == true) {
				SetUseInputJoypadMode(false);
			} else {
				SetUseInputJoypadMode(true);
			}
		}

		// Press and release are split: the press records the focus, the release (below) sends the
		// click.
		if(Input.GetKeyDown("joystick button 0") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			m_strKeydownInputJoyPad = m_strCurrentInputJoyPad;
		}
		if(Input.GetKeyUp("joystick button 0") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			InputJoyPadClick();
		}
		// Escape is routed to the character and result child UIs and to the title screen, each
		// only if present, so more than one can run in the same frame; an open popup_set_empty
		// blocks all of them.
		if(Input.GetKeyUp("joystick button 1") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			if(m_CUI.IsExistPopUIName("popup_set_empty(Clone)") == true) {
				return;
			}
			
			CChildUI pChildUI;
			pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.character);
			if(pChildUI != null) {
				((CChildCharacterUI)pChildUI).Escape();
			}
			pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.result);
			if(pChildUI != null) {
				((CChildResultUI)pChildUI).Escape();
			}

			CTitleUI pTitleUI = CTitleUI.Instance;
			if( pTitleUI != null ) {
					pTitleUI.EscProcess();
			}
		}
		// Buttons 6, 4 and 9 act only when the gameplay UI instance exists, so they do nothing in
		// other scenes.
		if(Input.GetKeyUp("joystick button 6") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			CGamePlayUI pGamePlayUI = CGamePlayUI.Instance;
			if(pGamePlayUI != null) {
					pGamePlayUI.OpenStop();
			}
		}
		if(Input.GetKeyUp("joystick button 4") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			CGamePlayUI pGamePlayUI = CGamePlayUI.Instance;
			if(pGamePlayUI != null) {
					pGamePlayUI.EH_btn_Pause();
			}
		}
		if(Input.GetKeyUp("joystick button 9") == true) {//Microsoft X-Box 360 pad & Logitech Dual Action
			CGamePlayUI pGamePlayUI = CGamePlayUI.Instance;
			if(pGamePlayUI != null) {
				pGamePlayUI.EH_btn_ScreenShot();
			}
		}
		
		// Each axis is floored to tenths: 0.37 gives floor(3.7)/10 = 0.3, while −0.05 gives
		// floor(−0.5)/10 = −0.1, so small negative drift counts as input but small positive drift
		// does not.
		Vector2 v2Axis = Vector2.zero;
		v2Axis.x = Mathf.Floor(Input.GetAxis("X axis") * 10) / 10;
		v2Axis.y = Mathf.Floor(Input.GetAxis("Y axis") * 10) / 10;
		if(v2Axis == Vector2.zero) {
			// The second axis pair is read only when the first pair quantizes to zero; both values
			// are negated.
			v2Axis.x = Mathf.Floor(Input.GetAxis("5th axis") * 10) / 10 * -1;
			v2Axis.y = Mathf.Floor(Input.GetAxis("6th axis") * 10) / 10 * -1;
		}

		// Horizontal wins over vertical: (0.3, 0.5) moves Right. Positive y maps to Top.
		if (m_v2PrevAxis == Vector2.zero && v2Axis != Vector2.zero) {
			if (v2Axis.x < 0) {
				InputJoyPadSearch(UIWidget.Pivot.Left);
			} else if (v2Axis.x > 0) {
				InputJoyPadSearch(UIWidget.Pivot.Right);
			} else if (v2Axis.y > 0) {
				InputJoyPadSearch(UIWidget.Pivot.Top);
			} else if (v2Axis.y < 0) {
				InputJoyPadSearch(UIWidget.Pivot.Bottom);
			}
		 }
		m_v2PrevAxis = v2Axis;
	}

	/// <summary>
	/// Use the Joystick 모드 설정
	/// </summary>
	/// <param name="bValue"></param>
	public void SetUseInputJoypadMode(bool bValue) {
		// Acts only on a real change, so the per-frame calls from Update do not restart the
		// coroutine. Turning on schedules a rebuild; turning off removes the pointer object.
		if(m_bUseInputJoypadMode != bValue) {
			m_bUseInputJoypadMode = bValue;

			if(bValue == true) {
				StartCoroutine(InputJoyPadUpdateTry(0.1f, e_TryType.init));
			} else {
				m_CUI.RemoveDynamicUI("demong_joypad_point(Clone)", true);
			}
		}
	}

	/// <summary>
	/// Use the Joystick 모드 가져오기
	/// </summary>
	/// <returns></returns>
	public bool GetUseInputJoypadMode() {
		return m_bUseInputJoypadMode;
	}
	
	/// <summary>
	/// UIScrollView에서 reItem이 아닐경우 사용
	/// </summary>
	public void InputJoyPadOne(e_TryType eTryType, string strUI = "") {
		// Narrows navigation to the single OnClick button that m_CUI returns for strUI, clears the
		// focus, then restores a saved focus if that button is the saved one for this scene, else
		// picks it through a Center search.
		if(GetUseInputJoypadMode() == false) {
			return;
		}

		m_strCurrentInputJoyPad = string.Empty;
		m_lstInputJoyPad.Clear();
		m_lstInputJoyPad.Add((UIButtonMessage)m_CUI.GetUIButtonMessage(strUI, UIButtonMessage.Trigger.OnClick));

		if(InputJoyPadSearchPrev(m_CUI.strThisScene) == false) {
			InputJoyPadSearch(UIWidget.Pivot.Center, strUI);
		}
	}

	/// <summary>
	/// Use the Joystick UIScrollView 업데이터
	/// </summary>
	/// <returns></returns>
	public IEnumerator InputJoyPadUpdateTry(float fDelay, e_TryType eTryType, string strUI = "") {
		// Coroutine that waits fDelay of real time and then rebuilds candidates through
		// InputJoyPadUpdateDone. Names containing the listed substrings are ignored; an empty
		// strUI matches none of them and passes.
		if(GetUseInputJoypadMode() == false) {
			yield break;
		}
		if(strUI.Contains("comment_set") == true) {
			yield break;
		}
		if(strUI.Contains("demong_joypad_point") == true) {
			yield break;
		}
		if(strUI.Contains("popup_Tutorial") == true) {
			yield break;
		}
		if(strUI.Contains("popup_kamcord_Panel") == true) {
			yield break;
		}
		// In the gameplay scene only an add of one of the four named popups goes on; every other
		// call removes the pointer and stops.
		if(m_CUI.strThisScene == CDefine.strSceneGamePlay) {
			if(((eTryType == e_TryType.add) && (strUI.Contains("popup_set_reload02") == false) && (strUI.Contains("popup_ScreenShot") == false) &&
				(strUI.Contains("popup_stop_Panel") == false) && (strUI.Contains("popup_giveup_Panel") == false)) || (eTryType != e_TryType.add)) {
				m_CUI.RemoveDynamicUI("demong_joypad_point(Clone)", true);
				yield break;
			}
		}

		// Outside the main scene, a call made while a wait is pending is dropped: calls at 0 s and
		// 0.05 s with 0.1 s delay run once. In the main scene the second call moves the shared
		// deadline to 0.15 s and both coroutines then run InputJoyPadUpdateDone.
		if(m_CUI.strThisScene != CDefine.strSceneMain) {
			if((m_fInputJoyPadUpdate != 0f) && (Time.realtimeSinceStartup < m_fInputJoyPadUpdate)) {
				yield break;
			}
		}
		m_fInputJoyPadUpdate = Time.realtimeSinceStartup + fDelay;
		// The wait uses unscaled time, so it still finishes with Time.timeScale at 0, which
		// matters because this method sets timeScale to 0 further down.
		while(Time.realtimeSinceStartup < m_fInputJoyPadUpdate) {
			yield return null;
		}

		InputJoyPadUpdateDone(strUI);

		if(m_CUI.strThisScene == CDefine.strSceneGamePlay) {
			if(eTryType == e_TryType.add) {
				// These popups pause the game only after the pointer has been placed.
				if((strUI.Contains("popup_ScreenShot") == true) || (strUI.Contains("popup_stop_Panel") == true) ||
					(strUI.Contains("popup_giveup_Panel") == true)) {
					Time.timeScale = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds m_lstInputJoyPad from the buttons that m_CUI registers with an OnClick trigger,
	/// leaving out any covered by a blocking collider, then restores or picks a focus.
	/// </summary>
	private void InputJoyPadUpdateDone(string strUI = "") {
		if(GetUseInputJoypadMode() == false) {
			return;
		}

		m_strCurrentInputJoyPad = string.Empty;
		m_lstInputJoyPad.Clear();

		// Blockers are active objects on layer 8 that carry a Collider but no UIButton.
		GameObject[] pGameObjects = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
		Collider pCollider = null;
		List<Collider> lstCollider = new List<Collider>();
		for(int i = 0; i < pGameObjects.Length; i++) {
			if(pGameObjects[i].layer == 8) {
				if(pGameObjects[i].GetComponent(typeof(UIButton)) != null) {
					continue;
				}
				pCollider = (Collider)pGameObjects[i].GetComponent(typeof(Collider));
				if(pCollider == null) {
					continue;
				}
				if(pGameObjects[i].activeInHierarchy == false) {
					continue;
				}
				lstCollider.Add(pCollider);
			}
		}

		// Keys containing "Kamcord_", inactive buttons and buttons without an enabled collider are
		// never candidates.
		foreach(string strKey in m_CUI.dicUIButtonMessage.Keys) {
			if(strKey.Contains("Kamcord_")) {
				continue;
			}
			if(m_CUI.dicUIButtonMessage[strKey].ContainsKey(UIButtonMessage.Trigger.OnClick) == false) {
				continue;
			}
			if(m_CUI.dicUIButtonMessage[strKey][UIButtonMessage.Trigger.OnClick].gameObject.activeInHierarchy == false) {
				continue;
			}
			pCollider = (Collider)m_CUI.dicUIButtonMessage[strKey][UIButtonMessage.Trigger.OnClick].GetComponent(typeof(Collider));
			if(pCollider == null) {
				continue;
			}
			if(pCollider.enabled == false) {
				continue;
			}

			// The two vectors become the min and max corners of the collider's bounds; the same is
			// done for each blocker below.
			Vector3 v3Center1 = pCollider.bounds.center;
			Vector3 v3Center2 = pCollider.bounds.center;
			v3Center1.x = v3Center1.x - pCollider.bounds.size.x * 0.5f;
			v3Center2.x = v3Center2.x + pCollider.bounds.size.x * 0.5f;
			v3Center1.y = v3Center1.y - pCollider.bounds.size.y * 0.5f;
			v3Center2.y = v3Center2.y + pCollider.bounds.size.y * 0.5f;
			v3Center1.z = v3Center1.z - pCollider.bounds.size.z * 0.5f;
			v3Center2.z = v3Center2.z + pCollider.bounds.size.z * 0.5f;

			bool bAdd = true;
			for(int i = 0; i < lstCollider.Count; i++) {
				Collider pColliderTarget = lstCollider[i];
				if(pColliderTarget == null) {
					continue;
				}
				if(pColliderTarget.enabled == false) {
					continue;
				}
				Vector3 v3Center1_Target = pColliderTarget.bounds.center;
				Vector3 v3Center2_Target = pColliderTarget.bounds.center;
				v3Center1_Target.x = v3Center1_Target.x - pColliderTarget.bounds.size.x * 0.5f;
				v3Center2_Target.x = v3Center2_Target.x + pColliderTarget.bounds.size.x * 0.5f;
				v3Center1_Target.y = v3Center1_Target.y - pColliderTarget.bounds.size.y * 0.5f;
				v3Center2_Target.y = v3Center2_Target.y + pColliderTarget.bounds.size.y * 0.5f;
				v3Center1_Target.z = v3Center1_Target.z - pColliderTarget.bounds.size.z * 0.5f;
				v3Center2_Target.z = v3Center2_Target.z + pColliderTarget.bounds.size.z * 0.5f;

				// Covered means the x and y ranges overlap strictly (x ranges [0,2] and [2,4]
				// touch but do not overlap) and the blocker's whole z range lies below the
				// button's minimum z.
				if((v3Center1.x < v3Center2_Target.x) &&
					(v3Center2.x > v3Center1_Target.x) &&
					(v3Center1.y < v3Center2_Target.y) &&
					(v3Center2.y > v3Center1_Target.y) &&
					(v3Center1.z > v3Center2_Target.z)) {
					bAdd = false;
					break;
				}
			}
			if(bAdd == true) {
				m_lstInputJoyPad.Add(m_CUI.dicUIButtonMessage[strKey][UIButtonMessage.Trigger.OnClick]);
			}
		}

		if(InputJoyPadSearchPrev(m_CUI.strThisScene) == false) {
			InputJoyPadSearch(UIWidget.Pivot.Center, strUI);
		}
	}

	/// <summary>
	/// Restores a remembered focus. Save entries are tried in insertion order, matched on scene
	/// only; the first whose button is still a visible, enabled candidate becomes the focus and is
	/// selected, and true is returned.
	/// </summary>
	private bool InputJoyPadSearchPrev(string strScene = "") {
		if(GetUseInputJoypadMode() == false) {
			return false;
		}

		bool bResult = false;

		cInputJoyPadSave pInputJoyPadSave = null;
		bool bBreak = false;
		for(int i = 0; i < m_lstInputJoyPadSave.Count; i++) {
			pInputJoyPadSave = m_lstInputJoyPadSave[i];
			if(pInputJoyPadSave == null) {
				continue;
			}
			if(pInputJoyPadSave.strScene == strScene) {
				UIButtonMessage pUIButtonMessage = null;
				for(int j = 0; j < m_lstInputJoyPad.Count; j++) {
					pUIButtonMessage = m_lstInputJoyPad[j];
					if(pUIButtonMessage == null) {
						continue;
					}
					if(pUIButtonMessage.gameObject.activeInHierarchy == false) {
						continue;
					}
					Collider pCollider = (Collider)pUIButtonMessage.GetComponent(typeof(Collider));
					if(pCollider == null) {
						continue;
					}
					if(pCollider.enabled == false) {
						continue;
					}
					// The off-screen check runs only when UICamera.currentCamera is set; otherwise
					// every enabled candidate passes. A button is skipped when the screen position
					// plus the world bounds lies wholly past one screen edge.
					if(UICamera.currentCamera != null) {
						Vector3 v3ScreenPos = UICamera.currentCamera.WorldToScreenPoint(pCollider.bounds.center);
						if((v3ScreenPos.x + pCollider.bounds.center.x + pCollider.bounds.size.x * 0.5f) < 0f ||
							(v3ScreenPos.x + pCollider.bounds.center.x - pCollider.bounds.size.x * 0.5f) > Screen.width ||
							(v3ScreenPos.y + pCollider.bounds.center.y + pCollider.bounds.size.y * 0.5f) < 0f ||
							(v3ScreenPos.y + pCollider.bounds.center.y - pCollider.bounds.size.y * 0.5f) > Screen.height){
							continue;
						}
					}
					if(pUIButtonMessage.name == pInputJoyPadSave.strSelectUI) {
						m_strCurrentInputJoyPad = pInputJoyPadSave.strSelectUI;
						bBreak = true;
						bResult = true;
						break;
					}
				}
			}
			if(bBreak == true) {
				InputJoyPadSelect();
				break;
			}
		}

		return bResult;
	}

	/// <summary>
	/// Builds the neighbour name for reused scroll cells named "prefix: AxB". Top gives "prefix:
	/// Ax(B−1)", Bottom "prefix: Ax(B+1)": "Item: 3x5" going Top gives "Item: 3x4". If no candidate
	/// has that name, "prefix: Ax{iLineValue}" is returned instead.
	/// </summary>
	private string strNextReuseItem(string strCurrent, UIWidget.Pivot pivot, int iLineValue, int iIndex){
		// Only the first and last ':' segments are kept. A name without ':' or without 'x' in the
		// last segment yields empty, and a non-numeric B makes int.Parse throw.
		string[] strCurrents = strCurrent.Split(':');
		if(strCurrents.Length < 2)
		{
			return string.Empty;
		}
		string strCountValue = strCurrents[strCurrents.Length-1].Trim();
		string[] strCountValues = strCountValue.Split('x');
		if(strCountValues.Length < 2)
		{
			return string.Empty;
		}

		int iMaxValue = int.Parse(strCountValues[strCountValues.Length-1]);
		string strResult = string.Empty;
		if(pivot == UIWidget.Pivot.Top)
		{
			strResult = strCurrents[0] + ": " + strCountValues[0] + "x" + (iMaxValue-1);
		}
		else if(pivot == UIWidget.Pivot.Bottom)
		{
			strResult = strCurrents[0] + ": " + strCountValues[0] + "x" + (iMaxValue+1);
		}
		bool bSearchNextNull = false;
		for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
			UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
			if(pUIButtonMessage == null) {
				continue;
			}
			if(pUIButtonMessage.name == strResult){
				bSearchNextNull = true;
				break;
			}
		}

		if(bSearchNextNull == true){
			return strResult;
		}
		return strCurrents[0] + ": " + strCountValues[0] + "x" + iLineValue;
	}

	/// <summary>
	/// With no focus this only picks a starting button and ignores pivot. With a focus it either
	/// scrolls a reused grid and schedules the neighbour cell, or finds the nearest button in the
	/// pivot direction.
	/// </summary>
	private void InputJoyPadSearch(UIWidget.Pivot pivot, string strUI = "") {
		if(GetUseInputJoypadMode() == false) {
			return;
		}

		UIButtonMessage pResult = null;
		if(string.IsNullOrEmpty(m_strCurrentInputJoyPad) == true) {
			string strResult = string.Empty;
			float fResult = float.MinValue;

			for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
				UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
				if(pUIButtonMessage == null) {
					continue;
				}
				if(pUIButtonMessage.gameObject.activeInHierarchy == false) {
					continue;
				}
				Collider pCollider = (Collider)pUIButtonMessage.GetComponent(typeof(Collider));
				if(pCollider == null) {
					continue;
				}
				if(pCollider.enabled == false) {
					continue;
				}
				if(UICamera.currentCamera != null) {
					Vector3 v3ScreenPos = UICamera.currentCamera.WorldToScreenPoint(pCollider.bounds.center);
					if((v3ScreenPos.x + pCollider.bounds.center.x + pCollider.bounds.size.x * 0.5f) < 0f ||
						(v3ScreenPos.x + pCollider.bounds.center.x - pCollider.bounds.size.x * 0.5f) > Screen.width ||
						(v3ScreenPos.y + pCollider.bounds.center.y + pCollider.bounds.size.y * 0.5f) < 0f ||
						(v3ScreenPos.y + pCollider.bounds.center.y - pCollider.bounds.size.y * 0.5f) > Screen.height) {
						continue;
					}
				}
				Vector3 v3Center = pCollider.bounds.center;
				// The starting button maximises center.x + center.y: centers (1,2) and (2,0.5)
				// give 3 and 2.5, so the first wins.
				float fResultTemp = v3Center.x + v3Center.y;

				if(fResult < fResultTemp) {
					fResult = fResultTemp;
					strResult = pUIButtonMessage.name;
				}
			}

			m_strCurrentInputJoyPad = strResult;
			
			// These fixed names replace the computed pick whenever strUI is "UI Root (2D)" in the
			// main or result scenes, even if no candidate has that name.
			if(m_CUI.strThisScene == CDefine.strSceneMain && strUI == "UI Root (2D)") {//오픈 해줘도 Collider.enabled = false 인 경우가 있어서
				m_strCurrentInputJoyPad = "Btt_select_mission";
			}else if(m_CUI.strThisScene == CDefine.strSceneResult ||
				m_CUI.strThisScene == CDefine.strSceneResultMuhan ||
				m_CUI.strThisScene == CDefine.strSceneResultPVP) {
				if(strUI == "UI Root (2D)") {
					m_strCurrentInputJoyPad = "Btt_reward_onemore";
				}
			}

			// pResult stays null on this branch, so the method returns right after selecting.
			InputJoyPadSelect();
		} else {
			for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
				UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
				if(pUIButtonMessage == null) {
					continue;
				}
				if(pUIButtonMessage.gameObject.activeInHierarchy == false) {
					continue;
				}
				if(pUIButtonMessage.name == m_strCurrentInputJoyPad) {
					pResult = pUIButtonMessage;
					break;
				}
			}
		}

		// A focus name with no active candidate of that name leaves the pointer where it is.
		if(pResult == null) {
			return;
		}
		Collider pCollider2 = (Collider)pResult.GetComponent(typeof(Collider));
		if(pCollider2 == null) {
			return;
		}
		if(pCollider2.enabled == false) {
			return;
		}

		bool bResetItem = false;
		string strNextItem = string.Empty;
		Transform pTransform = pResult.transform.parent;
		if(pTransform != null) {
			UIReuseGrid pUIReuseGrid = pTransform.GetComponent(typeof(UIReuseGrid)) as UIReuseGrid;
			if(pUIReuseGrid != null){
				// 오픈 한 ScrollView
				if(pTransform.transform.parent != null) {
					Transform pTransformParent = pTransform.transform.parent;//SlotFilter, [~]Scroll View
					UIReuseScrollView pScrollViewReuse = pTransformParent.GetComponent(typeof(UIReuseScrollView)) as UIReuseScrollView;
					if(pScrollViewReuse != null) {
						int iIndex = pUIReuseGrid.GetScrollCellIndex(pResult.name);
						// Worked numbers: cellHeight 100, panel height 400 and content height 1000
						// give 4 visible rows and fScrollValue = 100/600 ≈ 0.167, the scrollbar
						// fraction for one row. iLine rounds the row up when iIndex is not a
						// multiple of m_Column.
						int iCell = Mathf.FloorToInt(pScrollViewReuse.panel.height / pUIReuseGrid.m_cellHeight);
						int iLine = Mathf.FloorToInt(iIndex / pUIReuseGrid.m_Column);
						int iMaxCell = pUIReuseGrid.MaxCellData;

						if(iIndex % pUIReuseGrid.m_Column > 0) {
							iLine++;
						}
						int iBoundsSizeY = Mathf.FloorToInt(pScrollViewReuse.bounds.size.y);
						float fScrollValue = pUIReuseGrid.m_cellHeight / (iBoundsSizeY - pScrollViewReuse.panel.height);
						if(pivot == UIWidget.Pivot.Bottom) {
							// Scrolls only when the next row would fall below the view, and only
							// forward: iLine 4 gives (4+1−4)×0.167 ≈ 0.167, capped at 1.
							if((iLine + 1) > iCell) {//Bottom
								float fResultValue = (iLine + 1 - iCell) * fScrollValue;
								if(fResultValue > 1) {
									fResultValue = 1;
								}

								if(pScrollViewReuse.verticalScrollBar.value < fResultValue) {
									pScrollViewReuse.verticalScrollBar.value = fResultValue;
									pScrollViewReuse.UpdateScrollbars(false);
									pScrollViewReuse.RestrictWithinBounds(false);

									bResetItem = true;

									string strCurrent = pResult.name;

									if((iIndex + pUIReuseGrid.m_Column) > iMaxCell) {//마지막 줄이면 아랫줄이 없어서 Item 번호가 겹치지 않도록
										string[] strCurrents = pResult.name.Split(':');
										if(strCurrents.Length == 2) {
											string strCountValue = strCurrents[strCurrents.Length - 1].Trim();
											string[] strCountValues = strCountValue.Split('x');
											if(strCountValues.Length == 2) {
												int iMaxValue = int.Parse(strCountValues[strCountValues.Length - 1]);
												int iCountValue = int.Parse(strCountValues[0]);

												// On the last row, A is lowered by how far iIndex +
												// m_Column overshoots MaxCellData: iIndex 8, 3
												// columns, 10 cells and "Item: 7x3" give "Item:
												// 6x3".
												strCurrent = strCurrents[0] + ": " + (iCountValue - ((iIndex + pUIReuseGrid.m_Column) - iMaxCell)) + "x" + iMaxValue;
											}
										}
									}

									strNextItem = strNextReuseItem(strCurrent, pivot, 0, iIndex);
								}
							}
						} else if(pivot == UIWidget.Pivot.Top) {
							if(((iLine - 1) <= Mathf.FloorToInt(1 / fScrollValue))) {
								// The scrollbar value is rounded to tenths before being compared
								// with the row position.
								float fValue = Mathf.Round(pScrollViewReuse.verticalScrollBar.value * 10) / 10;//0.1f 땜시

								if(((iLine - 1) * fScrollValue) <= fValue) {
									float fResultValue = (iLine - 2) * fScrollValue;
									if(fResultValue < 0) {
										fResultValue = 0;
									}
									
									pScrollViewReuse.verticalScrollBar.value = fResultValue;
									pScrollViewReuse.UpdateScrollbars(false);
									pScrollViewReuse.RestrictWithinBounds(false);

									// A target name is produced only when both the old and the new
									// scroll values are non-zero; otherwise the geometric search
									// below runs.
									if((fResultValue != 0) && (fValue != 0)) {
										bResetItem = true;
										strNextItem = strNextReuseItem(pResult.name, pivot, iMaxCell, iIndex);
									}
								}
							}
						}
					}
				}
			}
		}
		// Geometric search: a candidate must lie more than 0.1 toward the pivot and within 1.5 on
		// the cross axis. It scores main-axis distance plus three times cross distance, and the
		// lowest wins. Going Right from (0,0), (1,1) scores 4 and (2,0.2) scores 2.6.
		if(bResetItem == false || string.IsNullOrEmpty(strNextItem) == true){
			float fResultTemp = float.MaxValue;
			Vector3 v3Center = pCollider2.bounds.center;
			for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
				UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
				if(pUIButtonMessage == null) {
					continue;
				}
				if(pUIButtonMessage.name == pResult.name) {
					continue;
				}
				if(pUIButtonMessage.gameObject.activeInHierarchy == false) {
					continue;
				}
				Collider pCollider = (Collider)pUIButtonMessage.GetComponent(typeof(Collider));
				if(pCollider == null) {
					continue;
				}
				if(pCollider.enabled == false) {
					continue;
				}
				Vector3 v3TargetCenter = pCollider.bounds.center;
				float fResultTemp2 = float.MaxValue;
				switch(pivot) {
					case UIWidget.Pivot.Left:
						if(v3Center.x < v3TargetCenter.x) {
							continue;
						}
						if(0.1f > Mathf.Abs(v3Center.x - v3TargetCenter.x)) {//겹칠 경우 거리가 가까워서 1번째것만 선택되는 문제
							continue;
						}
						if(1.5f < Mathf.Abs(v3Center.y - v3TargetCenter.y)) {
							continue;
						}
						fResultTemp2 = Mathf.Abs(v3Center.x - v3TargetCenter.x) + (Mathf.Abs(v3Center.y - v3TargetCenter.y) * 3);
						break;
					case UIWidget.Pivot.Right:
						if(v3Center.x > v3TargetCenter.x) {
							continue;
						}
						if(0.1f > Mathf.Abs(v3Center.x - v3TargetCenter.x)) {
							continue;
						}
						if(1.5f < Mathf.Abs(v3Center.y - v3TargetCenter.y)) {
							continue;
						}
						fResultTemp2 = Mathf.Abs(v3Center.x - v3TargetCenter.x) + (Mathf.Abs(v3Center.y - v3TargetCenter.y) * 3);
						break;
					case UIWidget.Pivot.Top:
						if(v3Center.y > v3TargetCenter.y) {
							continue;
						}
						if(0.1f > Mathf.Abs(v3Center.y - v3TargetCenter.y)) {
							continue;
						}
						if(1.5f < Mathf.Abs(v3Center.x - v3TargetCenter.x)) {
							continue;
						}
						fResultTemp2 = (Mathf.Abs(v3Center.x - v3TargetCenter.x) * 3) + Mathf.Abs(v3Center.y - v3TargetCenter.y);
						break;
					case UIWidget.Pivot.Bottom:
						if(v3Center.y < v3TargetCenter.y) {
							continue;
						}
						if(0.1f > Mathf.Abs(v3Center.y - v3TargetCenter.y)) {
							continue;
						}
						if(1.5f < Mathf.Abs(v3Center.x - v3TargetCenter.x)) {
							continue;
						}
						fResultTemp2 = (Mathf.Abs(v3Center.x - v3TargetCenter.x) * 3) + Mathf.Abs(v3Center.y - v3TargetCenter.y);
						break;
				}

				// Fixed Left/Right pairings for named buttons are written here on each pass that
				// gets past the filters above; the ruby upgrade pairs apply only when
				// GetUIButtonEnable reports the target enabled.
				switch(pivot) {
					case UIWidget.Pivot.Left:
					if(pResult.name == "Btt_shop_gold") {
						strNextItem = "Btt_community_menu";
					} else if(pResult.name == "Btt_select_mission") {
						strNextItem = "Btt_shop_gold";
					} else if(pResult.name == "Btt_equip_Upgrade" && m_CUI.GetUIButtonEnable("Btt_equip_Upgrade_ruby")) {
						strNextItem = "Btt_equip_Upgrade_ruby";
					}
					break;
					case UIWidget.Pivot.Right:
					if(pResult.name == "Btt_shop_gold") {
						strNextItem = "Btt_select_mission";
					} else if(pResult.name == "Btt_community_menu") {
						strNextItem = "Btt_shop_gold";
					} else if(pResult.name == "Btt_equip_Upgrade_ruby" && m_CUI.GetUIButtonEnable("Btt_equip_Upgrade")) {
						strNextItem = "Btt_equip_Upgrade";
					}
					break;
				}
				if(fResultTemp2 < fResultTemp) {
					fResultTemp = fResultTemp2;
					strNextItem = pUIButtonMessage.name;
				}
			}
			// With no candidate in that direction the focus stays put.
			if(string.IsNullOrEmpty(strNextItem) == true) {
				return;
			}
			m_strCurrentInputJoyPad = strNextItem;
			// Passing the pivot makes InputJoyPadSelect play the move sound.
			InputJoyPadSelect(pivot);
		} else {
			// After a reused-grid scroll, the focus moves to the computed name after a 0.1 s wait.
			StartCoroutine(InputJoyPadSelectForce(0.1f, strNextItem));
		}
	}
	/// <summary>
	/// WaitForSeconds counts scaled time, unlike the realtime loop in InputJoyPadUpdateTry.
	/// </summary>
	public IEnumerator InputJoyPadSelectForce(float fDelay, string strValue){
		if(GetUseInputJoypadMode() == false) {
			yield break;
		}
		yield return new WaitForSeconds(fDelay);
		m_strCurrentInputJoyPad = strValue;
		InputJoyPadSelect();
	}

	/// <summary>
	/// Places the pointer on the first candidate whose name matches the focus and whose collider is
	/// enabled, scrolls a drag-scroll list if that button is outside its panel, then records the
	/// focus. Later matches are ignored because of the final break.
	/// </summary>
	public void InputJoyPadSelect(UIWidget.Pivot pivot = UIWidget.Pivot.Center) {
		if(GetUseInputJoypadMode() == false) {
			return;
		}

		if(string.IsNullOrEmpty(m_strCurrentInputJoyPad) == true) {
			return;
		}

		for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
			UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
			if(pUIButtonMessage == null) {
				continue;
			}
			if(pUIButtonMessage.name != m_strCurrentInputJoyPad) {
				continue;
			}
			Collider pCollider = (Collider)pUIButtonMessage.GetComponent(typeof(Collider));
			if(pCollider == null) {
				continue;
			}
			if(pCollider.enabled == false) {
				continue;
			}
			// The pointer prefab is created on first use, added under "Anchor" and then reused.
			if(m_CUI.GetUI("demong_joypad_point(Clone)") == null) {
				GameObject pUIJoypadPoint = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_joypad_point"));
				m_CUI.AddDynamicUI(pUIJoypadPoint.transform, "Anchor");
			}
			m_CUI.ActiveUI("demong_joypad_point(Clone)");
			m_CUI.SetLocalPosition("demong_joypad_point_local", Vector3.zero);
			UIReuseDragScrollView pDragScrollViewReuse = pUIButtonMessage.GetComponent(typeof(UIReuseDragScrollView)) as UIReuseDragScrollView;
			// Buttons with UIReuseDragScrollView get the pointer placed at their world position
			// with a (35, −35) local offset; all others have it attached to the button.
			if(pDragScrollViewReuse != null) {
				m_CUI.SetGlobalPosition("demong_joypad_point(Clone)", pCollider.transform.position);
				m_CUI.SetLocalPosition("demong_joypad_point_local", new Vector3(35, -35, 0));
			} else {
				m_CUI.Attach(m_strCurrentInputJoyPad, "demong_joypad_point(Clone)");
			}

			// Only directional moves play the sound; the Center default used for initial picks and
			// restores is silent.
			if(pivot != UIWidget.Pivot.Center) {
				CSoundControl pSoundDummy = (CSoundControl)CClient.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
				pSoundDummy.Play("fx_ui_button");
			}

			#region UIDragScrollView연동
			bool bCheck = false;
			string strParentName = string.Empty;
			UIDragScrollView pUIDragScrollView = null;
			Transform pTransform = pUIButtonMessage.transform.parent;
			// Climbs the parents; the first ancestor named with "UI Root (2D)" or "(Clone)" that
			// has no UIDragScrollView gives strParentName, the key for the saved focus. Ancestors
			// of that kind that do have one are remembered and the climb goes on.
			while(pTransform != null) {
				if(pTransform.name.Contains("UI Root (2D)") == true || 
					pTransform.name.Contains("(Clone)") == true) {
					if(pTransform.GetComponent(typeof(UIDragScrollView)) == null) {
						strParentName = pTransform.name;
						break;
					}
					pUIDragScrollView = pTransform.GetComponent(typeof(UIDragScrollView)) as UIDragScrollView;
					bCheck = true;
				}
				pTransform = pTransform.parent;
			}
			if(bCheck == true) {
				GameObject pParentObject = null;
				pTransform = pUIButtonMessage.transform.parent;
				while(pTransform != null) {
					if(pTransform.GetComponent(typeof(UIScrollView)) != null) {
						pParentObject = pTransform.gameObject;
						break;
					}
					pTransform = pTransform.parent;
				}
				// pParentObject comes from the nearest UIScrollView ancestor of the button.
				UIPanel pUIPanel = pParentObject.GetComponent(typeof(UIPanel)) as UIPanel;
				UIScrollView pUIScrollView = pParentObject.GetComponent(typeof(UIScrollView)) as UIScrollView;
				if(pUIPanel.IsVisible(pUIDragScrollView.transform.position) == false) {
					Vector3 v3LastPosiiton = m_CUI.GetUIScrollViewLastPos(pUIPanel.name);
					UIGrid pUIGrid = pUIPanel.GetComponentInChildren(typeof(UIGrid)) as UIGrid;
					// Shifts the stored scroll position by one cell: horizontally minus cellWidth
					// for Right and plus otherwise, with an exact 0 replaced by 0.1; vertically
					// minus cellHeight for Top and plus otherwise.
					switch(pUIGrid.arrangement) {
						case UIGrid.Arrangement.Horizontal:
						if(pivot == UIWidget.Pivot.Right) {
							v3LastPosiiton.x -= pUIGrid.cellWidth;
							if(v3LastPosiiton.x == 0) {
								v3LastPosiiton.x = 0.1f;
							}
						} else {
							v3LastPosiiton.x += pUIGrid.cellWidth;
							if(v3LastPosiiton.x == 0) {
								v3LastPosiiton.x = 0.1f;
							}
						}
						break;
						case UIGrid.Arrangement.Vertical:
						if(pivot == UIWidget.Pivot.Top) {
							v3LastPosiiton.y -= pUIGrid.cellHeight;
						} else {
							v3LastPosiiton.y += pUIGrid.cellHeight;
						}
						break;
					}
					m_CUI.SetUIScrollViewLastPos(pUIPanel.name, v3LastPosiiton);

					pUIScrollView.RestrictWithinBoundsForce();
				}
			}
			#endregion

			JoypadManager.cInputJoyPadSave pInputJoyPadSave = null;
			bool bFind = false;
			// Upserts the saved focus keyed by scene and strParentName, so each enclosing UI keeps
			// its own last selection.
			for(int k = 0; k < m_lstInputJoyPadSave.Count; k++) {
				pInputJoyPadSave = m_lstInputJoyPadSave[k];
				if(pInputJoyPadSave == null) {
					continue;
				}
				if((pInputJoyPadSave.strScene == m_CUI.strThisScene) && pInputJoyPadSave.strUI == strParentName) {
					pInputJoyPadSave.strSelectUI = m_strCurrentInputJoyPad;
					bFind = true;
					break;
				}
			}

			if(bFind == false) {
				pInputJoyPadSave = new JoypadManager.cInputJoyPadSave();
				pInputJoyPadSave.strScene = m_CUI.strThisScene;
				pInputJoyPadSave.strUI = strParentName;
				pInputJoyPadSave.strSelectUI = m_strCurrentInputJoyPad;
				m_lstInputJoyPadSave.Add(pInputJoyPadSave);
			}

			break;
		}

	}

	/// <summary>
	/// Sends OnClick through UICamera.Notify to the focused button. The listed popups and effects
	/// block it, and so does a focus that changed since button 0 went down.
	/// </summary>
	private void InputJoyPadClick() {
		if(GetUseInputJoypadMode() == false) {
			return;
		}
		
		if(m_CUI.IsExistPopUIName("popup_set_empty(Clone)") == true) {
			return;
		}
		if(m_CUI.GetUI("core_gacha_fx_set(Clone)") != null) {
			return;
		}
		if(m_CUI.GetUI("core_mix_set(Clone)") != null) {//조합창에서 얼림버그
			return;
		}

		if(string.IsNullOrEmpty(m_strCurrentInputJoyPad) == true) {
			return;
		}

		if(m_strKeydownInputJoyPad != m_strCurrentInputJoyPad) {
			return;
		}

		for(int i = 0; i < m_lstInputJoyPad.Count; i++) {
			UIButtonMessage pUIButtonMessage = m_lstInputJoyPad[i];
			if(pUIButtonMessage == null) {
				continue;
			}
			if(pUIButtonMessage.name == m_strCurrentInputJoyPad) {
				if(pUIButtonMessage.gameObject != null) {
					UICamera.Notify(pUIButtonMessage.gameObject, "OnClick", null);
				}
				break;
			}
		}
	}
}
