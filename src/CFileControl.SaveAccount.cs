/*
 * Saves the account's login data, option settings and various UI state as encrypted XML in
 * account.lkt under the Android file path. Values come from the option control, the current user
 * info, the global UI singleton and the server selection manager. All of them are stored as
 * attributes on a single save element inside login. Three dictionaries follow as sibling sections
 * under root: special alarms, pack checks and package ads day keys. The finished XML text is
 * converted to bytes and passed to CEncryptor, so the file can only be read back through the
 * matching decryption.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;

public partial class CFileControl {

	/// <summary>
	/// A new document is built on every call, so each save replaces the whole previous file, and
	/// any value not written below is gone from it.
	/// </summary>
	public void SaveAccount(){
		XmlDocument doc = new XmlDocument();
		// The declaration is appended before root, so it stays the first node of the output.
		XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
		doc.AppendChild(decl);
		XmlElement root = doc.CreateElement("root");
		XmlElement el;
		XmlElement loginEl;

		// Both controls are looked up by ID on the client singleton and cast; the cast throws
		// InvalidCastException if the registered control has another type.
		COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

		// <login>
		loginEl = doc.CreateElement("login");
		// <save> option ...
		el = doc.CreateElement("save");

        CUserInfo uInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Booleans from the user info and global UI are written as "1"/"0". Booleans from the
		// option control use bool.ToString and give "True"/"False", so a reader must expect the
		// form used by each attribute.
		el.SetAttribute("bFlagOpening", uInfo.bFlagOpening ? "1" : "0");
		// float.ToString uses the current culture, so the decimal separator in the file follows
		// the device locale.
		el.SetAttribute("fLocalPlayTime", CSingleton<CGlobalUI>.Instance.fLocalPlayTime.ToString());
		el.SetAttribute("LoginID", m_strUserID);
		// Enums are cast to byte before ToString, so the number is stored rather than the enum
		// name; a member with value 3 is written as "3".
		el.SetAttribute("LoginType", ((byte)m_eLoginType).ToString());
		el.SetAttribute("iServerIndex", CSingletonMono<SelectServerManager>.newInstance.iServerIndex.ToString());
		el.SetAttribute("AccountTerm", optionControl.bAccountTerm.ToString());
		el.SetAttribute("DefaultLanguage", optionControl.bDefaultLanguage.ToString());
		el.SetAttribute("bShowAttentionPanel", optionControl.bShowAttentionPanel.ToString());
		el.SetAttribute("bGameSpeed", optionControl.bGameSpeed.ToString());
		el.SetAttribute("bSortCharHave", optionControl.bSortCharHave.ToString());
		el.SetAttribute("bSortCharPower", optionControl.bSortCharPower.ToString());
		el.SetAttribute("bSortPetPower", optionControl.bSortPetPower.ToString());
		el.SetAttribute("bSortArtifactLevel", optionControl.bSortArtifactLevel.ToString());
		el.SetAttribute("bSortAdsAlarm", optionControl.bSortAdsAlarm.ToString());
		el.SetAttribute("bSortAdsSpeed", optionControl.bSortAdsSpeed.ToString());

        // 먼지털이 체크
        el.SetAttribute("bAutoDungeon", optionControl.bAutoDungeon.ToString());
        el.SetAttribute("bAutoArena", optionControl.bAutoArena.ToString());
        el.SetAttribute("bAutoChaos", optionControl.bAutoChaos.ToString());
        el.SetAttribute("bAutoHellGate", optionControl.bAutoHellGate.ToString());
        el.SetAttribute("bAutoGuildRaid", optionControl.bAutoGuildRaid.ToString());
        el.SetAttribute("bAutoGuildCoop", optionControl.bAutoGuildCoop.ToString());
        // 길드전 상단UI에 내길드/상대길드/토글
        el.SetAttribute("bGuildWarMy", optionControl.bGuildWarMy.ToString());
        el.SetAttribute("bGuildWarEnemy", optionControl.bGuildWarEnemy.ToString());
        el.SetAttribute("bGuildWarToggle", optionControl.bGuildWarToggle.ToString());
        el.SetAttribute("bTodayMail", optionControl.bTodayMail.ToString());
        el.SetAttribute("bCheckLevelUpPack", optionControl.bCheckLevelUpPack.ToString());

		// The language is kept twice: as the numeric enum here and as a code string on the next
		// line.
		el.SetAttribute("language", ((byte)optionControl.eLang).ToString());
		// ToString on a string returns that same string; a null code throws NullReferenceException
		// here, and no file is written.
		el.SetAttribute("language_code", optionControl.strLanguageCode.ToString());
		el.SetAttribute("graphic", ((byte)optionControl.eGraphic).ToString());
		el.SetAttribute("bgm", ((byte)optionControl.eSound).ToString());
		el.SetAttribute("fsx", ((byte)optionControl.eFx).ToString());
		el.SetAttribute("event", ((byte)optionControl.eAlaram).ToString());
		el.SetAttribute("control", ((byte)optionControl.eControl).ToString());
		el.SetAttribute("eVibrate", ((byte)optionControl.eVibrate).ToString());
		el.SetAttribute("eText", ((byte)optionControl.eText).ToString());
		el.SetAttribute("eCameraShake", ((byte)optionControl.eCameraShake).ToString());
		el.SetAttribute("eSelectVideoAds", ((byte)optionControl.eSelectVideoAds).ToString());
		el.SetAttribute("eArenaRank", ((byte)optionControl.eArenaRank).ToString());
        el.SetAttribute("ePvpRankWeek", ((byte)optionControl.ePvpRankWeek).ToString());
        el.SetAttribute("eRankWorld", ((byte)optionControl.eRankWorld).ToString());
        el.SetAttribute("eRankWeek", ((byte)optionControl.eRankWeek).ToString());
        el.SetAttribute("eRankType", ((byte)optionControl.eRankType).ToString());
		el.SetAttribute("eTimeAttack", ((byte)optionControl.eTimeAttack).ToString());
		el.SetAttribute("eTeamPower", ((byte)optionControl.eTeamPower).ToString());
		el.SetAttribute("eHellGate", ((byte)optionControl.eHellGate).ToString());
		el.SetAttribute("eHellClear", ((byte)optionControl.eHellClear).ToString());
		el.SetAttribute("eCoopRank", ((byte)optionControl.eCoopRank).ToString());
		el.SetAttribute("bOnAlarmGoogle", CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle ? "1" : "0");
		el.SetAttribute("bOnAlarmAchieve", CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve ? "1" : "0");
		el.SetAttribute("bOnAlarmLeaderBoard", CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard ? "1" : "0");
		el.SetAttribute("bFirstLoginGoogle", CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle ? "1" : "0");
		el.SetAttribute("iSpecialAlarmKey", CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey.ToString());
        
		el.SetAttribute("iSelectMainUICharacter", CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter.ToString());
		el.SetAttribute("iSelectMainUIPet", CSingleton<CGlobalUI>.Instance.iSelectMainUIPet.ToString());
		el.SetAttribute("eSkillMenu", ((byte)CSingleton<CGlobalUI>.Instance.eSkillMenu).ToString());
        el.SetAttribute("eAzitSkillMenu", ((byte)CSingleton<CGlobalUI>.Instance.eAzitSkillMenu).ToString());
		// As with the language code, a null value stops the save with NullReferenceException
		// before anything reaches disk.
		el.SetAttribute("m_strGoSubMenu", CSingleton<CGlobalUI>.Instance.m_strGoSubMenu.ToString());
		el.SetAttribute("eShopTab", ((byte)CSingleton<CGlobalUI>.Instance.eShopTab).ToString());
		el.SetAttribute("fshop_package_30day_set_panelX", CSingleton<CGlobalUI>.Instance.fshop_package_30day_set_panelX.ToString());
		el.SetAttribute("fselect_guild_raid_boss_PanelX", CSingleton<CGlobalUI>.Instance.fselect_guild_raid_boss_PanelX.ToString());
		el.SetAttribute("fselect_worldcup_PanelX", CSingleton<CGlobalUI>.Instance.fselect_worldcup_PanelX.ToString());
		el.SetAttribute("fselect_guild_skill_PanelX", CSingleton<CGlobalUI>.Instance.fselect_guild_skill_PanelX.ToString());
        el.SetAttribute("fguild_shop_set_panelX", CSingleton<CGlobalUI>.Instance.fguild_shop_set_panelX.ToString());
        el.SetAttribute("fselect_murai_tab_PanelY", CSingleton<CGlobalUI>.Instance.fselect_murai_tab_PanelY.ToString());
        // The attribute name drops the Y suffix of the field it stores, so a reader must look it
        // up by this name. The next two attributes follow the same pattern.
        el.SetAttribute("fselect_fury_start_stage", CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY.ToString());        
        el.SetAttribute("fselect_azit_lv_limit", CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY.ToString());
        el.SetAttribute("fselect_hunter_lv_limit", CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY.ToString());
        el.SetAttribute("fselect_team_stage1Y", CSingleton<CGlobalUI>.Instance.fselect_team_stage1Y.ToString());
        el.SetAttribute("fselect_team_stage2Y", CSingleton<CGlobalUI>.Instance.fselect_team_stage2Y.ToString());
        el.SetAttribute("fselect_team_stage3Y", CSingleton<CGlobalUI>.Instance.fselect_team_stage3Y.ToString());
		el.SetAttribute("iSelectComic", CSingleton<CGlobalUI>.Instance.iSelectComic.ToString());
        el.SetAttribute("btSelectGuildTeamSlot", CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot.ToString());
        el.SetAttribute("eGuildSkillHelpTab", ((byte)CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab).ToString());
        el.SetAttribute("iGuildSkillContributeLevel", CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel.ToString());
		el.SetAttribute("bTimeItemArrow", CSingleton<CGlobalUI>.Instance.bTimeItemArrow ? "1" : "0");        
		el.SetAttribute("bChatWindowOpen", CSingleton<CGlobalUI>.Instance.bChatWindowOpen ? "1" : "0");
        
        // The save element goes inside login, which then goes under root; loginEl is reused below
        // as the container for each later section.
        loginEl.AppendChild(el);
		root.AppendChild(loginEl);

		loginEl = doc.CreateElement("event");
		// Each key becomes one special element holding its index and a 1/0 alarm flag. An empty
		// dictionary still writes an empty event element, so the section is present in every file.
		foreach(int key in CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Keys) {
			el = doc.CreateElement("special");
			el.SetAttribute("index", key.ToString());
			el.SetAttribute("alarm", CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[key] ? "1" : "0");
			loginEl.AppendChild(el);
		}
		root.AppendChild(loginEl);

		loginEl = doc.CreateElement("packCheck");
		// Same pattern as the event section: one check element per shop index, holding a 1/0 flag.
		foreach(int key in optionControl.dicPackCheck.Keys) {
			el = doc.CreateElement("check");
			el.SetAttribute("iShopIndex", key.ToString());
			el.SetAttribute("bCheck", optionControl.dicPackCheck[key] ? "1" : "0");
			loginEl.AppendChild(el);
		}
		root.AppendChild(loginEl);

		loginEl = doc.CreateElement("dicPackageAdsDayKey");
		// Each entry stores an item number together with its key value, written through that
		// value's own ToString.
		foreach(int key in CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.Keys) {
			el = doc.CreateElement("item");
			el.SetAttribute("iItem", key.ToString());
			el.SetAttribute("iKey", CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[key].ToString());
			loginEl.AppendChild(el);
		}
		root.AppendChild(loginEl);
        
		// Root is attached only after all sections are filled, which makes it the document element
		// that follows the declaration.
		doc.AppendChild(root);
		
		// The file name is fixed, so each save overwrites the same file in that folder.
		string saveAndroidPath = m_strAndroidFilePath + "/account.lkt";
		
		// OuterXml serializes the whole document, declaration included, into one string before the
		// byte conversion.
		byte[] pTempBuf = Encoding.Default.GetBytes(doc.OuterXml);
        // The third argument combines a fixed prefix with the file name, here account.lkt, so
        // reading the file back needs that same name.
        CEncryptor.EncryptByteToFile(pTempBuf, saveAndroidPath, "calmetro" + Path.GetFileName(saveAndroidPath));
		
		// The document's nodes are cleared once the bytes have been handed off; nothing else in
		// this method keeps a reference to them.
		doc.RemoveAll();
		doc = null;
	}
}
