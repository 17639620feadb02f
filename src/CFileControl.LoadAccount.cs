/*
 * Loads the encrypted account settings file into the running client and keeps the numbered save
 * files on disk in order. LoadAccount decrypts the file, parses it as XML and copies each known
 * attribute into the user info, the option control, the map control and the global UI singletons.
 * If the file is missing or cannot be decrypted or parsed, it writes a fresh one with SaveAccount
 * instead. GetFileList collects files whose names match a prefix into m_lstFilePath, sorted by the
 * number in each name, and DeleteFile uses that list to remove old entries. ChangeServerProcess
 * resets the user state and then reloads the account and the save data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

public partial class CFileControl
{
	#region SaveData			
	//유저 계정
	public void LoadAccount()
	{
		// The document is filled from the decrypted bytes and cleared at the end of the method,
		// once every value has been copied out.
		XmlDocument xxx = new XmlDocument();	
		string strFileName = "account.lkt";
		
		// The path is built with a plain "/" separator, so m_strAndroidFilePath is expected to
		// have no trailing separator.
		string strFile = m_strAndroidFilePath + "/" + strFileName;
		
		//없으면 신규로 만든다.
		if( File.Exists(strFile) == false ){
			// A first run has no account file, so the current in-memory settings are written out
			// as the new file and nothing is read.
			SaveAccount();
			return;	
		}
		
		// Only decryption and XML parsing are guarded here; a value that fails to parse further
		// down is not caught and ends the method early.
		try
		{
			// The decryption key is a fixed prefix joined to the file name, so renaming
			// strFileName changes the key and makes existing files unreadable.
			Stream stream = new MemoryStream( CEncryptor.DecryptFileToByte(strFile, "calmetro"+Path.GetFileName(strFileName)) );	
			xxx.Load(stream);	//파일로 부터 읽어옴.
		}catch( System.SystemException ){
			// A corrupt or undecryptable file is overwritten with the current in-memory settings
			// rather than reported.
			SaveAccount ();
			return;
		}
		
		SelectServerManager select = CSingletonMono<SelectServerManager>.newInstance;
		// The server index starts at 1 and is only replaced if a login element carries a non-empty
		// iServerIndex attribute.
		select.iServerIndex = 1;
		string strAttribute = string.Empty;
		XmlElement xetParent = xxx.DocumentElement;
		XmlNodeList xeChildren = xetParent.ChildNodes;
		XmlAttributeCollection xac;
		CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
		COptionControl op = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		CMapControl map = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				
		// Only the root's direct children are switched on by element name; unknown names are
		// skipped, and several elements with the same name are each processed in file order.
		for(int i=0;i<xeChildren.Count;i++)
		{
			switch(xeChildren[i].Name)
			{
			case "login":
				XmlNodeList xeChildren2 = xeChildren[i].ChildNodes;	
				for(int k=0;k<xeChildren2.Count;k++)
				{
					// Every child of a login element is read the same way, so if several children
					// exist, later ones overwrite values set by earlier ones.
					xac = xeChildren2[k].Attributes;
					
					// The attribute name for the opening flag is set only while the flag is still
					// false; otherwise strAttribute keeps whatever name it held before this check.
					if(user.bFlagOpening == false)
					{
						strAttribute = "bFlagOpening";
					}
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						// Byte-encoded flags count as true only when the value is exactly 1, so
						// "1" gives true while "0" or "2" give false, and a non-numeric value
						// throws.
						user.bFlagOpening = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					
					float fLocalPlayTime = 0;
					strAttribute = "fLocalPlayTime";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						fLocalPlayTime = float.Parse(xac[strAttribute].Value);
					}
					// The play time is never lowered by loading: the larger of the value in memory
					// and the value in the file is kept, so 120 in memory and 90 in the file
					// leaves 120.
					if(CSingleton<CGlobalUI>.Instance.fLocalPlayTime<fLocalPlayTime)
						CSingleton<CGlobalUI>.Instance.fLocalPlayTime = fLocalPlayTime;
					strAttribute = "LoginID";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						m_strUserID = xac[strAttribute].Value;
					}
					strAttribute = "LoginType";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){						
						m_eLoginType = (e_LoginType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "iServerIndex";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						select.iServerIndex = int.Parse(xac[strAttribute].Value);
					}
					strAttribute = "AccountTerm";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						// Boolean options use bool.Parse, which accepts only "True" or "False" in
						// any letter case, unlike the byte flags stored as 0 or 1.
						op.bAccountTerm = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "DefaultLanguage";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bDefaultLanguage = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bShowAttentionPanel";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bShowAttentionPanel = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bGameSpeed";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bGameSpeed = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortCharHave";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortCharHave = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortCharPower";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortCharPower = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortPetPower";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortPetPower = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortArtifactLevel";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortArtifactLevel = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortAdsAlarm";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortAdsAlarm = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bSortAdsSpeed";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bSortAdsSpeed = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoDungeon";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoDungeon = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoArena";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoArena = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoChaos";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoChaos = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoHellGate";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoHellGate = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoGuildRaid";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoGuildRaid = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bAutoGuildCoop";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bAutoGuildCoop = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bGuildWarMy";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bGuildWarMy = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bGuildWarEnemy";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bGuildWarEnemy = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bGuildWarToggle";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bGuildWarToggle = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bTodayMail";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bTodayMail = bool.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bCheckLevelUpPack";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.bCheckLevelUpPack = bool.Parse(xac[strAttribute].Value);
					}				
					
					strAttribute = "language";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						// Enum settings are stored as byte numbers and cast directly, with no
						// check that the number matches a defined member.
						op.eLang = (COptionControl.E_LANG)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "language_code";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.strLanguageCode = xac[strAttribute].Value;
					}
					strAttribute = "graphic";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eGraphic = (COptionControl.E_GRAPHIC)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bgm";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eSound = (COptionControl.E_SOUND)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fsx";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eFx = (COptionControl.E_FX)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "event";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eAlaram = (COptionControl.E_ALARM)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "control";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eControl = (COptionControl.E_CONTROL)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eVibrate";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eVibrate = (COptionControl.E_VIBRATE)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eText";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eText = (COptionControl.E_TEXT)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eCameraShake";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eCameraShake = (COptionControl.E_CAMERA_SHAKE)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eSelectVideoAds";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eSelectVideoAds = (COptionControl.e_SelectVideoAds)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eArenaRank";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eArenaRank = (e_ArenaRank)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "ePvpRankWeek";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.ePvpRankWeek = (COptionControl.e_PvpRankWeek)byte.Parse(xac[strAttribute].Value);
					}					
					strAttribute = "eRankWorld";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eRankWorld = (COptionControl.e_RankWorld)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eRankWeek";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eRankWeek = (COptionControl.e_RankWeek)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eRankType";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eRankType = (COptionControl.e_RankType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eTimeAttack";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						// eTimeAttack, eTeamPower, eHellGate and eHellClear are all cast to the
						// same e_RankType enum as eRankType.
						op.eTimeAttack = (COptionControl.e_RankType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eTeamPower";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eTeamPower = (COptionControl.e_RankType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eHellGate";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eHellGate = (COptionControl.e_RankType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eHellClear";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eHellClear = (COptionControl.e_RankType)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eCoopRank";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						op.eCoopRank = (COptionControl.e_CoopRank)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bOnAlarmGoogle";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}					
					strAttribute = "bOnAlarmAchieve";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					strAttribute = "bOnAlarmLeaderBoard";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}

					strAttribute = "bFirstLoginGoogle";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bFirstLoginGoogle = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					
					strAttribute = "iSpecialAlarmKey";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey = int.Parse(xac[strAttribute].Value);
					}
					strAttribute = "iSelectMainUICharacter";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = int.Parse(xac[strAttribute].Value);
					}
					strAttribute = "iSelectMainUIPet";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.iSelectMainUIPet = int.Parse(xac[strAttribute].Value);
					}					
					strAttribute = "eSkillMenu";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.eSkillMenu = (CChildCharacterUI.e_SkillMenu)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "eAzitSkillMenu";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.eAzitSkillMenu = (CChildCharacterUI.e_SkillMenu)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "m_strGoSubMenu";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = xac[strAttribute].Value;
					}
					strAttribute = "eShopTab";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.eShopTab = (CGlobalUI.e_ShopTab)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fshop_package_30day_set_panelX";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fshop_package_30day_set_panelX = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_guild_raid_boss_PanelX";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_guild_raid_boss_PanelX = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_worldcup_PanelX";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_worldcup_PanelX = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_guild_skill_PanelX";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_guild_skill_PanelX = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fguild_shop_set_panelX";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fguild_shop_set_panelX = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_murai_tab_PanelY";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_murai_tab_PanelY = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_fury_start_stage";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						// The attribute name here lacks the trailing Y that the target field has;
						// the same holds for the two lookups below.
						CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_azit_lv_limit";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_hunter_lv_limit";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_team_stage1Y";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_team_stage1Y = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "fselect_team_stage2Y";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_team_stage2Y = float.Parse(xac[strAttribute].Value);
					}					
					strAttribute = "fselect_team_stage3Y";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.fselect_team_stage3Y = float.Parse(xac[strAttribute].Value);
					}
					strAttribute = "iSelectComic";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.iSelectComic = int.Parse(xac[strAttribute].Value);
					}
					strAttribute = "btSelectGuildTeamSlot";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot = byte.Parse(xac[strAttribute].Value);
					}
					
					strAttribute = "eGuildSkillHelpTab";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = (CGlobalUI.e_GuildSkillHelpTab)byte.Parse(xac[strAttribute].Value);
					}
					strAttribute = "iGuildSkillContributeLevel";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel = int.Parse(xac[strAttribute].Value);
					}
					strAttribute = "bTimeItemArrow";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bTimeItemArrow = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					strAttribute = "bChatWindowOpen";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						CSingleton<CGlobalUI>.Instance.bChatWindowOpen = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
				}
			break;		
			case "event":
				XmlNodeList xeChildren3 = xeChildren[i].ChildNodes;
				// iIdx and bOn are declared outside the loop, so a child that lacks an index or
				// alarm attribute reuses the previous child's value.
				int iIdx = 0;
				bool bOn = false;
				xac = null;
				for(int k=0;k<xeChildren3.Count;k++)
				{
					xac = xeChildren3[k].Attributes;
					strAttribute = "index";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty ){
						iIdx = int.Parse(xac[strAttribute].Value);
					}					
					
					strAttribute = "alarm";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						bOn = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					// Only the first entry seen for an index is kept. A later duplicate, or an
					// index already present in memory, leaves the existing alarm state unchanged.
					if(!CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(iIdx))
					{
						CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Add(iIdx,bOn);							
					}						
				}								
			break;
			case "packCheck":
				XmlNodeList xeChildren5 = xeChildren[i].ChildNodes;
				xac = null;
				for(int k=0;k<xeChildren5.Count;k++)
				{
					xac = xeChildren5[k].Attributes;
					// Unlike the event section, these values are reset for each child, so a
					// missing attribute falls back to 0 or false.
					int iShopIndex = 0;
					bool bCheck = false;
					strAttribute = "iShopIndex";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						iShopIndex = int.Parse(xac[strAttribute].Value);
					}					
					strAttribute = "bCheck";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						bCheck = byte.Parse(xac[strAttribute].Value) == 1 ? true : false;
					}
					
					// A missing, zero or negative shop index is ignored, so entries need a
					// positive iShopIndex to take effect.
					if(iShopIndex > 0)
					{
						op.SetPackCheck(iShopIndex, bCheck);						
					}						
				}								
			break;
			case "selectMapGuildRaid":
				XmlNodeList xeChildren6 = xeChildren[i].ChildNodes;
				xac = null;
				// Guild raid map selections are read from the file only while the flag is false;
				// setting it afterwards makes later calls to LoadAccount skip this section.
				if(!user.bChangeGuildRaidFile)
				{
				for(int k=0;k<xeChildren6.Count;k++)
				{
					xac = xeChildren6[k].Attributes;
					ushort usZoneNo = 0;
						int iMapIndex = 0;
					strAttribute = "usZoneNo";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						usZoneNo = ushort.Parse(xac[strAttribute].Value);
					}									
					strAttribute = "iMapIndex";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						iMapIndex = int.Parse(xac[strAttribute].Value);
					}					
					
						// Only positive map indices are applied; a zero zone number is still
						// passed through when the map index is valid.
						if(iMapIndex > 0)
						{
							map.SetSelectMapGuildRaid(usZoneNo, iMapIndex);
						}						
				}
					user.bChangeGuildRaidFile = true;
				}
			break;
			case "dicPackageAdsDayKey":
				XmlNodeList xeChildren7 = xeChildren[i].ChildNodes;
				xac = null;
				for(int k=0;k<xeChildren7.Count;k++)
				{
					xac = xeChildren7[k].Attributes;
					int iItem = 0;
					int iKey = 0;
					strAttribute = "iItem";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						iItem = int.Parse(xac[strAttribute].Value);
					}					
					strAttribute = "iKey";
					if( xac[strAttribute]!=null && xac[strAttribute].Value!=string.Empty )
					{
						iKey = int.Parse(xac[strAttribute].Value);
						
					}
					
					if(iItem > 0)
					{
						// The key is added with 0 first and then assigned, so for duplicate items
						// the last child in the file wins.
						if(!CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iItem))
							CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.Add(iItem, 0);
						
						CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[iItem] = iKey;
					}						
				}								
			break;
			}
		}
		
		//버전 업데이트에 따른 40개월정액제 추가 이후 생긴 유저들은 먼저 세팅된 것과 함께 구매할 수 있도록 세팅
		if(!op.bCheckLevelUpPack)
		{
			op.bCheckLevelUpPack = true;
			op.SetPackCheck(8040, op.GetPackCheck(804));
			op.SetPackCheck(8041, op.GetPackCheck(804));
			SaveAccount();
		}

		// The option setters run after every attribute is read, so the graphics, sound, effects,
		// language and alarm settings loaded from the file take effect together.
		op.SetGraphic();
		op.SetSound();
		op.SetFX();
		op.SetLang();
		op.SetAlarm();
		
		// Clearing and dropping the document frees the parsed tree; none of the loaded values
		// depend on it.
		xxx.RemoveAll();
		xxx = null;
	}
	//파일 리스트 가져오기.
	public void GetFileList(string strPath,e_FileType eFileType)
	{
		// Save files match on m_strFile, set through SetSaveFile; chat files match on the current
		// user sequence followed by m_strChat, so each user's chat files are kept apart.
		string strFile = m_strFile;
		if(eFileType==e_FileType.chat)
		strFile = CSingleton<CClient>.Instance.pUser.lUserSeq+m_strChat;
		
		// The list is cleared first, so it holds only the files found by this call.
		m_lstFilePath.Clear();
        DirectoryInfo dir = new DirectoryInfo(strPath);
		
		FileInfo[] fi = dir.GetFiles();
		foreach( FileInfo f in fi)
		{
			if( f == null )	continue;
			// Names containing "bk" are excluded even when they otherwise match the prefix and
			// extension.
			if( f.Name.Contains(strFile) && f.Name.Contains("bk")==false &&f.Name.Contains(m_strExtention))
			{
				string strFileName = f.Name;
				if(eFileType==e_FileType.chat)
				{
					// For chat files everything up to and including the first m_strChat is
					// removed, so digits in the user sequence do not become part of the file
					// number.
					strFileName = strFileName.Remove(0,strFileName.IndexOf(m_strChat)+m_strChat.Length);
				}					
				// All non-digit characters are removed and the remaining digits are joined, so a
				// remaining name "a3b7" gives 37; digits in the extension would be included too,
				// and a name with no digits leaves an empty string that makes long.Parse throw.
				string strNumber = System.Text.RegularExpressions.Regex.Replace(strFileName,@"\D",string.Empty);					
				long lNumber = long.Parse(strNumber);
				m_lstFilePath.Add( new cFilePath(lNumber,f) );
			}
		}
		// SortByOrder puts higher numbers first, so index 0 holds the newest file.
		m_lstFilePath.Sort(SortByOrder);	//Sort
	}
	//리스트 반환
	public List<cFilePath> GetFilePathList()
	{
		// Returns the field itself rather than a copy, so a later GetFileList call changes the
		// list any caller is still holding.
		return m_lstFilePath;
	}
	
	/// <summary>
	/// Deletes files of the given type whose number is at least 10 below the current counter,
	/// keeping the newest entries. With a counter of 25, file 15 is deleted (15+10 &lt;= 25) and
	/// file 16 is kept.
	/// </summary>
	void DeleteFile(string strPath,e_FileType eFileType)
	{
		// The counter compared against is m_lFileNumber for save files and m_lChatNumber for chat
		// files.
		long lNumber = m_lFileNumber;
		if(eFileType == e_FileType.chat)
			lNumber = m_lChatNumber;
		
		// The list is rebuilt from disk before deleting, so only files present right now are
		// considered.
		GetFileList(strPath,eFileType);	//읽기
		
		//num를 비교하여 검사후 삭제 
		for(int i=0;i<m_lstFilePath.Count;++i)
		{
			if( (m_lstFilePath[i].lNumber+10) <= lNumber ){
				try{
					// The directory and file name are joined directly, so strPath must already end
					// with a separator. A failed delete is ignored and the loop goes on to the
					// next file.
					File.Delete(strPath+m_lstFilePath[i].pFileInfo.Name);	//삭제
				}catch(System.SystemException ){
					
				}	
			}			
		}		
	}
	/// <summary>
	/// Comparison for List.Sort that orders by lNumber descending: for a=5 and b=9 it returns 4, so
	/// a is placed after b. The long difference is cast to int before returning.
	/// </summary>
	public static int SortByOrder(cFilePath a, cFilePath b)
	{
		return (int)(b.lNumber - a.lNumber);
	}
	/// <summary>
	/// Sets the name prefix that GetFileList matches for non-chat files; it needs to be called
	/// before listing or deleting save files.
	/// </summary>
	public void SetSaveFile(string strValue)
	{
		m_strFile = strValue;
	}
	
	/// <summary>
	/// Resets the server time, the user data and the user sequence, then reloads the account
	/// settings and the save data for the newly selected server.
	/// </summary>
	public void ChangeServerProcess()
	{
		CSingletonMono<CWebManager>.newInstance.ResetServerTime();
		// The cloud-load flag is set before the reload, so the state the login manager keeps for
		// cloud loading is updated before LoadFile runs.
		CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK = true;
		CSingleton<CClient>.Instance.pUser.AdminReset();
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		// The user sequence is changed to 0 in the user control before the user object's own field
		// is cleared, because EditUserSeq is passed the old value read just before.
		pUserControl.EditUserSeq(CSingleton<CClient>.Instance.pUser.lUserSeq,0);
		CSingleton<CClient>.Instance.pUser.lUserSeq = 0;
		// Marking that no save data exists comes before loading, so LoadFile starts from that
		// state.
		m_bExistSaveData = false;
		// The account file is reloaded first so the login ID, server index and options are back in
		// place before LoadFile is called.
		LoadAccount();
		LoadFile(false,null,null);
	}
	#endregion	
	
}
