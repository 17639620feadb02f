/*
 * Builds and refreshes the time-dungeon popup. Start creates the popup once, wires its close
 * button and its press-and-hold help button, then runs InitScroll; ResetDisplay can run InitScroll
 * again later. InitScroll keeps only the time-type boss maps whose zone number matches today's
 * server weekday. For each map it fills a grid element with boss HP, today's round count, lock and
 * new-reward marks, remaining tries and a solo marker. Elements are found by name plus grid
 * position and created only when missing, so later runs reuse them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public class CChildTimeDungeonUI : CChildUI {

	void OnDestroy(){
	}

	void Awake(){
	}

	public void Start(){
		// The popup is created only when its clone is not already present, so calling Start again
		// does not duplicate it.
		if(m_CUI.GetUI("demong_dungeon_hellgate_set(Clone)") == null){
			GameObject goPopupUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_hellgate_set"));
			m_CUI.AddDynamicUI(goPopupUI.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(goPopupUI.name, CChildUI.EChildID.timeDungeon);
		}
		m_CUI.EditButtonLinkScript("Btt_close_dungeon_hellgate_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_dungeon_hellgate_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// The help button works as press-and-hold: OnPress opens the help popup and OnRelease
		// closes it, and both pass the time map type as data.
		m_CUI.EditButtonLinkScript("hellgate_help_set", this, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("hellgate_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData("hellgate_help_set", stMapInfo.e_Type.time, UIButtonMessage.Trigger.OnPress);

		m_CUI.EditButtonLinkScript("hellgate_help_set", this, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("hellgate_help_set", "EH_btn_popup_help_close", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData("hellgate_help_set", stMapInfo.e_Type.time, UIButtonMessage.Trigger.OnRelease);

		StartCoroutine(InitScroll(0f));
	}

	public override bool Escape(){
		return false;
	}

	void Update () {

	}

	IEnumerator InitScroll(float fDelay){
		yield return new WaitForSeconds(fDelay);
		// Without the grid there is nowhere to place elements, so the coroutine ends here.
		if(m_CUI.GetUI("select_dungeon_hellgate_grid") == null) yield break;
		CUserInfo	cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCardControl cCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		//hellgate set popup
		GameObject goElementPrefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_hellgate");
		GameObject goElement = null;
		int iOpenIndex = 0;
		int i_LastSelectIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap(stMapInfo.e_Type.time);
		System.DateTime dtServer = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

		List<stMapInfo> lstTimeMapInfo = new List<stMapInfo>(cMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.boss, stMapInfo.e_Type.time));
		// Drops maps whose zone number is not today's weekday as DayOfWeek numbers it (Sunday 0 to
		// Saturday 6); index is stepped back after RemoveAt so the item that shifts into its place
		// is not skipped.
		for(int index= 0 ; index < lstTimeMapInfo.Count ; index++){
			stMapInfo map = lstTimeMapInfo[index];
			if(map.usZoneNo != (int)dtServer.DayOfWeek){
				lstTimeMapInfo.RemoveAt(index);
				index--;
			}else{

			}
		}
		for(int d = 0 ; d < lstTimeMapInfo.Count ; d++ ){
			stMapInfo map = lstTimeMapInfo[d];
			int i = d;
			// Elements are keyed by grid position i, so on a rerun the element already at that
			// position is reused and rewritten instead of a new one being created.
			if(m_CUI.GetUI("element_dungeon_hellgate(Clone)" + i) == null){
				goElement = (GameObject)GameObject.Instantiate(goElementPrefab);
				m_CUI.AddDynamicUI(goElement.transform, "select_dungeon_hellgate_grid", i.ToString());
			}
			bool bIsEnabled = true;
			if(map.iIndex == i_LastSelectIndex) iOpenIndex = d;
			m_CUI.SetUIButtonEnabled("Btt_dungeon_hellgate" + i, bIsEnabled, false);
			m_CUI.EditButtonLinkScript("Btt_dungeon_hellgate" + i, m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_dungeon_hellgate" + i, "EH_btn_PopChallengeReady", UIButtonMessage.Trigger.OnClick);
			// The map index becomes the click data passed to m_CUI's EH_btn_PopChallengeReady
			// handler.
			m_CUI.SetUIData("Btt_dungeon_hellgate" + i, map.iIndex, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditUISprite("image_select_Boss_cha", map.lstMonsterBoss[0], null);
			m_CUI.EditUILabelText("Label_boss_name", map.iCodeName);
			m_CUI.EditUILabelText("Label_bass_name" + i, map.iCodeArea);
			m_CUI.SetColor ("Label_bass_name" + i, cAdvanceControl.GetMasteryColor((byte)map.usMapNo), false);
			m_CUI.EditUILabelText("Label_hellgate_day" + i, map.iCodeContinent);
			
			// These defaults show a full bar, a living boss and zero time progress when no monster
			// data is stored for the map.
			float dUnitHP = 1;
			bool bIsDied = false;
			int iTime = 0;
			string sNo =  stMapInfo.e_Type.time.ToString() + map.usMapNo; //sNo = "time" + 1;
			List<stDropSet> lstNo = cItemControl.GetDungeonDropSet(sNo);
			lstNo.Sort(CChildPvpMatchUI.SortByOrderDescReward);
			// usMapNo is used as a 1-based position in lstDungeonTimeInfo. Only the first
			// boss-grade monster counts: dUnitHP is used as its remaining HP fraction and iTime as
			// the rounded percent taken off. For example, 0.3 remaining gives a 30% label below
			// and an iTime of 70.
			if(cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon.Count != 0){
				for(int nno = 0 ; nno < cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon.Count ; nno++){
					stCardInfo CInfo = cCardControl.GetCardInfo(cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon[nno].iIndex);
					if(CInfo.eGrade == stCardInfo.e_Grade.boss){
						dUnitHP = CDefine.CalPercent(CInfo.biHP * 100, cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon[nno].biHP);
						bIsDied = cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon[nno].bDied;
						iTime = (int)CDefine.ToHalfAdjust((1.0f-CDefine.CalPercent(CInfo.biHP * 100, cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].lstMon[nno].biHP)) * 100.0f, 0);
						break;
					}
				}
			}
			
			bool bIsNew = false;
			// Scans drop sets in their sorted order. For time maps, a condition of 100 requires
			// the boss to be dead, and any other condition is compared with iTime. A met condition
			// whose reward is unclaimed sets the new mark, claimed rewards are skipped, and the
			// first unmet condition ends the scan.
			for(int da = 0 ; da < lstNo.Count ; da++){
				stDropSet dropset = lstNo[da];
				if(map.eType == stMapInfo.e_Type.challenge && dropset.iCondition <= cUserInfo.iTotalPointChallenge || 
				   map.eType == stMapInfo.e_Type.illusion && dropset.iCondition <= cUserInfo.iTotalPointIllusion ||
				   map.eType == stMapInfo.e_Type.boss && dropset.iCondition <= cUserInfo.iTotalPointBoss ||
				   map.eType == stMapInfo.e_Type.pvp && dropset.iCondition <= cUserInfo.pPVPInfo.iPoint ||
				   map.eType == stMapInfo.e_Type.time && dropset.iCondition != 100 && dropset.iCondition <= iTime ||
				   map.eType == stMapInfo.e_Type.time && dropset.iCondition == 100 && bIsDied)
				{
					if(cUserInfo.GetDungeonReward(sNo, dropset.iIndex) == false){
						bIsNew = true;
					}else{
						continue;
					}
				}else{
					break;
				}
			}
			
			m_CUI.EditUILabelText("Label_bass_count" + i, cLanguageControl.GetText(30900015).Replace("[value]", cUserInfo.lstDungeonTimeInfo[map.usMapNo -1].iTodayRound.ToString()));
			m_CUI.ActiveUI("new_mark_boss_cha" + i, bIsNew, false);
			// The lock shows when a nonzero rank limit is above the hunter rank, or when the
			// player owns fewer characters than the map requires.
			m_CUI.ActiveUI("bass_level_lock" + i, (map.sLimitRank != 0 && cUserInfo.sHunterRank < map.sLimitRank) ||  cUserInfo.lstCharacter.Count < map.btLimitPlayer, false);
			
			m_CUI.EditUISpriteFillAmount("uisprite_boss_hp_bar" + i, dUnitHP);
			m_CUI.EditUILabelText("Label_bass_per" + i, m_CUI.SbString((CDefine.ToHalfAdjust(dUnitHP * 100.0f ,0)).ToString(), "%"));

			// Both try labels show only for maps with a nonzero try count.
			m_CUI.ActiveUI("txt_limit_num_hell", (map.btTryCount == 0) == false, false);
			if(map.eType == stMapInfo.e_Type.time){
				
				m_CUI.EditUILabelText("txt_limit_num_hell", 20001583);
			}else{
				m_CUI.EditUILabelText("txt_limit_num_hell", 10000197);
			}
			
			m_CUI.ActiveUI("txt_Clear_nm_hell", (map.btTryCount == 0) == false, false);
			int iStoreTry = cUserInfo.GetItemCount(410010); // 입장권 갯수
			
			int iMapIndex = map.iIndex;
			// Hard maps count tries per map. Other maps add owned ticket items to the allowance
			// and subtract the tries already used for the type; for example, 3 tries plus 2
			// tickets with 1 used gives "4/5". When nothing remains, the background tween is
			// turned off.
			if(map.eType == stMapInfo.e_Type.hard){
				m_CUI.EditUILabelText("txt_Clear_nm_hell", m_CUI.SbString(((map.btTryCount) - cMapControl.GetDayTryCount(iMapIndex)).ToString(), "/" , (map.btTryCount).ToString()));
			}else{
				int iTempCount = (iStoreTry + map.btTryCount) - cMapControl.GetDayTypeTryCount(map.eType);
				m_CUI.EditUILabelText("txt_Clear_nm_hell", m_CUI.SbString(iTempCount.ToString(), "/" , (map.btTryCount + iStoreTry).ToString()));
				if(iTempCount == 0){
					m_CUI.SetTweenerEnable("Background2_select_hellgate", false, true);
				}
			}
			
			// Walks consecutive map indices starting at this map while the type and zone stay the
			// same, and marks the element if any of them allows solo play. The walk ends at the
			// first map of another type or zone.
			bool bCheckSolo = false;
			int i2 = 0; 
			while(bCheckSolo == false){
				stMapInfo tMap = cMapControl.GetMapInfo(map.iIndex + i2);
				if(tMap.eType != map.eType){
					break;
				}else{
					if(tMap.usZoneNo != map.usZoneNo){
						break;
					}else{
						if(cMapControl.CheckSoloPlay(tMap.iIndex) == true){
							bCheckSolo = true;
						}
					}
				}
				i2++;
			}
			
			m_CUI.ActiveUI("image_target_check" + i, bCheckSolo, false);
			
			
			// The render order for this element's sprite and aura particle is set after a 0.1
			// second delay.
			StartCoroutine(m_CUI.SetParticleRenderQ(0.1f, m_CUI.SbString("sprite_hellgate", i) , m_CUI.SbString("fireaura", i) , -1 , 0));
		}
		// Once every element is filled, the grid is repositioned and the scroll view is forced
		// back within its bounds.
		m_CUI.SetUIGridRepositionNow("select_dungeon_hellgate_grid", true);
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_hellgate_Panel", 0));
	}

	void EH_btn_popup_help(object data){
		
		// The help clone gets the "_help" suffix, and the close handler removes it by the same
		// composed name, so the two names must stay in step.
		string sub = "_help";
		if(m_CUI.GetUI( m_CUI.SbString("demong_hellgate_help_set(Clone)", sub)) == null){
			GameObject goPopupUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_hellgate_help_set"));
			m_CUI.AddDynamicUI(goPopupUI.transform, "Anchor", sub);
			m_CUI.AddPopupUI(goPopupUI.name, CChildUI.EChildID.none);
		}
	}
	void EH_btn_popup_help_close(object data){
		m_CUI.RemovePopupUI("demong_hellgate_help_set(Clone)"+"_help" , true);
	}

	/// <summary>
	/// Rebuilds the list with no delay; existing elements are reused and their data rewritten.
	/// </summary>
	public void ResetDisplay(){
		StartCoroutine(InitScroll(0));
	}
}
