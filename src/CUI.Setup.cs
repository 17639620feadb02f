using ChatServer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
	public void DestroyChildUI(CChildUI.EChildID eChildID)
	{
		if (eChildID == CChildUI.EChildID.none)
		{
			return;
		}
		if (this.m_dicChildUI.ContainsKey(eChildID))
		{
			if (eChildID == CChildUI.EChildID.pvpmatch ||
				eChildID == CChildUI.EChildID.chaosmatch)
			{
				CVisualManager newInstance = CSingleton<CVisualManager>.Instance;
				newInstance.OffSetUseVisual();
			}
			UnityEngine.Object.Destroy(this.m_dicChildUI[eChildID].gameObject);
			if (eChildID == CChildUI.EChildID.offline)
			{
				this.RequestPVPReMatch();
			}
			else if (eChildID == CChildUI.EChildID.shopDay)
			{
				if (this.GetUI("shop_package_30day_set_panel") != null && this.GetActiveUI("shop_package_30day_set_panel"))
				{
					CSingleton<CGlobalUI>.Instance.fshop_package_30day_set_panelX = this.GetUIScrollViewLastPos("shop_package_30day_set_panel").x;
				}
			}
			else if (eChildID == CChildUI.EChildID.eventWorldCup)
			{
				if (this.GetUI("select_worldcup_Panel_total") != null && this.GetActiveUI("select_worldcup_Panel_total"))
				{
					CSingleton<CGlobalUI>.Instance.fselect_worldcup_PanelX = this.GetUIReuseScrollViewLastPos("select_worldcup_Panel_total").x;
				}
			}
			else if (eChildID == CChildUI.EChildID.guildSkill)
			{
				if (this.GetUI("select_guild_skill_Panel_skill") != null && this.GetActiveUI("select_guild_skill_Panel_skill"))
				{
					CSingleton<CGlobalUI>.Instance.fselect_guild_skill_PanelX = this.GetUIReuseScrollViewLastPos("select_guild_skill_Panel_skill").x;
				}
			}
			else if (eChildID == CChildUI.EChildID.guildShop)
			{
				if (this.GetUI("guild_shop_set_panel_shop") != null && this.GetActiveUI("guild_shop_set_panel_shop"))
				{
					CSingleton<CGlobalUI>.Instance.fguild_shop_set_panelX = this.GetUIScrollViewLastPos("guild_shop_set_panel_shop").x;
				}
			}

		}
		this.m_dicChildUI.Remove(eChildID);
	}

	public void RequestPVPReMatch()
	{
		if (CSingleton<CGlobalUI>.Instance.strOtherNickStart != CSingleton<CGlobalUI>.Instance.strOtherNickResult)
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(
				pLanguageControl.GetText(32100056),
				null,
				"EH_btn_PVP_ReMatch",
				"EH_btn_PVP_ReMatch_Close",
				this,
				this,
				this,
				null);
			CSingleton<CGlobalUI>.Instance.strOtherNickStart = CSingleton<CGlobalUI>.Instance.strOtherNickResult = string.Empty;

			int iActiveIndex = 9999;
			Component pAnotherUI = this.GetUI("Btt_popup_set_ok_no_no" + iActiveIndex);
			if (pAnotherUI != null)
			{
				BoxCollider[] xAnotherBoxColliders = pAnotherUI.GetComponentsInChildren<BoxCollider>();
				if (xAnotherBoxColliders != null && xAnotherBoxColliders.Length > 0)
				{
					for (int i = 0; i < xAnotherBoxColliders.Length; ++i)
					{
						if (i == 0)
						{
							continue;
						}
						else
						{
							xAnotherBoxColliders[i].enabled = false;
						}
					}
				}
			}
		}
	}

	void EH_btn_PVP_ReMatch()
	{
		CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iPoint += 10;
		CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Reset();
		CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp, false));
		CSingletonMono<PvpRankManager>.newInstance.RequestPvpStart(CSingleton<CGlobalUI>.Instance.pPVPTeamInfo, true, CSingletonMono<PvpRankManager>.newInstance.ResponsePvpStart);
	}

	void EH_btn_PVP_ReMatch_Close()
	{
		this.EH_btn_popup_set_ok_no_NO();
		CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Reset();
		CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp, false));
		CSingletonMono<PvpRankManager>.newInstance.RequestPvpStart(CSingleton<CGlobalUI>.Instance.pPVPTeamInfo, true, CSingletonMono<PvpRankManager>.newInstance.ResponsePvpExit);
	}

	protected void baseOnDestroy()
	{
		this.ClearUI();
		this.m_dicUI = null;
		this.m_pComponent = null;
		this.ClearAudioSource();
		this.m_dicAudioSource = null;
		this.m_pAudioSource = null;
		this.ClearUIButton();
		this.m_dicUIButton = null;
		this.m_pUIButton = null;
		this.ClearUIJoystick();
		this.m_dicUIJoystick = null;
		this.m_pUIJoystick = null;
		this.ClearUIScrollView();
		this.m_dicUIScrollView = null;
		this.m_pUIScrollView = null;
		this.ClearUIReuseScrollView();
		this.m_dicUIReuseScrollView = null;
		this.m_pUIReuseScrollView = null;
		this.ClearUIButtonMessage();
		this.m_dicUIButtonMessage = null;
		this.m_pUIButtonMessage = null;
		this.ClearAnimation();
		this.m_dicAnimation = null;
		this.m_pAnimation = null;
		this.ClearUISpriteFillAmount();
		this.m_dicUISpriteFillAmount = null;
		this.m_lstDeleteUISpriteFillAmount = null;
		this.ClearEditUILabelTextNumber();
		this.m_dicEditUILabelTextNumber = null;
		this.m_lstDeleteEditUILabelTextNumber = null;
		this.ClearActiveUI();
		this.m_dicActiveUI = null;
		this.m_lstDeleteActiveUI = null;
		this.ClearUIEffect();
		this.m_dicRotatingUI = null;
		this.m_lstDeleteRotatingUI = null;
		this.m_dicMovingUI = null;
		this.m_lstDeleteMovingUI = null;
		this.m_dicImpactUI = null;
		this.m_lstDeleteImpactUI = null;
		this.m_dicFadeUI = null;
		this.m_lstDeleteFadeUI = null;
		this.ClearTexture2D();
		this.m_dicTexture2D = null;
		this.ClearOriginalUIInfo();
		this.m_dicOriginalUIInfo = null;
		ResourceSwitcher.ClearResourceFactory();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		if (this.m_strThisScene != CSingleton<CGlobalUI>.Instance.strPrevScene)
		{
			CSingleton<CClient>.Instance.OnDestroy();
		}
	}

	protected void InitUI()
	{
		this.m_goCamera = GameObject.Find("UI Camera");
		if (this.m_goCamera != null)
		{
			Camera component = (Camera)this.m_goCamera.GetComponent(typeof(Camera));
			component.nearClipPlane = -10f;
		}
		this.m_goCamera = GameObject.Find("Camera");
		if (this.m_goCamera != null)
		{
			Camera component2 = (Camera)this.m_goCamera.GetComponent(typeof(Camera));
			component2.nearClipPlane = -10f;
		}
		CSingleton<CGlobalUI>.Instance.m_strThisScene = this.m_strThisScene;
		this.m_pChatClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
		Dictionary<string, float> Zpos = new Dictionary<string, float>();
		Time.timeScale = 1f;
		if (this.m_goUIRoot == null)
		{
			return;
		}
		this.m_goUIRoot.transform.localPosition = Vector3.zero;
		UIPanel component3 = (UIPanel)this.m_goUIRoot.GetComponent(typeof(UIPanel));
		if (component3 != null)
		{
			UnityEngine.Object.Destroy(component3);
		}

		Component[] componentsInChildren = this.m_goUIRoot.GetComponentsInChildren<Component>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			this.EditLanguageText(componentsInChildren[i]);
			this.AddAudioSource(componentsInChildren[i]);
			this.AddUIButton(componentsInChildren[i]);
			this.AddUIJoystick(componentsInChildren[i]);
			this.AddUIScrollView(componentsInChildren[i]);
			this.AddUIReuseScrollView(componentsInChildren[i]);
			this.AddUIButtonMessage(componentsInChildren[i]);
			this.AddUIDragObject(componentsInChildren[i]);
			if (this.IsUIType(componentsInChildren[i]))
			{
				if (!this.m_dicUI.ContainsKey(componentsInChildren[i].name))
				{
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.AddOriginalUIInfo(componentsInChildren[i]);
					this.InitUIPosZ(ref Zpos, componentsInChildren[i]);
				}
				else if (this.m_dicUI[componentsInChildren[i].name].GetType() == typeof(Transform))
				{
					this.m_dicUI.Remove(componentsInChildren[i].name);
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.m_dicOriginalUIInfo.Remove(componentsInChildren[i].name);
					this.AddOriginalUIInfo(componentsInChildren[i]);
					this.InitUIPosZ(ref Zpos, componentsInChildren[i]);
				}
			}
			if (this.IsAnimation(componentsInChildren[i]) && !this.m_dicAnimation.ContainsKey(componentsInChildren[i].name))
			{
				this.m_dicAnimation.Add(componentsInChildren[i].name, (Animation)componentsInChildren[i]);
			}
		}
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		StartCoroutine(pTutorialControl.CheckTutorialEvent(0.1f, this.m_goUIRoot.name));
		this.LoadChatWindow();
		this.SetAnchorScale();
