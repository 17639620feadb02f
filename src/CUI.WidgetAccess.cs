/*
 * Handles two NGUI popups and wraps widget access behind name-based helpers on the shared CUI
 * controller. CheckBuyEvent grants a first-purchase bonus once per shop entry, records it on the
 * user, saves, and fills a reward popup slot by slot. EH_btn_press_liveitem builds a boost
 * explanation popup while the button is held, and EH_btn_release_liveitem closes it. Most other
 * methods call SetUI with a widget name and, when it returns true, act on the shared m_pComponent
 * field. So each call depends on the lookup just before it, and a failed lookup turns the call
 * into a no-op or a fallback value.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
	/// <summary>
	/// Runs as the click handler of a shop button whose OnClick UI data holds an stShopPrice. It
	/// grants that entry's first-buy rewards unless the entry is unknown, has no rewards, or is
	/// already in the user's lstFirstBuyEvent list.
	/// </summary>
	public void CheckBuyEvent(object data)
	{
		// The clicked GameObject's name is the key under which the button's data was stored for
		// the OnClick trigger. Without that data there is nothing to grant.
		if (this.GetUIData(((UnityEngine.Object)data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopPrice stShopPrice = (stShopPrice)this.GetUIData(((UnityEngine.Object)data as GameObject).name, UIButtonMessage.Trigger.OnClick);
		// The current popup is removed before the eligibility checks, so it closes even when one
		// of the early returns below is taken.
		this.RemovePopupUI();
		CDailyControl cdailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		if (!cdailyControl.dicFirstBuyEvent.ContainsKey(stShopPrice.iIndex))
		{
			return;
		}
		if (cdailyControl.dicFirstBuyEvent[stShopPrice.iIndex].lstReward.Count == 0)
		{
			return;
		}
		// Linear search of the indices already claimed. A match means the bonus was granted before
		// and must not be paid twice.
		bool bReceived = false;
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Count > 0)
		{
			for (int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Count; i++)
			{
				if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent[i] == stShopPrice.iIndex)
				{
					bReceived = true;
					break;
				}
			}
		}
		if (bReceived)
		{
			return;
		}
		CAdvanceControl cadvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl citemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stFirstBuyEvent stFirstBuyEvent = cdailyControl.dicFirstBuyEvent[stShopPrice.iIndex];
		// Collects character rewards so the new-character sequence can be shown once for all of
		// them after the loop.
		List<stNewCharacter> list = new List<stNewCharacter>();
		for (int j = 0; j < stFirstBuyEvent.lstReward.Count; j++)
		{
			CItem citem = stFirstBuyEvent.lstReward[j];
			CItem.e_Type itemType = citemControl.GetItemType(citem.iItemIndex);
			if (itemType == CItem.e_Type.character)
			{
				stItemChaInfo itemChaInfo = citemControl.GetItemChaInfo(citem.iItemIndex);
				// Ownership is checked before AddItem on the next line, so isDup reflects whether
				// the character was owned before this grant.
				bool isDup = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(itemChaInfo.iCharacterIndex, 0) != null;
				list.Add(new stNewCharacter(itemChaInfo.iCharacterIndex, isDup, string.Empty));
			}
			// Every reward is granted here, including any past the sixth, even though only six
			// slots are shown below.
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(citem.iItemIndex, citem.iItemCount);
		}
		if (list.Count != 0)
		{
			CTutorialControl ctutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			// The tutorial control's coroutine gets a 0.5 second argument and the list of new
			// characters. It runs on this MonoBehaviour, so it stops if this object is destroyed.
			base.StartCoroutine(ctutorialControl.GetNewCharacter(0.5f, list));
		}
		// Marking the index as claimed here makes a later click stop at the bReceived check.
		// SaveFile further down persists it.
		CSingleton<CClient>.Instance.pUser.pUserInfo.lstFirstBuyEvent.Add(stShopPrice.iIndex);
		// The same suffix is given to AddDynamicUI and to every SbString lookup below, so the
		// lookups address the widgets of this popup instance.
		string str = "_event";
		// An already open reward popup is reused rather than instantiated a second time. Its
		// widgets are simply overwritten.
		if (this.GetUI("popup_first_reward_panel(Clone)") == null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_first_reward_panel")) as GameObject;
			this.AddDynamicUI(obj.transform, "Anchor", str);
			this.AddPopupUI(obj.name, CChildUI.EChildID.none);
		}
		this.EditButtonLinkScript(this.SbString("btn_first_event_reward", str), this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction(this.SbString("btn_first_event_reward", str), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText(this.SbString("first_event_element_title", str), stFirstBuyEvent.iCodeName);
		this.EditUILabelText(this.SbString("first_event_element_txt002", str), stFirstBuyEvent.iRubyCount.ToString());
		// Fills six fixed slots. With four rewards, slots 1 to 4 show lstReward[0] to
		// lstReward[3], and slots 5 and 6 are hidden because Count < k.
		for (int k = 1; k < 7; k++)
		{
			if (stFirstBuyEvent.lstReward.Count < k)
			{
				this.ActiveUI(this.SbString("first_event_reward", k, str), false, false);
			}
			else
			{
				this.ActiveUI(this.SbString("first_event_reward", k, str), true, false);
				CItem citem2 = stFirstBuyEvent.lstReward[k - 1];
				CItem.e_Type itemType2 = citemControl.GetItemType(citem2.iItemIndex);
				// At most one of the six type sprites stays active. An item of any other type
				// leaves all six hidden and skips the switch, so its rarity colour is not set.
				this.ActiveUI(this.SbString("slot_sprite_rune", k, str), itemType2 == CItem.e_Type.rune, false);
				this.ActiveUI(this.SbString("slot_sprite_material", k, str), itemType2 == CItem.e_Type.material, false);
				this.ActiveUI(this.SbString("slot_sprite_etc", k, str), itemType2 == CItem.e_Type.etc, false);
				this.ActiveUI(this.SbString("slot_sprite_part", k, str), itemType2 == CItem.e_Type.part, false);
				this.ActiveUI(this.SbString("slot_sprite_relic", k, str), itemType2 == CItem.e_Type.relic, false);
				this.ActiveUI(this.SbString("slot_sprite_cha", k, str), itemType2 == CItem.e_Type.character, false);
				switch (itemType2)
				{
				case CItem.e_Type.rune:
				{
					stRuneInfo runeInfo = citemControl.GetRuneInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_rune", k, str), runeInfo.strIcon, null);
					// The frame colour comes from the item's grade through GetMasteryColor. Each
					// case reads the grade and icon from its own info table.
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
					break;
				}
				case CItem.e_Type.material:
				{
					stMaterialInfo materialInfo = citemControl.GetMaterialInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_material", k, str), materialInfo.strIcon, null);
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor(materialInfo.btGrade), false);
					break;
				}
				case CItem.e_Type.etc:
				{
					stEtcInfo etcInfo = citemControl.GetEtcInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_etc", k, str), etcInfo.strIcon, null);
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor(etcInfo.btGrade), false);
					break;
				}
				case CItem.e_Type.part:
				{
					stPartInfo partInfo = citemControl.GetPartInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_part", k, str), partInfo.strIcon, null);
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor(partInfo.btGrade), false);
					break;
				}
				case CItem.e_Type.relic:
				{
					stRelicInfo relicInfo = citemControl.GetRelicInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_relic", k, str), relicInfo.strIcon, null);
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor(relicInfo.btGrade), false);
					break;
				}
				case CItem.e_Type.character:
				{
					stItemChaInfo itemChaInfo2 = citemControl.GetItemChaInfo(citem2.iItemIndex);
					this.EditUISprite(this.SbString("slot_sprite_cha", k, str), itemChaInfo2.strIcon, null);
					this.SetColor(this.SbString("first_event_reward_rarity", k, str), cadvanceControl.GetMasteryColor(itemChaInfo2.btGrade), false);
					break;
				}
				}
				// The count label appears only for stacks above one, so a single item shows just
				// its icon. The count is a long and gets comma separators.
				if (citem2.iItemCount > 1L)
				{
					this.ActiveUI(this.SbString("first_event_reward_count", k, str), true, false);
					this.EditUILabelText(this.SbString("first_event_reward_count", k, str), InsertComma(citem2.iItemCount.ToString()));
				}
				else
				{
					this.ActiveUI(this.SbString("first_event_reward_count", k, str), false, false);
				}
				// Pressing a slot shows item detail for the index stored as OnPress data, and
				// releasing it hides the detail again. Both triggers are linked to this CUI.
				this.EditButtonLinkScript(this.SbString("first_event_reward", k, str), this, UIButtonMessage.Trigger.OnPress);
				this.EditButtonLinkFunction(this.SbString("first_event_reward", k, str), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				this.SetUIData(this.SbString("first_event_reward", k, str), citem2.iItemIndex, UIButtonMessage.Trigger.OnPress);
				this.EditButtonLinkScript(this.SbString("first_event_reward", k, str), this, UIButtonMessage.Trigger.OnRelease);
				this.EditButtonLinkFunction(this.SbString("first_event_reward", k, str), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			}
		}
		CSoundControl csoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		csoundControl.Play("fx_Get_item");
		// After the popup is built, this CUI is registered as the main UI, the claimed state is
		// saved, and an open special-event child UI has Start called to refresh it.
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		CChildSpecialEventUI childSpecialEventUI = this.GetChildUI(CChildUI.EChildID.eventSpecial) as CChildSpecialEventUI;
		if (childSpecialEventUI != null)
		{
			childSpecialEventUI.Start();
		}
	}

	/// <summary>
	/// Plain accessor for m_fPressedTime, with no clamping or side effects.
	/// </summary>
	public float fPressedTime
	{
		get
		{
			return this.m_fPressedTime;
		}
		set
		{
			this.m_fPressedTime = value;
		}
	}

	/// <summary>
	/// OnPress handler for a live-item (boost) icon. Its OnPress data must be an stLiveItem. The
	/// explanation popup is built only when none is open, so holding the press does not stack
	/// popups.
	/// </summary>
	public void EH_btn_press_liveitem(object data)
	{
		if (this.GetUIData(((UnityEngine.Object)data as GameObject).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		stLiveItem stLiveItem = (stLiveItem)this.GetUIData(((UnityEngine.Object)data as GameObject).name, UIButtonMessage.Trigger.OnPress);
		if (this.GetUI("popup_liveitem_ex(Clone)") == null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_liveitem_ex")) as GameObject;
			this.AddDynamicUI(obj.transform, "Anchor", string.Empty);
			this.AddPopupUI(obj.name, CChildUI.EChildID.none);
			CLanguageControl clanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			string arg = string.Empty;
			string strExplain = string.Empty;
			// Picks the icon sprite name (arg) and the explanation text for the boost type. Any
			// type not listed leaves both empty, to be filled later by the pack or comment
			// branches.
			switch (stLiveItem.eLiveType)
			{
			case stLiveItem.e_LiveType.goldup:
				arg = "Gold_image";
				strExplain = clanguageControl.GetText(10010734);
				break;
			case stLiveItem.e_LiveType.dropup:
				arg = "gacha_box_high";
				strExplain = clanguageControl.GetText(10010735);
				break;
			case stLiveItem.e_LiveType.arenaup:
				arg = "material_image300";
				strExplain = clanguageControl.GetText(10010736);
				break;
			case stLiveItem.e_LiveType.tearsup:
				arg = "material_image103";
				strExplain = clanguageControl.GetText(32100788);
				break;
			case stLiveItem.e_LiveType.chaosup:
				arg = "material_image00";
				strExplain = clanguageControl.GetText(10010740);
				break;
			case stLiveItem.e_LiveType.potion_damageup:
				arg = stLiveItem.strIcon;
				strExplain = clanguageControl.GetText(stLiveItem.iCodeExplain);
				break;
			case stLiveItem.e_LiveType.guild_skill_normal_user:
			// The guild-skill text joins three language strings. Its [value] placeholder gets
			// fItemValue rounded to two places with comma separators, and each _user variant
			// shares its base type's text.
			case stLiveItem.e_LiveType.guild_skill_normal:
				arg = "buff_adventure";
				strExplain = this.SbString(new object[]
				{
					clanguageControl.GetText(32100513),
					" - ",
					clanguageControl.GetText(32100500),
					" ",
					clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem.fItemValue, 2.0).ToString()))
				});
				break;
			case stLiveItem.e_LiveType.guild_skill_dungeon_user:
			case stLiveItem.e_LiveType.guild_skill_dungeon:
				arg = "fight001";
				strExplain = this.SbString(new object[]
				{
					clanguageControl.GetText(32100513),
					" - ",
					clanguageControl.GetText(10000153),
					" ",
					clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem.fItemValue, 2.0).ToString()))
				});
				break;
			case stLiveItem.e_LiveType.guild_skill_hellgate_user:
			case stLiveItem.e_LiveType.guild_skill_hellgate:
				arg = "buff_hellgate";
				strExplain = this.SbString(new object[]
				{
					clanguageControl.GetText(32100513),
					" - ",
					clanguageControl.GetText(20000770),
					" ",
					clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem.fItemValue, 2.0).ToString()))
				});
				break;
			}
			// Fills a remaining [value] placeholder. For tearsup the stored fraction is shown as a
			// whole number, so 0.15 becomes 15. Every other type shows the raw value rounded to
			// two places.
			if (strExplain.Contains("[value]"))
			{
				if (stLiveItem.eLiveType == stLiveItem.e_LiveType.tearsup)
				{
					strExplain = strExplain.Replace("[value]", CDefine.ToHalfAdjust((double)(stLiveItem.fItemValue * 100f), 0.0).ToString());
				}
				else
				{
					strExplain = strExplain.Replace("[value]", CDefine.ToHalfAdjust((double)stLiveItem.fItemValue, 2.0).ToString());
				}
			}
			this.EditUILabelText("txt_item_name_ex", strExplain);
			this.EditUISprite("sprite_liveitem", arg, null);
			// A positive language code is resolved through the int overload of EditUILabelText.
			// Otherwise the raw strComment text is shown.
			if (stLiveItem.iCodeName > 0)
			{
				this.EditUILabelText("txt_liveitem_ex", stLiveItem.iCodeName);
			}
			else
			{
				this.EditUILabelText("txt_liveitem_ex", stLiveItem.strComment);
			}
			// Pack boosts overwrite all three fields set above with their own name code,
			// explanation code and icon.
			if (stLiveItem.eLiveType == stLiveItem.e_LiveType.ultra_pack || stLiveItem.eLiveType == stLiveItem.e_LiveType.super_pack)
			{
				this.EditUILabelText("txt_item_name_ex", stLiveItem.iCodeName);
				this.EditUILabelText("txt_liveitem_ex", stLiveItem.iCodeExplain);
				this.EditUISprite("sprite_liveitem", stLiveItem.strIcon, null);
			}
			if (stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_normal || stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon || stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate || stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_normal_user || stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon_user || stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate_user)
			{
				int guildSkillIndex = stLiveItem.GetGuildSkillIndex(stLiveItem.eLiveType);
				CSkillControl cskillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
				cGuildSkillInfo guildSkillInfo = cskillControl.GetGuildSkillInfo(guildSkillIndex);
				// The guild skill level is fItemValue rounded and cast to int. If either the skill
				// or the level row is missing, the text from the steps above is kept.
				cGuildSkillLevelInfo guildSkillLevelInfo = cskillControl.GetGuildSkillLevelInfo(guildSkillIndex, (int)CDefine.ToHalfAdjust((double)stLiveItem.fItemValue, 2.0));
				if (guildSkillInfo != null && guildSkillLevelInfo != null)
				{
					// Lists one to three percentages, each only if every earlier value is also
					// positive. With iValue1 = 0 the label keeps the text set above.
					if (guildSkillLevelInfo.iValue1 > 0 && guildSkillLevelInfo.iValue2 > 0 && guildSkillLevelInfo.iValue3 > 0)
					{
						this.EditUILabelText("txt_liveitem_ex", this.SbString(new object[]
						{
							clanguageControl.GetText(guildSkillInfo.iCode2),
							guildSkillLevelInfo.iValue1,
							"%",
							", ",
							clanguageControl.GetText(guildSkillInfo.iCode3),
							guildSkillLevelInfo.iValue2,
							"%",
							", ",
							clanguageControl.GetText(guildSkillInfo.iCode4),
							guildSkillLevelInfo.iValue3,
							"%"
						}));
					}
					else if (guildSkillLevelInfo.iValue1 > 0 && guildSkillLevelInfo.iValue2 > 0)
					{
						this.EditUILabelText("txt_liveitem_ex", this.SbString(new object[]
						{
							clanguageControl.GetText(guildSkillInfo.iCode2),
							guildSkillLevelInfo.iValue1,
							"%",
							", ",
							clanguageControl.GetText(guildSkillInfo.iCode3),
							guildSkillLevelInfo.iValue2,
							"%"
						}));
					}
					else if (guildSkillLevelInfo.iValue1 > 0)
					{
						this.EditUILabelText("txt_liveitem_ex", this.SbString(new object[]
						{
							clanguageControl.GetText(guildSkillInfo.iCode2),
							guildSkillLevelInfo.iValue1,
							"%"
						}));
					}
				}
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				// Only the three base guild types look up the matching _user boost. For a _user
				// item stLiveItem2 stays null and the second row is not shown.
				stLiveItem stLiveItem2 = null;
				if (stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_normal)
				{
					stLiveItem2 = pUserInfo.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal_user, false);
				}
				else if (stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon)
				{
					stLiveItem2 = pUserInfo.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon_user, false);
				}
				else if (stLiveItem.eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate)
				{
					stLiveItem2 = pUserInfo.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate_user, false);
				}
				if (stLiveItem2 != null)
				{
					string arg2 = string.Empty;
					// The remaining time is derived once and cached on the boost object itself.
					// For example, iSecond 900 and 300 give 600. A difference of 0 is stored as 1
					// so the next press does not recompute it.
					if (stLiveItem2.iSaveSecond == 0)
					{
						stLiveItem2.iSaveSecond = stLiveItem2.iSecond - stLiveItem.iSecond;
						if (stLiveItem2.iSaveSecond == 0)
						{
							stLiveItem2.iSaveSecond = 1;
						}
					}
					int iSaveSecond = stLiveItem2.iSaveSecond;
					// Above 60 seconds the time shows as whole minutes through integer division,
					// so 125 gives 2. Exactly 60 falls to the seconds branch and shows as 60.
					if (iSaveSecond > 60)
					{
						arg2 = this.SbString(new object[]
						{
							Mathf.FloorToInt((float)(iSaveSecond / 60)),
							clanguageControl.GetText(10010733)
						});
					}
					else
					{
						arg2 = this.SbString(new object[]
						{
							iSaveSecond,
							clanguageControl.GetText(10010730)
						});
					}
					this.EditUILabelText("txt_liveitem_ex2", this.SbString(new object[]
					{
						clanguageControl.GetText(10009259),
						" ",
						arg2
					}));
					// Rebuilds the explanation from the second boost's own value. The switch
					// handles only the three _user types, which are the only ones GetBoostLiveItem
					// is asked for above.
					switch (stLiveItem2.eLiveType)
					{
					case stLiveItem.e_LiveType.guild_skill_normal_user:
						strExplain = this.SbString(new object[]
						{
							clanguageControl.GetText(32100513),
							" - ",
							clanguageControl.GetText(32100500),
							" ",
							clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem2.fItemValue, 2.0).ToString()))
						});
						break;
					case stLiveItem.e_LiveType.guild_skill_dungeon_user:
						strExplain = this.SbString(new object[]
						{
							clanguageControl.GetText(32100513),
							" - ",
							clanguageControl.GetText(10000153),
							" ",
							clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem2.fItemValue, 2.0).ToString()))
						});
						break;
					case stLiveItem.e_LiveType.guild_skill_hellgate_user:
						strExplain = this.SbString(new object[]
						{
							clanguageControl.GetText(32100513),
							" - ",
							clanguageControl.GetText(20000770),
							" ",
							clanguageControl.GetText(32100506).Replace("[value]", InsertComma(CDefine.ToHalfAdjust((double)stLiveItem2.fItemValue, 2.0).ToString()))
						});
						break;
					}
					this.EditUILabelText("txt_item_name_ex2", strExplain);
					// The second row reuses the icon name chosen for the pressed item, then
					// liveitem_set2 is activated to reveal it.
					this.EditUISprite("sprite_liveitem2", arg, null);
					this.ActiveUI("liveitem_set2", true, false);
				}
			}
		}
	}

	/// <summary>
	/// Release handler paired with EH_btn_press_liveitem. It closes the explanation popup by its
	/// instantiated name.
	/// </summary>
	public void EH_btn_release_liveitem()
	{
		this.RemovePopupUI("popup_liveitem_ex(Clone)", true);
	}

	/// <summary>
	/// Records the press moment per widget name in unscaled time, so pauses that change
	/// Time.timeScale do not distort durations. The first call creates the entry.
	/// </summary>
	public void SetUserPressedTime(string strUI)
	{
		if (!this.m_dicUserPressedTime.ContainsKey(strUI))
		{
			this.m_dicUserPressedTime.Add(strUI, 0f);
		}
		this.m_dicUserPressedTime[strUI] = Time.unscaledTime;
	}

	/// <summary>
	/// Unknown names give 0, the same value a fresh entry starts with.
	/// </summary>
	public float GetUserPressedTime(string strUI)
	{
		if (this.m_dicUserPressedTime.ContainsKey(strUI))
		{
			return this.m_dicUserPressedTime[strUI];
		}
		return 0f;
	}

	/// <summary>
	/// Returns the live dictionary, keyed by widget name and then by trigger, so callers can change
	/// it in place.
	/// </summary>
	public Dictionary<string, Dictionary<UIButtonMessage.Trigger, UIButtonMessage>> dicUIButtonMessage
	{
		get
		{
			return this.m_dicUIButtonMessage;
		}
	}

	public float GetRemovePopupUITime()
	{
		return this.m_fRemovePopupUITime;
	}

	public string strThisScene
	{
		get
		{
			return this.m_strThisScene;
		}
		set
		{
			this.m_strThisScene = value;
		}
	}

	/// <summary>
	/// Lays out strValue on the named label through a CMessageProcess and keeps the process in
	/// m_lstMessageProcess. A width of 0 means the full screen width, and bReset clears and forgets
	/// all processes created before.
	/// </summary>
	public CMessageProcess EditUILabelTextMessageProcess(string strUIName, string strValue, float fMaxWidth = 0f, byte btMaxLine = 1, bool bReset = false)
	{
		if (fMaxWidth == 0f)
		{
			fMaxWidth = (float)UnityEngine.Screen.width;
		}
		if (bReset)
		{
			for (int i = 0; i < this.m_lstMessageProcess.Count; i++)
			{
				this.m_lstMessageProcess[i].ClearMessage(true);
			}
			this.m_lstMessageProcess.Clear();
		}
		CMessageProcess cmessageProcess = new CMessageProcess();
		cmessageProcess.SetFontInterval(fMaxWidth, 20f, btMaxLine);
		cmessageProcess.pUILabel = (UILabel)this.GetUI(strUIName);
		// The label is emptied, pinned top-left and set to resize freely before the process starts
		// writing into it.
		cmessageProcess.pUILabel.text = string.Empty;
		cmessageProcess.pUILabel.pivot = UIWidget.Pivot.TopLeft;
		cmessageProcess.pUILabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		cmessageProcess.textParent = cmessageProcess.pUILabel.transform.parent;
		cmessageProcess.strText = strValue;
		cmessageProcess.iTextCount = 0;
		cmessageProcess.ResetMessageText(false);
		cmessageProcess.pMessageText = cmessageProcess.GetEmptyMessageText(null);
		cmessageProcess.btProgresLine = 1;
		cmessageProcess.btSystemProgresLine = 0;
		// With the update period at zero, the empty loop below drains UpdateMessage until it
		// returns false, so the message is complete before the method returns.
		cmessageProcess.pPeriodUpdate.iUpdatePeriod = 0;
		cmessageProcess.fMaxWidth = fMaxWidth;
		while (cmessageProcess.UpdateMessage())
		{
		}
		this.m_lstMessageProcess.Add(cmessageProcess);
		return cmessageProcess;
	}

	/// <summary>
	/// Sets raw text. Elsewhere in this partial, a missing widget makes this a silent no-op.
	/// </summary>
	public void EditUILabelText(string strUIName, string strValue)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UILabel).text = strValue;
	}

	/// <summary>
	/// Coroutine form that must be run with StartCoroutine. It waits fDelay in scaled time, then
	/// sets the text.
	/// </summary>
	public IEnumerator EditUILabelText(float fDelay, string strUIName, string strValue)
	{
		yield return new WaitForSeconds(fDelay);
		this.EditUILabelText(strUIName, strValue);
		yield break;
	}

	/// <summary>
	/// Stores the language code on the label even when the lookup returns nothing. An empty lookup
	/// leaves the existing text in place, and the language font is applied before the text is set.
	/// </summary>
	public void EditUILabelText(string strUIName, int iCodeString)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		UILabel uilabel = this.m_pComponent as UILabel;
		uilabel.languageCode = iCodeString;
		CLanguageControl clanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strText = clanguageControl.GetText(iCodeString);
		if (!string.IsNullOrEmpty(strText))
		{
			clanguageControl.SetLanFont(uilabel.bitmapFont);
			uilabel.text = strText;
		}
	}

	/// <summary>
	/// SetUI only checks the name here. The value is written through a fresh GetUI and
	/// GetComponent&lt;UIInput&gt; rather than m_pComponent.
	/// </summary>
	public void SetUIInputValue(string strUIName, string strValue)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		this.GetUI(strUIName).GetComponent<UIInput>().value = strValue;
	}

	/// <summary>
	/// Returns an empty string when the widget is missing, so callers cannot tell a missing widget
	/// from an empty input.
	/// </summary>
	public string GetUIInputValue(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return string.Empty;
		}
		return this.GetUI(strUIName).GetComponent<UIInput>().value;
	}

	public string GetUILabelText(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return string.Empty;
		}
		return (this.m_pComponent as UILabel).text;
	}

	public void SetUILabelFont(string strUIName, UIFont font)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UILabel).font = font;
	}

	public void SetUILabelGradientTop(string strUIName, Color color)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UILabel).gradientTop = color;
	}

	public void SetUILabelGradientBotton(string strUIName, Color color)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UILabel).gradientBottom = color;
	}

	public UIFont GetUILabelFont(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return null;
		}
		return (this.m_pComponent as UILabel).font;
	}

	public string GetLabelText(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return string.Empty;
		}
		return (this.m_pComponent as UILabel).text;
	}

	public float GetUILabelWidth(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 0f;
		}
		return (float)(this.m_pComponent as UILabel).width;
	}

	/// <summary>
	/// Returns the label's relative height. The fallback for a missing widget is 1, unlike the zero
	/// fallbacks of the neighbouring getters.
	/// </summary>
	public float GetUILabelY(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 1f;
		}
		return (this.m_pComponent as UILabel).relativeSize.y;
	}

	public float GetUILabelHeight(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 0f;
		}
		return (float)(this.m_pComponent as UILabel).height;
	}

	/// <summary>
	/// White is the neutral fallback colour when the widget is missing.
	/// </summary>
	public Color GetUISpriteColor(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return Color.white;
		}
		return (this.m_pComponent as UIWidget).color;
	}

	public void SetUISpriteColor(string strUIName, Color color)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UIWidget).color = color;
	}

	/// <summary>
	/// If pGameObject is given, the first UISprite on it or its children is used and strUIName is
	/// ignored. Otherwise the name is looked up as usual.
	/// </summary>
	public void SetUISpriteAlpha(string strUIName, float fAlpha, GameObject pGameObject = null)
	{
		if (pGameObject != null)
		{
			this.m_pComponent = pGameObject.GetComponentInChildren(typeof(UISprite));
		}
		else if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UIWidget).alpha = fAlpha;
	}

	/// <summary>
	/// Delayed form of SetUISpriteAlpha for StartCoroutine. The wait uses scaled time.
	/// </summary>
	public IEnumerator SetUISpriteAlpha(float fDelay, string strUIName, float fAlpha, GameObject pGameObject = null)
	{
		yield return new WaitForSeconds(fDelay);
		this.SetUISpriteAlpha(strUIName, fAlpha, pGameObject);
		yield break;
	}

	/// <summary>
	/// With bForce the toggle is set through valueForce, otherwise through the ordinary value
	/// setter.
	/// </summary>
	public void SetUICheckbox(string strUIName, bool bValue, bool bForce = false)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		if (bForce)
		{
			(this.m_pComponent as UIToggle).valueForce = bValue;
		}
		else
		{
			(this.m_pComponent as UIToggle).value = bValue;
		}
	}

	/// <summary>
	/// A missing widget reads as unchecked.
	/// </summary>
	public bool GetUICheckbox(string strUIName)
	{
		return this.SetUI(strUIName) && (this.m_pComponent as UIToggle).value;
	}

	public void SetUICheckboxTweenTime(string strUIName, float fValue)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
	}

	/// <summary>
	/// Non-NGUI components and missing widgets both report a size of zero.
	/// </summary>
	public Vector2 GetUIWidgetSize(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return Vector2.zero;
		}
		if (this.IsNGUIWidget(this.m_pComponent))
		{
			return (this.m_pComponent as UIWidget).localSize;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Floats are truncated to ints by the casts, so 120.7 by 40.2 becomes 120 by 40.
	/// </summary>
	public void SetUIWidgetSize(string strUIName, Vector2 v2Size)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		if (this.IsNGUIWidget(this.m_pComponent))
		{
			(this.m_pComponent as UIWidget).SetDimensions((int)v2Size.x, (int)v2Size.y);
		}
	}

	public void SetUIWidgetDepth(string strUIName, int iDepth)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		if (this.IsNGUIWidget(this.m_pComponent))
		{
			(this.m_pComponent as UIWidget).depth = iDepth;
		}
	}

	/// <summary>
	/// Looks the sprite name up in the atlas of the named sprite widget. The widget's current
	/// sprite is not changed.
	/// </summary>
	public UISpriteData GetUISpriteDataAtlas(string strUIName, string strName)
	{
		if (!this.SetUI(strUIName))
		{
			return null;
		}
		return (this.m_pComponent as UISprite).atlas.GetSprite(strName);
	}

	public void EditUISpriteAtlas(string strUIName, UIAtlas pAtlas)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UISprite).atlas = pAtlas;
	}

	/// <summary>
	/// Sets a sprite by name. When the current atlas is one of two split atlas families, it first
	/// switches to the family member that holds the sprite. A given pGameObject is searched only on
	/// itself, not its children.
	/// </summary>
	public void EditUISprite(string strUIName, string strName, GameObject pGameObject = null)
	{
		if (pGameObject != null)
		{
			this.m_pComponent = pGameObject.GetComponent(typeof(UISprite));
		}
		else if (!this.SetUI(strUIName))
		{
			return;
		}
		if ((this.m_pComponent as UISprite).atlas != null)
		{
			string[] strListAtlas = null;
			if ((this.m_pComponent as UISprite).atlas.name.Contains("popup_friend_cha_set"))
			{
				strListAtlas = CDefine.strListCharIconAtlas;
			}
			else if ((this.m_pComponent as UISprite).atlas.name.Contains("event_banner"))
			{
				strListAtlas = CDefine.strListEventBannerAtlas;
			}
			// Loads each listed atlas prefab in order and switches to the first one that contains
			// strName and has a different name from the current atlas. If none matches, the atlas
			// is left as it was.
			if (strListAtlas != null)
			{
				for (int i = 0; i < strListAtlas.Length; i++)
				{
					GameObject gameObject = ResourceSwitcher.Load("Prefabs/Atlas/" + strListAtlas[i], typeof(GameObject)) as GameObject;
					if (!(gameObject == null))
					{
						UIAtlas uiatlas = gameObject.GetComponent(typeof(UIAtlas)) as UIAtlas;
						if (!(uiatlas == null))
						{
							if (uiatlas.GetSprite(strName) != null)
							{
								if ((this.m_pComponent as UISprite).atlas.name != uiatlas.name)
								{
									(this.m_pComponent as UISprite).atlas = uiatlas;
									break;
								}
							}
						}
					}
				}
			}
		}
		(this.m_pComponent as UISprite).spriteName = strName;
	}

	public void EditUISpriteType(string strUIName, UIBasicSprite.Type type)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UISprite).type = type;
	}

	public void EditUISpriteFillDirection(string strUIName, UIBasicSprite.FillDirection direction)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UISprite).fillDirection = direction;
	}

	public void EditUISpriteInvert(string strUIName, bool bValue)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UISprite).invert = bValue;
	}

	public float GetUISpriteFillAmount(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 0f;
		}
		return (this.m_pComponent as UISprite).fillAmount;
	}

	public void EditUISpriteFillAmount(string strUIName, float fPercent)
	{
		if (!this.SetUI(strUIName))
		{
			return;
		}
		(this.m_pComponent as UISprite).fillAmount = fPercent;
	}

	public IEnumerator EditUISpriteFillAmount(float fDelay, string strUIName, float fPercent)
	{
		yield return new WaitForSeconds(fDelay);
		this.EditUISpriteFillAmount(strUIName, fPercent);
		yield break;
	}

	/// <summary>
	/// Width of the atlas texture, not of the widget; the same holds for the height below.
	/// </summary>
	public float GetUISpriteWidth(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 0f;
		}
		return (this.m_pComponent as UISprite).mainTexture.width;
	}

	public float GetUISpriteHeight(string strUIName)
	{
		if (!this.SetUI(strUIName))
		{
			return 0f;
		}
		return (this.m_pComponent as UISprite).mainTexture.height;
	}

	/// <summary>
	/// Places every particle system under strTarget, inactive ones included, iValue render-queue
	/// steps after the named widget's draw call. For example, queue 3000 with iValue 1 gives 3001.
	/// </summary>
	public IEnumerator SetParticleRenderQ(float fDelay, string strUIName, string strTarget, int iValue, int iCount = 0)
	{
		yield return new WaitForSeconds(fDelay);
		if (!this.SetUI(strUIName))
		{
			yield break;
		}
		if (!this.IsNGUIWidget(this.m_pComponent))
		{
			yield break;
		}
		// Each retry waits fDelay again. Attempts with iCount 0 to 10 check the draw call, and the
		// one started with 11 exits here, which bounds the retries.
		if (10 < iCount)
		{
			yield break;
		}
		// The widget may not have a draw call yet, because NGUI assigns draw calls during its own
		// update. This attempt is then rescheduled with a higher count.
		if ((this.m_pComponent as UIWidget).drawCall == null)
		{
			base.StartCoroutine(this.SetParticleRenderQ(fDelay, strUIName, strTarget, iValue, iCount + 1));
			yield break;
		}
		int irenderQueue = (this.m_pComponent as UIWidget).drawCall.renderQueue;
		ParticleSystem[] arrParticle = this.GetUI(strTarget).GetComponentsInChildren<ParticleSystem>(true);
		ParticleSystem p = null;
		for (int i = 0; i < arrParticle.Length; i++)
		{
			p = arrParticle[i];
			p.GetComponent<Renderer>().material.renderQueue = irenderQueue + iValue;
		}
		yield break;
	}
}
