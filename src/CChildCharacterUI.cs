/*
 * Runs the character screen's lobby view. Awake picks which character and pet to show, from
 * indices remembered in CGlobalUI or else the pve team leader, before Unity calls Start. Start
 * builds or reuses the panel, wires its buttons, fills sorted lists of active characters and pets,
 * and creates one CUnit per pet and a skin-keyed CUnit map per character. Update spins whichever
 * model eNowInfoType selects, using drag, axis or arrow keys, and forces idle animations until
 * each model settles. It also throttles RefreshNewMark, while the view buttons swap model
 * visibility and the leader button posts the choice to the account server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CChildCharacterUI : CChildUI
{
	/// <summary>The object the slot buttons send their clicks to: this screen.</summary>
	private CChildCharacterUI m_pubj { get { return this; } }
	/// <summary>
	/// Set to true only as the last step of Start, once every list, unit map and label has been
	/// filled.
	/// </summary>
	private bool m_bStartUI;
	/// <summary>
	/// Unscaled time before which RefreshNewMark skips its work unless forced; each refresh pushes
	/// it 0.1 seconds ahead.
	/// </summary>
	private float m_fNewMarkUpdateTime;
	/// <summary>
	/// Gate for EH_btn_CheckLeaderSet: while false, a leader change is ignored.
	/// </summary>
	private bool bIsHave;
	private float m_fUpdatePetPlayTime;
	private float m_fUpdatePlayTime;
	private int m_iTempItemIndex;
	private int m_iTempItemClidneIndex;
	private int m_iTempSkillIndex;
	private byte m_btPrevGrade;
	private byte m_btPrevMastery;
	private byte m_btPrevMasterRank;
	private int m_iMaxEquipCount;
	/// <summary>
	/// Selects which model Update rotates and animates. The view buttons compare it with their own
	/// type to decide whether visibility must be swapped.
	/// </summary>
	private CChildCharacterUI.e_InfoType eNowInfoType;
	private CAnimatorController.e_State m_ePrevState;
	private bool m_bPrevHavePet;
	private bool m_bPrevHaveCharacter;
	private CChildCharacterUI.e_DisplayUI m_ePrevSwapCharacter;
	private CChildCharacterUI.e_DisplayUI m_eSwapCharacter;
	private CChildCharacterUI.e_DisplayUI m_ePrevSwapPet;
	private CChildCharacterUI.e_DisplayUI m_eSwapPet;
	/// <summary>
	/// Index of the character being shown; key into m_DicUnit and m_dicSelectSkin.
	/// </summary>
	public int m_iCharacter;
	/// <summary>
	/// False after Start. Update re-applies Idle every frame until the selected skin reports
	/// Select, then sets it and starts rotation and lobby motion.
	/// </summary>
	private bool m_bLayerUpdate;
	/// <summary>
	/// Pet counterpart of m_bLayerUpdate: AttackIdle is re-applied until the pet reports Run, then
	/// rotation and lobby motion begin.
	/// </summary>
	private bool m_bPetLayerUpdate;
	/// <summary>
	/// True while the current touch began on an object whose name contains "Btt_comment"; only then
	/// does mouse X motion spin the character.
	/// </summary>
	private bool m_bDragCharacter;
	private bool m_bDragPet;
	/// <summary>
	/// Yaw in degrees applied to the shown model each frame through Rotate. Pet and character
	/// branches share it, but only one runs per frame because each needs a different eNowInfoType.
	/// It is divided by 1.2 every frame, so 6 decays to 5, then about 4.17, and a flick coasts to a
	/// stop.
	/// </summary>
	private float x;
	/// <summary>
	/// Kept sorted by SortByOrder; RefreshNewMark re-sorts the character list and uses each entry's
	/// position k to build the label name "new_mark_team_item" + k.
	/// </summary>
	private List<stPetInfo> m_lstPetInfo;

	private List<stCharacterInfo> m_lstCharacterInfo;

	private ScottGarland.BigInteger m_biTempClientCost;

	private ScottGarland.BigInteger m_biTempCost;

	private ScottGarland.BigInteger m_biPrevAttack;

	private ScottGarland.BigInteger m_biPrevDeffence;

	private ScottGarland.BigInteger m_biPrevMaxHP;

	/// <summary>
	/// Maps pet index to its display unit; Start adds one entry per active pet.
	/// </summary>
	private Dictionary<int, CUnit> m_DicPet;

	/// <summary>
	/// Maps character index to a map from skin number to display unit; Update rotates only the unit
	/// whose key equals the selected skin.
	/// </summary>
	private Dictionary<int, Dictionary<int, CUnit>> m_DicUnit;

	/// <summary>
	/// Maps character index to selected skin. Start seeds it with the owned character's
	/// iReservSkin, or 0 when the user has no matching CCharacter.
	/// </summary>
	private Dictionary<int, int> m_dicSelectSkin;

	private CChildCharacterUI.e_DisplayUI m_eDisplayUI;

	public int m_iPet;

	private int m_iPetPrev;

	private int m_iCharacterPrev;

	private Vector3 m_v3SelectPosition;

	private Vector3 m_v3PrevPosition;

	/// <summary>
	/// Only the x component is read: it scales the axis input and the arrow key step.
	/// </summary>
	private Vector2 speed;

	/// <summary>
	/// Touch start point seen last frame. A different value means a new touch, so the raycast that
	/// decides dragging runs only once per touch.
	/// </summary>
	private Vector2 m_v2DragCharacter;

	private Vector2 m_v2DragPet;

	private bool m_bSelectCharacterRecordIndex;

	/// <summary>
	/// Sets defaults. Awake overwrites m_iCharacter and may overwrite m_iPet before Start reads
	/// them.
	/// </summary>
	public CChildCharacterUI()
	{
		this.m_lstPetInfo = new List<stPetInfo>();
		this.m_lstCharacterInfo = new List<stCharacterInfo>();
		this.m_biTempClientCost = 0;
		this.m_biTempCost = 0;
		this.m_biPrevAttack = 0;
		this.m_biPrevDeffence = 0;
		this.m_biPrevMaxHP = 0;
		this.m_DicPet = new Dictionary<int, CUnit>();
		this.m_DicUnit = new Dictionary<int, Dictionary<int, CUnit>>();
		this.m_dicSelectSkin = new Dictionary<int, int>();
		this.m_eDisplayUI = CChildCharacterUI.e_DisplayUI.characterinfo;
		this.m_iPet = 1;
		this.m_iPetPrev = 1;
		this.m_iCharacterPrev = 1;
		this.m_v3SelectPosition = new Vector3(0f, -125f, 100f);
		this.m_v3PrevPosition = new Vector3(-700f, -125f, 100f);
		this.speed = new Vector2(1f, 1f);
		this.m_v2DragCharacter = Vector2.zero;
		this.m_v2DragPet = Vector2.zero;
		this.m_bSelectCharacterRecordIndex = true;
	}

	/// <summary>
	/// Turns off the visual manager's use mode and removes the equipment and rank popups. If the
	/// gameplay UI still exists, it refreshes its upgrade indicators so they reflect any changes
	/// made on this screen.
	/// </summary>
	private void OnDestroy()
	{
		CVisualManager cVisualManager = CSingleton<CVisualManager>.Instance;
		cVisualManager.OffSetUseVisual();
		this.RemoveEquipment_up_set();
		this.m_CUI.RemoveDynamicUI("Rank_up_set(Clone)", true);
		CGamePlayUI cGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
		if (cGamePlayUI != null)
		{
			cGamePlayUI.PossibleUpgradeItemUI(0f);
			cGamePlayUI.PossibleUpgradeSkillUI();
		}
	}

	private void Awake()
	{
		// A negative remembered index means no character was chosen, so the leader of the pve team
		// is shown instead.
		if (CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter < 0)
		{
			this.m_iCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve, false).GetLeaderCharacter();
		}
		else
		{
			this.m_iCharacter = CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter;
		}
		if (CSingleton<CGlobalUI>.Instance.iSelectMainUIPet < 0)
		{
			this.m_iPet = 1;
		}
		else
		{
			this.m_iPet = CSingleton<CGlobalUI>.Instance.iSelectMainUIPet;
		}
		// An inactive character cannot be shown, so the choice falls back to index 0.
		if (!((CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL)).GetCharacterInfo(this.m_iCharacter).bActive)
		{
			this.m_iCharacter = 0;
		}
		if (CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter != 0)
		{
			this.m_bSelectCharacterRecordIndex = true;
		}
	}

	private void Start()
	{
		// Reuses a panel left from an earlier open and only re-tags it as the character child.
		// Otherwise it instantiates the prefab under "Anchor" and registers it as a popup.
		if (this.m_CUI.GetUI("demong_character_ui_panel(Clone)") == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_character_ui_panel"));
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", string.Empty);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.character);
		}
		else
		{
			this.m_CUI.SetPopupChildID("demong_character_ui_panel(Clone)", CChildUI.EChildID.character);
		}
		this.m_CUI.ActiveUI("Btt_mago_reset", false, false);
		// The back button is linked to m_CUI, not this screen, so its RemovePopupUI handler lives
		// there; the diamond and formation buttons are routed the same way.
		this.m_CUI.EditButtonLinkScript("Btt_back", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_back", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_Upgrade", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_Upgrade", "EH_btn_UI_Upgrade", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_Skill", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_Skill", "EH_btn_UI_Skill", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_Info", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_Info", "EH_btn_UI_Status", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_mastery", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_mastery", "EH_btn_UI_Mastery", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_costume", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_costume", "EH_btn_UI_Costume", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_diamond_num_set_hunter", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_diamond_num_set_hunter", "EH_btn_GoShopDiamond", UIButtonMessage.Trigger.OnClick);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		// The diamond shortcut is shown only when the shop control reports diamonds as active.
		this.m_CUI.ActiveUI("Btt_diamond_num_set_hunter", cShopControl.GetActiveDiamond(), false);
		this.m_CUI.EditButtonLinkScript("btt_leader_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("btt_leader_set", "EH_btn_CheckLeaderSet", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_view_hunter_menu", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_view_hunter_menu", "EH_btn_viewhunter", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.ActiveUI("sprite_view_hunter_menu", true, false);
		this.m_CUI.EditButtonLinkScript("Btt_view_pet_menu", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_view_pet_menu", "EH_btn_viewpet", UIButtonMessage.Trigger.OnClick);
		CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		this.m_lstCharacterInfo.AddRange(cCharacterControl.dicActiveCharacter.Values);
		this.m_lstCharacterInfo.Sort(new Comparison<stCharacterInfo>(SortByOrder));
		CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
		this.m_lstPetInfo.AddRange(cPetControl.dicActivePet.Values);
		this.m_lstPetInfo.Sort(new Comparison<stPetInfo>(SortByOrder));
		// Builds one empty CUnit per active pet, keyed by pet index.
		for (int i = 0; i < this.m_lstPetInfo.Count; i++)
		{
			stPetInfo stPetInfo = this.m_lstPetInfo[i];
			if (stPetInfo.bActive)
			{
				CUnit cUnit = new CUnit();
				this.m_DicPet.Add(stPetInfo.iIndex, cUnit);
				CPet cPet = null;
				foreach (CPet current in pUserInfo.lstPet)
				{
					if (current.iPetIndex == stPetInfo.iIndex)
					{
						cPet = current;
						break;
					}
				}
				// Clearing the flag makes Update hold the pet in AttackIdle until it reports Run.
				this.m_bPetLayerUpdate = false;
			}
		}
		for (int j = 0; j < this.m_lstCharacterInfo.Count; j++)
		{
			stCharacterInfo stCharacterInfo = this.m_lstCharacterInfo[j];
			if (stCharacterInfo.bActive)
			{
				Dictionary<int, CUnit> dictionary = new Dictionary<int, CUnit>();
				// Each active character gets its own skin-keyed unit map, filled by swap_skin
				// below.
				this.m_DicUnit.Add(stCharacterInfo.iIndex, dictionary);
				CCharacter cCharacter = null;
				foreach (CCharacter cUserCharacter in pUserInfo.lstCharacter)
				{
					if (cUserCharacter.iCharacterIndex == stCharacterInfo.iIndex)
					{
						cCharacter = cUserCharacter;
						break;
					}
				}
				// Skin 0 is the default. It is replaced by the reserved skin when the user owns
				// the character, and swap_skin is called with the same skin either way.
				this.m_dicSelectSkin.Add(stCharacterInfo.iIndex, 0);
				if (cCharacter != null)
				{
					this.m_dicSelectSkin[stCharacterInfo.iIndex] = cCharacter.iReservSkin;
					this.swap_skin(cCharacter.iCharacterIndex, cCharacter.iReservSkin);
				}
				else
				{
					this.swap_skin(stCharacterInfo.iIndex, 0);
				}
				this.m_bLayerUpdate = false;
			}
		}
		// Opens the sub-menu named in CGlobalUI.m_strGoSubMenu.
		this.SetCharacterMenu(CSingleton<CGlobalUI>.Instance.m_strGoSubMenu);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		this.m_CUI.EditUILabelText("label_skin1", cLanguageControl.GetText(10008510));
		this.m_CUI.EditUILabelText("label_skin2", this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(10000256),
			"1"
		}));
		this.m_CUI.EditButtonLinkScript("Btt_screenshot", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_screenshot", "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_Formation", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_Formation", "EH_btn_GoFormation", UIButtonMessage.Trigger.OnClick);
		// Counts active characters, so the label reads owned/active; owning 5 of 12 active
		// characters shows "5/12".
		int iActiveCount = 0;
		for (int k = 0; k < this.m_lstCharacterInfo.Count; k++)
		{
			stCharacterInfo stCharacterInfo = this.m_lstCharacterInfo[k];
			if (stCharacterInfo.bActive)
			{
				iActiveCount++;
			}
		}
		this.m_CUI.EditUILabelText("txt_hunters_all_num", this.m_CUI.SbString(new object[]
		{
			pUserInfo.lstCharacter.Count,
			"/",
			iActiveCount
		}));
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this.m_CUI, false);
		// Forced so the marks are correct on the first frame, regardless of the 0.1 second
		// throttle.
		this.RefreshNewMark(true);
		this.m_bStartUI = true;
	}

	/// <summary>
	/// Switches to the hunter view and re-enables the upgrade, mastery and costume buttons that the
	/// pet view disables. Models are swapped only when coming from the pet view: every skin unit of
	/// the current character is shown, the pet is hidden, and each lock position is resumed. It
	/// ends by calling swap_character with the weapon part.
	/// </summary>
	private void EH_btn_viewhunter()
	{
		this.Close_All_UI();
		this.m_CUI.SetUIButtonEnabled("Btt_Upgrade", true, false);
		this.m_CUI.SetUIButtonEnabled("Btt_mastery", true, false);
		this.m_CUI.SetUIButtonEnabled("Btt_costume", true, false);
		this.m_CUI.ActiveUI("sprite_view_pet_menu", false, false);
		this.m_CUI.ActiveUI("sprite_view_hunter_menu", true, false);
		if (this.eNowInfoType == CChildCharacterUI.e_InfoType.pet)
		{
			foreach (int current in this.m_DicUnit[this.m_iCharacter].Keys)
			{
				this.m_DicUnit[this.m_iCharacter][current].pVisual.pGameObject.SetActive(true);
				CLockPosition cLockPosition = (CLockPosition)this.m_DicUnit[this.m_iCharacter][current].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
				if (cLockPosition != null)
				{
					cLockPosition.Resume();
				}
			}
			// The pet may have no entry or no visual yet, so both are checked before touching its
			// GameObject.
			if (this.m_DicPet.ContainsKey(this.m_iPet) && this.m_DicPet[this.m_iPet].pVisual != null)
			{
				this.m_DicPet[this.m_iPet].pVisual.pGameObject.SetActive(false);
				CLockPosition cPetLockPosition = (CLockPosition)this.m_DicPet[this.m_iPet].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
				if (cPetLockPosition != null)
				{
					cPetLockPosition.Resume();
				}
			}
		}
		this.eNowInfoType = CChildCharacterUI.e_InfoType.character;
		this.swap_character(CItem.e_ItemPart.weapon);
	}

	/// <summary>
	/// Mirror of EH_btn_viewhunter. It disables the hunter-only buttons and, when coming from the
	/// hunter view, hides every skin unit of the current character and shows the pet.
	/// </summary>
	private void EH_btn_viewpet()
	{
		this.Close_All_UI();
		this.m_CUI.SetUIButtonEnabled("Btt_Upgrade", false, false);
		this.m_CUI.SetUIButtonEnabled("Btt_mastery", false, false);
		this.m_CUI.SetUIButtonEnabled("Btt_costume", false, false);
		this.m_CUI.ActiveUI("sprite_view_pet_menu", true, false);
		this.m_CUI.ActiveUI("sprite_view_hunter_menu", false, false);
		if (this.eNowInfoType == CChildCharacterUI.e_InfoType.character)
		{
			foreach (int current in this.m_DicUnit[this.m_iCharacter].Keys)
			{
				this.m_DicUnit[this.m_iCharacter][current].pVisual.pGameObject.SetActive(false);
				CLockPosition cLockPosition = (CLockPosition)this.m_DicUnit[this.m_iCharacter][current].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
				if (cLockPosition != null)
				{
					cLockPosition.Resume();
				}
			}
			if (this.m_DicPet.ContainsKey(this.m_iPet) && this.m_DicPet[this.m_iPet].pVisual != null)
			{
				this.m_DicPet[this.m_iPet].pVisual.pGameObject.SetActive(true);
				CLockPosition cPetLockPosition = (CLockPosition)this.m_DicPet[this.m_iPet].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
				if (cPetLockPosition != null)
				{
					cPetLockPosition.Resume();
				}
			}
		}
		this.eNowInfoType = CChildCharacterUI.e_InfoType.pet;
		// Only the characterinfo and skill menus are served in pet view; from any other menu the
		// default menu is reopened, otherwise swap_pet refreshes the view.
		if (this.m_eDisplayUI != CChildCharacterUI.e_DisplayUI.characterinfo && this.m_eDisplayUI != CChildCharacterUI.e_DisplayUI.skill)
		{
			this.SetCharacterMenu(string.Empty);
		}
		else
		{
			this.swap_pet();
		}
	}

	/// <summary>
	/// Called every frame by Update but throttled. A call at 10.00 s sets the next allowed time to
	/// 10.10 s, and calls before that return at once unless bForce is set.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		if (this.m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
		{
			this.m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
			CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(this.m_iCharacter);
			CItem.e_ItemPart eUpgradePart = CItem.e_ItemPart.none;
			CItem.e_ItemPart eSmeltPart = CItem.e_ItemPart.none;
			List<stEquipInfo> charEquipList = cItemControl.GetCharEquipList(characterInfo.iIndex);
			// Finds the first equipped part of the shown character that can be upgraded, and then
			// in the next loop the first that can be smelted; none means no mark.
			for (int i = 0; i < charEquipList.Count; i++)
			{
				stEquipInfo stEquipInfo = charEquipList[i];
				if (cItemControl.PossibleUpgradeItem(characterInfo.iIndex, stEquipInfo.eItemPart))
				{
					eUpgradePart = stEquipInfo.eItemPart;
					break;
				}
			}
			for (int j = 0; j < charEquipList.Count; j++)
			{
				stEquipInfo stEquipInfo = charEquipList[j];
				if (cItemControl.PossibleSmeltItem(characterInfo.iIndex, stEquipInfo.eItemPart))
				{
					eSmeltPart = stEquipInfo.eItemPart;
					break;
				}
			}
			// A mark is toggled only while its parent is active, so hidden menus are left
			// untouched.
			if (this.m_CUI.GetParentActiveUI("new_mark_equip_menu_upgrade"))
			{
				this.m_CUI.ActiveUI("new_mark_equip_menu_upgrade", eUpgradePart != CItem.e_ItemPart.none, false);
			}
			if (this.m_CUI.GetParentActiveUI("new_mark_equip_menu_smelt"))
			{
				this.m_CUI.ActiveUI("new_mark_equip_menu_smelt", eSmeltPart != CItem.e_ItemPart.none, false);
			}
			// Re-sorted so that position k matches the order of the team slot labels named with k.
			this.m_lstCharacterInfo.Sort(new Comparison<stCharacterInfo>(SortByOrder));
			// Team slot marks appear only in the upgrade display. A slot is marked when any of its
			// character's parts can be upgraded or, failing that, smelted. Every other display
			// hides all slot marks.
			if (this.m_eDisplayUI == CChildCharacterUI.e_DisplayUI.upgrade)
			{
				for (int k = 0; k < this.m_lstCharacterInfo.Count; k++)
				{
					stCharacterInfo stCharacterInfo = this.m_lstCharacterInfo[k];
					CItem.e_ItemPart eMarkPart = CItem.e_ItemPart.none;
					if (eMarkPart == CItem.e_ItemPart.none)
					{
						charEquipList = cItemControl.GetCharEquipList(stCharacterInfo.iIndex);
						for (int l = 0; l < charEquipList.Count; l++)
						{
							stEquipInfo stEquipInfo = charEquipList[l];
							if (cItemControl.PossibleUpgradeItem(stCharacterInfo.iIndex, stEquipInfo.eItemPart))
							{
								eMarkPart = stEquipInfo.eItemPart;
								break;
							}
						}
					}
					if (eMarkPart == CItem.e_ItemPart.none)
					{
						charEquipList = cItemControl.GetCharEquipList(stCharacterInfo.iIndex);
						for (int m = 0; m < charEquipList.Count; m++)
						{
							stEquipInfo stEquipInfo = charEquipList[m];
							if (cItemControl.PossibleSmeltItem(stCharacterInfo.iIndex, stEquipInfo.eItemPart))
							{
								eMarkPart = stEquipInfo.eItemPart;
								break;
							}
						}
					}
					bool bCanImprove = eMarkPart != CItem.e_ItemPart.none;
					if (this.m_CUI.GetParentActiveUI(this.m_CUI.SbString(new object[]
					{
						"new_mark_team_item",
						k
					})))
					{
						this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
						{
							"new_mark_team_item",
							k
						}), bCanImprove, false);
					}
				}
			}
			else
			{
				for (int n = 0; n < this.m_lstCharacterInfo.Count; n++)
				{
					if (this.m_CUI.GetParentActiveUI(this.m_CUI.SbString(new object[]
					{
						"new_mark_team_item",
						n
					})))
					{
						this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
						{
							"new_mark_team_item",
							n
						}), false, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Always returns false.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
		if (this.m_bPetLayerUpdate && this.eNowInfoType == CChildCharacterUI.e_InfoType.pet)
		{
			// Touch input counts only when CInput allows screen input. The axis and arrow key
			// input below apply either way.
			if (CSingleton<CInput>.Instance.IsCanScreen())
			{
				Vector2 startPosition = CSingleton<CInput>.Instance.GetStartPosition();
				if (this.m_v2DragPet != startPosition)
				{
					RaycastHit raycastHit;
					// Rays from the touch start point through the UI camera; dragging is enabled
					// only when the hit object's name contains "Btt_comment".
					Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(startPosition.x, startPosition.y)), out raycastHit);
					this.m_bDragPet = (raycastHit.transform != null && raycastHit.transform.name.Contains("Btt_comment"));
				}
				if (this.m_bDragPet)
				{
					this.x += Input.GetAxis("Mouse X") * this.speed.x;
				}
				this.m_v2DragPet = startPosition;
			}
			this.x += Input.GetAxis("3rd axis") * this.speed.x;
			// Arrow keys add a fixed 0.1 * speed.x per frame; right takes priority when both keys
			// are held.
			if (Input.GetKey(KeyCode.RightArrow))
			{
				this.x += this.speed.x * 0.1f;
			}
			else if (Input.GetKey(KeyCode.LeftArrow))
			{
				this.x -= this.speed.x * 0.1f;
			}
			this.x /= 1.2f;
			if (this.m_DicPet.ContainsKey(this.m_iPet) && this.m_DicPet[this.m_iPet].pVisual != null)
			{
				// Rotates around the world up axis by -x, so positive input turns the model the
				// other way.
				this.m_DicPet[this.m_iPet].pVisual.pGameObject.transform.Rotate(Vector3.up * -this.x);
			}
			this.UpdateLobbyPetMotion();
		}
		// Until the pet's animation reaches Run, AttackIdle is re-applied each frame. Once it
		// reaches Run, the flag is set and the block above takes over from the next frame.
		if (!this.m_bPetLayerUpdate)
		{
			bool bPetRun = false;
			if (this.m_DicPet.ContainsKey(this.m_iPet))
			{
				if (this.m_DicPet[this.m_iPet].GetAnimState() == CAnimatorController.e_State.Run)
				{
					bPetRun = true;
				}
				else
				{
					this.m_DicPet[this.m_iPet].SetAnimState(CAnimatorController.e_State.AttackIdle, true);
				}
			}
			if (bPetRun)
			{
				this.m_bPetLayerUpdate = true;
			}
		}
		// Runs every frame regardless of the view or flags, and so does UpdatePlayTime below.
		this.UpdatePetPlayTime(false);
		if (this.m_bLayerUpdate && this.eNowInfoType == CChildCharacterUI.e_InfoType.character)
		{
			if (CSingleton<CInput>.Instance.IsCanScreen())
			{
				Vector2 startPosition = CSingleton<CInput>.Instance.GetStartPosition();
				if (this.m_v2DragCharacter != startPosition)
				{
					RaycastHit raycastHit;
					Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(startPosition.x, startPosition.y)), out raycastHit);
					this.m_bDragCharacter = (raycastHit.transform != null && raycastHit.transform.name.Contains("Btt_comment"));
				}
				if (this.m_bDragCharacter)
				{
					this.x += Input.GetAxis("Mouse X") * this.speed.x;
				}
				this.m_v2DragCharacter = startPosition;
			}
			this.x += Input.GetAxis("3rd axis") * this.speed.x;
			if (Input.GetKey(KeyCode.RightArrow))
			{
				this.x += this.speed.x * 0.1f;
			}
			else if (Input.GetKey(KeyCode.LeftArrow))
			{
				this.x -= this.speed.x * 0.1f;
			}
			this.x /= 1.2f;
			if (this.m_DicUnit.ContainsKey(this.m_iCharacter))
			{
				foreach (int current in this.m_DicUnit[this.m_iCharacter].Keys)
				{
					// Only the selected skin's unit turns; other skin units of the same character
					// stay still.
					if (this.m_dicSelectSkin[this.m_iCharacter] == current)
					{
						this.m_DicUnit[this.m_iCharacter][current].pVisual.pGameObject.transform.Rotate(Vector3.up * -this.x);
					}
				}
			}
			this.UpdateLobbyMotion();
		}
		if (!this.m_bLayerUpdate)
		{
			bool bSkinSelect = false;
			// All three lookups are checked because the character may have no units or no selected
			// skin, and the selected skin may have no unit.
			if (this.m_DicUnit.ContainsKey(this.m_iCharacter) && this.m_dicSelectSkin.ContainsKey(this.m_iCharacter) && this.m_DicUnit[this.m_iCharacter].ContainsKey(this.m_dicSelectSkin[this.m_iCharacter]))
			{
				if (this.m_DicUnit[this.m_iCharacter][this.m_dicSelectSkin[this.m_iCharacter]].GetAnimState() == CAnimatorController.e_State.Select)
				{
					bSkinSelect = true;
				}
				else
				{
					// Idle with sub-state 0 is forced each frame until the selected skin reports
					// Select, which then sets m_bLayerUpdate.
					this.m_DicUnit[this.m_iCharacter][this.m_dicSelectSkin[this.m_iCharacter]].SetAnimState(CAnimatorController.e_State.Idle, true);
					this.m_DicUnit[this.m_iCharacter][this.m_dicSelectSkin[this.m_iCharacter]].SetAnimSubState(0f);
				}
			}
			if (bSkinSelect)
			{
				this.m_bLayerUpdate = true;
			}
		}
		this.RefreshNewMark(false);
		this.UpdatePlayTime(false);
	}

	/// <summary>
	/// Does nothing if the shown character is already the leader or bIsHave is false. Otherwise it
	/// updates the leader locally, posts the character's stats to the account server, and refreshes
	/// the view.
	/// </summary>
	private void EH_btn_CheckLeaderSet()
	{
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iLeaderIndex == this.m_iCharacter || !this.bIsHave)
		{
			return;
		}
		// Assigned before the form is built, so the "leader" field carries the new index.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iLeaderIndex = this.m_iCharacter;
		CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.m_iCharacter, 0);
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("cmd", "setleader");
		wWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wWWForm.AddField("leader", CSingleton<CClient>.Instance.pUser.pUserInfo.iLeaderIndex.ToString());
		wWWForm.AddField("character", character.iCharacterIndex);
		wWWForm.AddField("skin", character.iSkin);
		wWWForm.AddField("grade", (int)character.btGrade);
		wWWForm.AddField("mastery", (int)character.btMastery);
		wWWForm.AddField("masterrank", (int)character.btMasterRank);
		wWWForm.AddField("attack", character.pPlayerInfo.biAttack.ToString());
		wWWForm.AddField("defence", character.pPlayerInfo.biDeffence.ToString());
		wWWForm.AddField("maxhp", character.pPlayerInfo.biMaxHP.ToString());
		// Each option stat is rounded with CDefine.ToHalfAdjust to zero decimals and then cast to
		// int before sending.
		wWWForm.AddField("cri_percent", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease, true), 0.0));
		wWWForm.AddField("cri_attack", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease, true), 0.0));
		wWWForm.AddField("attack_speed", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease, true), 0.0));
		wWWForm.AddField("move_speed", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease, true), 0.0));
		wWWForm.AddField("defence_penetrate", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease, true), 0.0));
		wWWForm.AddField("defence_mastery", (int)CDefine.ToHalfAdjust((double)character.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease, true), 0.0));
		// Sends the skill power of slots 1, 2, 5, 11, 21 and 25; slots 21 and 25 follow the
		// platform fields.
		wWWForm.AddField("skill1", character.GetSkillPowerAtSlot(1));
		wWWForm.AddField("skill2", character.GetSkillPowerAtSlot(2));
		wWWForm.AddField("skill5", character.GetSkillPowerAtSlot(5));
		wWWForm.AddField("skill11", character.GetSkillPowerAtSlot(11));
		wWWForm.AddField("platform", (int)Application.platform);
		wWWForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		wWWForm.AddField("count", CSingleton<CGlobalUI>.Instance.lLogger.ToString());
		wWWForm.AddField("storetype", (int)CDefine.STORETYPE);
		wWWForm.AddField("skill21", character.GetSkillPowerAtSlot(21));
		wWWForm.AddField("skill25", character.GetSkillPowerAtSlot(25));
		// Sent as a coroutine on CWebManager, with ResponseSetLeader as the reply callback. The
		// view refresh below does not wait for the reply.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, new Action<string>(this.ResponseSetLeader), false, 31001, 0f));
		this.swap_character(CItem.e_ItemPart.weapon);
	}

	/// <summary>
	/// Reply callback for the setleader request; it does nothing with the reply, so the local
	/// leader change stays as set.
	/// </summary>
	private void ResponseSetLeader(string data)
	{
	}

	/// <summary>
	/// Returns early when the clicked button has no data attached. Otherwise it copies
	/// "checkbox_have" into bSortPetPower and rebuilds the pet view.
	/// </summary>
	private void EH_btn_CheckSortPet(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		COptionControl.e_SortChar e_SortChar = (COptionControl.e_SortChar)((int)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
		COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		cOptionControl.bSortPetPower = this.m_CUI.GetUICheckbox("checkbox_have");
		this.swap_pet();
	}

	/// <summary>
	/// The clicked button's data, cast to e_SortChar, chooses which sort option to copy from its
	/// checkbox. Any other value changes no option, and swap_character still refreshes the list.
	/// </summary>
	private void EH_btn_CheckSortChar(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		COptionControl.e_SortChar e_SortChar = (COptionControl.e_SortChar)((int)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
		COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		switch (e_SortChar)
		{
		case COptionControl.e_SortChar.have:
			cOptionControl.bSortCharHave = this.m_CUI.GetUICheckbox("checkbox_have");
			break;
		case COptionControl.e_SortChar.power:
			cOptionControl.bSortCharPower = this.m_CUI.GetUICheckbox("checkbox_power");
			break;
		}
		this.swap_character(CItem.e_ItemPart.weapon);
	}
}