#if UNITY_ANDROID
		AndroidManager.Instance.onCheckAppEvent = delegate(string name)
		{
			this.onCheckApp(name);
		};
		AndroidManager.Instance.onCheckTimeEvent = delegate(string time)
		{
			this.onCheckTime(time);
		};
		AndroidManager.Instance.onCheckNetworkStateFileEvent = delegate(string value)
		{
			this.onCheckNetworkStateFile(value);
		};
		AndroidManager.Instance.onCheckNetworkStateLoadSceneEvent = delegate(string value)
		{
			this.onCheckNetworkStateLoadScene(value);
		};
		AndroidManager.Instance.onCheckPermissionAllEvent = delegate(string value)
		{
			this.onCheckPermissionAll(value);
		};
		AndroidManager.Instance.onCheckPermissionMovieEvent = delegate(string value)
		{
			this.onCheckPermissionMovie(value);
		};
		AndroidManager.Instance.onCheckPermissionAccountEvent = delegate(string value)
		{
			this.onCheckPermissionAccount(value);
		};
		AndroidManager.Instance.onCheckPermissionStorageEvent = delegate(string value)
		{
			this.onCheckPermissionStorage(value);
		};
		this.requestCheckApp();
#endif
		this.m_fOnCheckTimeStartTime = Time.unscaledTime + 10f;
		CSingletonMono<TapjoyManager>.newInstance.SetUI(this);
		CSingletonMono<IgaworksManager>.newInstance.SetUI(this);
		CSingletonMono<WebTextureManager>.newInstance.SetUI(this);
		CSingletonMono<PvpRankManager>.newInstance.SetUI(this);
		CSingletonMono<ChaosRankManager>.newInstance.SetUI(this);
		CSingletonMono<StageRankManager>.newInstance.SetUI(this);
		CSingletonMono<LoginManager>.newInstance.SetUI(this);
		CSingletonMono<FacebookManager2>.newInstance.SetUI(this);
		CSingletonMono<SelectServerManager>.newInstance.SetUI(this);
		CSingletonMono<ChatManager>.newInstance.SetUI(this);
		CSingletonMono<GuildManager>.newInstance.SetUI(this);
		if (this.m_strThisScene == CDefine.strSceneMain || this.m_strThisScene == CDefine.strSceneStatue)
			this.gameObject.AddComponent(typeof(CSetBackGroundShader));

		AdColony.OnVideoFinished = OnVideoFinished;
	}

	protected void Init3DUI()
	{
		if (this.m_go3DUIRoot == null)
		{
			return;
		}
		Component[] componentsInChildren = this.m_go3DUIRoot.GetComponentsInChildren<Component>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (this.IsUIType(componentsInChildren[i]))
			{
				if (!this.m_dicUI.ContainsKey(componentsInChildren[i].name))
				{
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.AddOriginalUIInfo(componentsInChildren[i]);
				}
				else if (this.m_dicUI[componentsInChildren[i].name].GetType() == typeof(Transform))
				{
					this.m_dicUI.Remove(componentsInChildren[i].name);
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.m_dicOriginalUIInfo.Remove(componentsInChildren[i].name);
					this.AddOriginalUIInfo(componentsInChildren[i]);
				}
			}
			if (this.IsAnimation(componentsInChildren[i]) && !this.m_dicAnimation.ContainsKey(componentsInChildren[i].name))
			{
				this.m_dicAnimation.Add(componentsInChildren[i].name, (Animation)componentsInChildren[i]);
			}
		}
	}

	protected void InitEditorUI()
	{
		this.m_goCamera = GameObject.Find("Camera");
		if (this.m_goCamera != null)
		{
			Camera component = (Camera)this.m_goCamera.GetComponent(typeof(Camera));
			component.nearClipPlane = -10f;
		}
		Time.timeScale = 1f;
		if (this.m_goUIRoot == null)
		{
			return;
		}
		Dictionary<string, float> Zpos = new Dictionary<string, float>();
		this.m_goUIRoot.transform.localPosition = Vector3.zero;
		UIPanel component2 = (UIPanel)this.m_goUIRoot.GetComponent(typeof(UIPanel));
		if (component2 != null)
		{
			UnityEngine.Object.Destroy(component2);
		}
		Component[] componentsInChildren = this.m_goUIRoot.GetComponentsInChildren<Component>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			this.EditLanguageText(componentsInChildren[i]);
			this.AddAudioSource(componentsInChildren[i]);
			this.AddUIButton(componentsInChildren[i]);
			this.AddUIJoystick(componentsInChildren[i]);
			this.AddUIScrollView(componentsInChildren[i]);
			this.AddUIReuseScrollView(componentsInChildren[i]);
			this.AddUIButtonMessage(componentsInChildren[i]);
			this.AddUIDragObject(componentsInChildren[i]);
			if (this.IsUIType(componentsInChildren[i]))
			{
				if (!this.m_dicUI.ContainsKey(componentsInChildren[i].name))
				{
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.AddOriginalUIInfo(componentsInChildren[i]);
					this.InitUIPosZ(ref Zpos, componentsInChildren[i]);
				}
				else if (this.m_dicUI[componentsInChildren[i].name].GetType() == typeof(Transform))
				{
					this.m_dicUI.Remove(componentsInChildren[i].name);
					this.m_dicUI.Add(componentsInChildren[i].name, componentsInChildren[i]);
					this.m_dicOriginalUIInfo.Remove(componentsInChildren[i].name);
					this.AddOriginalUIInfo(componentsInChildren[i]);
					this.InitUIPosZ(ref Zpos, componentsInChildren[i]);
				}
			}
			if (this.IsAnimation(componentsInChildren[i]) && !this.m_dicAnimation.ContainsKey(componentsInChildren[i].name))
			{
				this.m_dicAnimation.Add(componentsInChildren[i].name, (Animation)componentsInChildren[i]);
			}
		}
		this.SetAnchorScale();
		this.m_fOnCheckTimeStartTime = Time.unscaledTime + 10f;
		if (this.m_strThisScene == CDefine.strSceneMain || this.m_strThisScene == CDefine.strSceneStatue)
			this.gameObject.AddComponent(typeof(CSetBackGroundShader));
	}

	private void AddAudioSource(Component pComponent)
	{
		if (pComponent.GetType() == typeof(AudioSource))
		{
			if (!this.m_dicAudioSource.ContainsKey(pComponent.name))
			{
				this.m_dicAudioSource.Add(pComponent.name, (AudioSource)pComponent);
			}
			COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
			this.SetAudioSourceMute(pComponent.name, !pOptionControl.GetFXSoundOn());
		}
	}

	public bool AllButtonPressed()
	{
		if (Time.time < this.m_fPressedTime + 0.2f)
		{
			return true;
		}
		foreach (string current in this.m_dicUIButton.Keys)
		{
			if (Time.time < this.m_dicUIButton[current].fPressedTime + 0.2f)
			{
				return true;
			}
		}
		return false;
	}

	private void AddUIButton(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIButton) && !this.m_dicUIButton.ContainsKey(pComponent.name))
		{
			this.m_dicUIButton.Add(pComponent.name, (UIButton)pComponent);
		}
	}

	private void AddUIJoystick(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIJoystick) && !this.m_dicUIJoystick.ContainsKey(pComponent.name))
		{
			this.m_dicUIJoystick.Add(pComponent.name, (UIJoystick)pComponent);
		}
	}

	private void AddUIScrollView(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIScrollView) && !this.m_dicUIScrollView.ContainsKey(pComponent.name))
		{
			this.m_dicUIScrollView.Add(pComponent.name, (UIScrollView)pComponent);
		}
	}

	private void AddUIReuseScrollView(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIReuseScrollView) && !this.m_dicUIReuseScrollView.ContainsKey(pComponent.name))
		{
			this.m_dicUIReuseScrollView.Add(pComponent.name, (UIReuseScrollView)pComponent);
		}
	}

	private void AddUIButtonMessage(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIButtonMessage))
		{
			if (!this.m_dicUIButtonMessage.ContainsKey(pComponent.name))
			{
				Dictionary<UIButtonMessage.Trigger, UIButtonMessage> value = new Dictionary<UIButtonMessage.Trigger, UIButtonMessage>();
				this.m_dicUIButtonMessage.Add(pComponent.name, value);
			}
			if (!this.m_dicUIButtonMessage[pComponent.name].ContainsKey(((UIButtonMessage)pComponent).trigger))
			{
				this.m_dicUIButtonMessage[pComponent.name].Add(((UIButtonMessage)pComponent).trigger, (UIButtonMessage)pComponent);
			}
		}
	}

	private void AddUIDragObject(Component pComponent)
	{
		if (pComponent.GetType() == typeof(UIDragObject) && !this.m_dicUIDragObject.ContainsKey(pComponent.name))
		{
			this.m_dicUIDragObject.Add(pComponent.name, (UIDragObject)pComponent);
		}
	}

	public void SetClient()
	{
		this.m_pChatClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
	}

	public void ClearUI()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUI.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUI[list[i]] = null;
			this.m_dicUI.Remove(list[i]);
		}
		this.m_dicUI.Clear();
		list.Clear();
		list = null;
	}

	public void ClearAudioSource()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicAudioSource.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicAudioSource[list[i]] = null;
			this.m_dicAudioSource.Remove(list[i]);
		}
		this.m_dicAudioSource.Clear();
		list.Clear();
		list = null;
	}

	public void ClearUIButton()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUIButton.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUIButton[list[i]] = null;
			this.m_dicUIButton.Remove(list[i]);
		}
		this.m_dicUIButton.Clear();
		list.Clear();
		list = null;
	}

	public void ClearUIJoystick()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUIJoystick.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUIJoystick[list[i]] = null;
			this.m_dicUIJoystick.Remove(list[i]);
		}
		this.m_dicUIJoystick.Clear();
		list.Clear();
		list = null;
	}

	public void ClearUIScrollView()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUIScrollView.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUIScrollView[list[i]] = null;
			this.m_dicUIScrollView.Remove(list[i]);
		}
		this.m_dicUIScrollView.Clear();
		list.Clear();
		list = null;
	}

	public void ClearUIReuseScrollView()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUIReuseScrollView.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUIReuseScrollView[list[i]] = null;
			this.m_dicUIReuseScrollView.Remove(list[i]);
		}
		this.m_dicUIReuseScrollView.Clear();
		list.Clear();
		list = null;
	}

	public void ClearUIButtonMessage()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicUIButtonMessage.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicUIButtonMessage[list[i]] = null;
			this.m_dicUIButtonMessage.Remove(list[i]);
		}
		this.m_dicUIButtonMessage.Clear();
		list.Clear();
		list = null;
	}

	public void ClearAnimation()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicAnimation.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicAnimation[list[i]] = null;
			this.m_dicAnimation.Remove(list[i]);
		}
		this.m_dicAnimation.Clear();
		list.Clear();
		list = null;
	}

	public void ClearActiveUI()
	{
		List<string> list = new List<string>();
		foreach (string current in this.m_dicActiveUI.Keys)
		{
			list.Add(current);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this.m_dicActiveUI[list[i]] = null;
			this.m_dicActiveUI.Remove(list[i]);
		}
		this.m_dicActiveUI.Clear();
		list.Clear();
		list = null;
		for (int j = 0; j < this.m_lstDeleteActiveUI.Count; j++)
		{
			this.m_lstDeleteActiveUI[j] = null;
		}
		this.m_lstDeleteActiveUI.Clear();
	}

	public void ClearUIEffect()
	{
		this.ClearRotatingUI();
		this.ClearMovingUI();
		this.ClearImpactUI();
		this.ClearFadeUI();
	}

    private void LoadChatWindow()
	{
		UnityEngine.Object original = ResourceSwitcher.Load("Prefabs/UI/ChatWindow");
		if (original == null)
		{
			return;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
		if (gameObject == null)
		{
			return;
		}
        this.AddDynamicUI(gameObject.transform, "Anchor", string.Empty);
        this.ActiveUI("ChatSystem", false, false);
        this.EditButtonLinkScript("Btt_chat", this, UIButtonMessage.Trigger.OnClick);
        this.EditButtonLinkFunction("Btt_chat", "EH_btn_Chat", UIButtonMessage.Trigger.OnClick);
    }

    private void SetAnchorScale()
	{
        float fDesignAspect = CDefine.v2Resolution.y / CDefine.v2Resolution.x;
		float fScreenAspect = (float)Screen.height / (float)Screen.width;
		if (fDesignAspect < fScreenAspect)
		{
			float fScale = fDesignAspect / fScreenAspect;
			this.SetLocalScale("Anchor_BottomLeft", fScale, null);
			this.SetLocalScale("Anchor_Left", fScale, null);
			this.SetLocalScale("Anchor_TopLeft", fScale, null);
			this.SetLocalScale("Anchor_Top", fScale, null);
			this.SetLocalScale("Anchor_TopRight", fScale, null);
			this.SetLocalScale("Anchor_Right", fScale, null);
			this.SetLocalScale("Anchor_BottomRight", fScale, null);
			this.SetLocalScale("Anchor_Bottom", fScale, null);
			this.SetLocalScale("Anchor", fScale, null);
		}
    }

	private void SetSideResolution()
	{
		int width = Screen.width;
		int height = Screen.height;
		float fWidthUnit = (float)width / 16f;
		float fHeightUnit = (float)height / 9f;
		if (fWidthUnit > fHeightUnit)
		{
			Camera[] allCameras = Camera.allCameras;
			float fSideMargin = (fWidthUnit - fHeightUnit) * 0.5f;
			fSideMargin /= fWidthUnit;
			for (int i = 0; i < allCameras.Length; i++)
			{
				Camera camera = allCameras[i];
				if (!(Camera.main != camera))
				{
					camera.rect = new Rect((float)Screen.width * fSideMargin / (float)Screen.width + camera.rect.x * (1f - 2f * fSideMargin), camera.rect.y, camera.rect.width * (1f - 2f * fSideMargin), camera.rect.height);
				}
			}
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/UI_resolution"));
			this.AddDynamicUI(go.transform, "Anchor", string.Empty);
			CDefine.v3Temp3.x = CDefine.v2Resolution.y * 2f;
			CDefine.v3Temp3.y = CDefine.v2Resolution.y / (float)Screen.height * (float)Screen.width - CDefine.v2Resolution.x;
			CDefine.v3Temp3.z = 1f;
			this.SetUIWidgetSize("resolusion_bg03", CDefine.v3Temp3);
			this.SetUIWidgetSize("resolusion_bg04", CDefine.v3Temp3);
			this.ActiveUI("resolusion_bg01", false, false);
			this.ActiveUI("resolusion_bg02", false, false);
		}
	}

	public void EH_btn_Notice_Open()
	{
		if (GetUI("popup_notice(Clone)") == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice"));
			AddDynamicUI(go.transform, "Anchor", string.Empty);
			AddPopupUI("popup_notice(Clone)", CChildUI.EChildID.none);
			EditButtonLinkScript("Btt_notice_close", this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_notice_close", "EH_btn_Notice_close", UIButtonMessage.Trigger.OnClick);
        }

		CNoticeControl pNoticeControl = (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
		pNoticeControl.ActiveInWebNotice();
	}


	public void EH_btn_Notice_close()
	{
		RemovePopupUI("popup_notice", true);
		CNoticeControl pNoticeControl = (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
		pNoticeControl.DeactivateWebView();
	}

	public void EH_btn_Chat()
	{
	}

	public void PopupDelayDeviceCheck()
	{
		this.PopupDelayDeviceCheckStop();
		base.StartCoroutine("PopupDelayDeviceCheckCoroutine", "10");
	}

	public void PopupDelayDeviceCheckStop()
	{
		base.StopCoroutine("PopupDelayDeviceCheckCoroutine");
	}

	public IEnumerator PopupDelayDeviceCheckCoroutine(object data)
	{
		string strValue = (string)data;
		float fDelay = float.Parse(strValue);
		yield return new WaitForSeconds(fDelay);
		this.EH_btn_popup_empty();
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("error " + CSingleton<CState>.Instance.GetDeviceCheck(), null, "EH_btn_TryDeviceCheck", this);
	}

	public void EH_btn_TryDeviceCheck()
	{
		this.EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CSingleton<CState>.Instance.GetDeviceCheck(), false, this);
	}
	public void EH_btn_LoadFile()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CFileControl>.Instance.LoadFile(false, null, null);
	}
	public void EH_btn_SaveFile()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
	}
	public void EH_btn_CheckSaveFile()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CFileControl>.Instance.NetworkStateCheckOK();
	}
}
