/*
 * Serializes the player's whole game state into one XML document and writes it to a new numbered
 * local file. It can also post the same text to a cloud-save endpoint and to a return-save
 * endpoint. SaveFile first runs a chain of early returns, then decides whether this call uploads
 * to the cloud and stores that in m_bSaveToCloud, which the next call reads again. It creates a
 * root element and appends one section per data area: save metadata, user info, characters, teams,
 * shop, mail and so on. Root is attached to the document only at the end. The document is then
 * saved, its OuterXml text is put into web forms, and the document is released before DeleteFile
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;
using eLiveType = stLiveItem.e_LiveType;


/// <summary>
/// File control.
/// </summary>
public partial class CFileControl : CComponent
{        
    /// <summary>
    /// bSaveToCloud asks for a cloud upload on this call, and bCloudLoadAfterForceSave marks a
    /// forced save. If either is true, the option-driven auto-save branch is skipped, so
    /// m_bAutoSaveToCloud stays false and any upload is treated as a manual one, with a popup. The
    /// method returns nothing and reports no failure: each guard below simply returns without
    /// writing a file, bumping a counter or touching the cloud flags.
    /// </summary>
    public void SaveFile(bool bSaveToCloud = false, bool bCloudLoadAfterForceSave = false)
    {        
        // Returns unless CGlobalUI has logger info set and its logger result code is not 2. Both
        // values live on the singleton, so some earlier step must set them before any save can
        // happen.
        if (!CSingleton<CGlobalUI>.Instance.m_bLoggerInfo || CSingleton<CGlobalUI>.Instance.m_iLoggerResultCode == 2)
            return;

        // Nothing is written until m_bExistSaveData is set. A call made before that flag is raised
        // does not advance m_iSaveID or m_lFileNumber, because both counters are incremented only
        // past these guards.
        if (!m_bExistSaveData)
            return;

		// Also requires bCalcOfflineStage on CGlobalUI to be true. While it is false, every call
		// returns here with no side effects.
		if( !CSingleton<CGlobalUI>.Instance.bCalcOfflineStage )
			return;

        // While m_bCloudLoadOK on LoginManager is true, local saves are suppressed entirely. No
        // file is written and no upload starts until that flag is cleared elsewhere.
        if (LoginManager.newInstance.m_bCloudLoadOK)
            return;

        // The user object and its pUserInfo are dereferenced unconditionally in every section
        // below. Both null checks must therefore stay ahead of the serialization, or the method
        // would throw partway through building the document.
        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        if (CSingleton<CClient>.Instance.pUser.pUserInfo == null)
            return;

        // CGamePlayUI.Instance may be null. In that case the pause check is skipped, so the save
        // goes ahead instead of being blocked.
        CGamePlayUI gamePlayui = CGamePlayUI.Instance;
        if (gamePlayui != null)
        {
            // Returns while GetOnApplicationPause reports true, so no file is produced in that
            // state.
            if (gamePlayui.GetOnApplicationPause())
                return;
        }

        // A true result from GuildManager's ExistSaveGWarMastery also blocks the save. It is the
        // last guard before any field of this object is changed.
        if (GuildManager.newInstance.ExistSaveGWarMastery())
            return;

        // 초기화 종료
        m_bAutoSaveToCloud = false;

        // 클라우드로 세이브 명령이 들어왔거나, 디비 체크중 문제가 생겨서 어쩔 수 없이 다시 저장하는 경우가 아닌 이상은 옵션을 따름
        if (!bSaveToCloud && !bCloudLoadAfterForceSave)
        {
            // m_bSaveToCloud still holds the previous call's decision here, because it is
            // overwritten only after this block. The call returns without saving when the previous
            // save went to the cloud and the language control's UI currently finds
            // "demong_cloud_set(Clone)". At that point m_bAutoSaveToCloud has already been
            // cleared.
            if (m_bSaveToCloud)
            {
                // The control is fetched by id and cast directly to CLanguageControl. A direct
                // cast throws if Control returns another type.
                CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                Component cloudSettingPanel = pLangControl.pUI.GetUI("demong_cloud_set(Clone)");
                if (cloudSettingPanel != null)
                {
                    return;
                }
            }

            // m_bAutoSaveToCloud was just cleared, so it becomes true only when this branch finds
            // the interval elapsed and a usable account. Explicit and forced calls never enter
            // this branch, so for them it stays false.
            if (CSingleton<CGlobalUI>.Instance.bCloudAutoSave)
            {
                // A zero m_fProcessAutoCloudTime counts as not yet initialized and is set first,
                // so the comparison below never runs against an unset value.
                if (m_fProcessAutoCloudTime == 0.0f)
                    ResetProcessAutoCloudTime();

                // Time.unscaledTime ignores Time.timeScale, so the interval runs in real seconds
                // even when game speed changes. When the stored time is already past, it is reset
                // before the account check. The next auto-save then waits a fresh interval whether
                // or not this one finds an account.
                if (m_fProcessAutoCloudTime < Time.unscaledTime)
                {
                    ResetProcessAutoCloudTime();
                                        
                    // Eligibility depends on the platform. For demon, a non-empty cloud email or
                    // cloud game ID is enough. For facebook, the login must be active and the
                    // provider UID non-empty. Any other platform value leaves m_bAutoSaveToCloud
                    // false, so no auto upload happens.
                    if (CSingleton<CFileControl>.Instance.eCloudPlatform == CFileControl.e_CloudPlatform.demon)
                        m_bAutoSaveToCloud = !string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudEmail) || !string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudGameID);
                    else if (CSingleton<CFileControl>.Instance.eCloudPlatform == CFileControl.e_CloudPlatform.facebook)
                        m_bAutoSaveToCloud = FacebookManager2.newInstance.IsLogin() && !string.IsNullOrEmpty(FacebookManager2.newInstance.m_strProviderUID);
                }
            }
            
            // An elapsed auto-save promotes this call to a cloud save. Otherwise bSaveToCloud
            // keeps the false value it had on entry.
            if (m_bAutoSaveToCloud)
                bSaveToCloud = m_bAutoSaveToCloud;
        }

        // This decision drives the upload after the file is written. It is also what the next call
        // reads in its settings-panel check, so moving this assignment earlier would change that
        // check's meaning.
        m_bSaveToCloud = bSaveToCloud;


        // The document lives only in memory until the save step. Every section is appended to
        // root, and root is attached to xmlDoc only after the last section, so partial documents
        // are never saved.
        XmlDocument xmlDoc = new XmlDocument();

        // The declaration reads version 1.0, UTF-8, standalone yes. It is appended first, so it
        // precedes root both in the saved file and in OuterXml.
        XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
        xmlDoc.AppendChild(declaration);

        XmlElement root = xmlDoc.CreateElement("root");

        
        // The "hero" element carries one "save" leaf holding save metadata: device and package
        // identifiers, cloud account identifiers, play and game times, the selected map, a save
        // counter, a save timestamp, a version code and the cloud platform.
        XmlElement child = xmlDoc.CreateElement("hero");
        {
            XmlElement childLeaf = xmlDoc.CreateElement("save");

            // The device ID and the package name each pass through
            // CEncryptor.EncryptStringToString with a different second argument. A reader must
            // pair each attribute with its own argument. The three cloud identifiers that follow
            // are written as plain strings.
            childLeaf.SetAttribute("DeviceID", CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID"));
            childLeaf.SetAttribute("packageName", CEncryptor.EncryptStringToString(CDefine.APP_PACKAGE_NAME, "packageName"));
            childLeaf.SetAttribute("strCloudEmail", CSingleton<CFileControl>.Instance.strCloudEmail);
            childLeaf.SetAttribute("strCloudGameID", CSingleton<CFileControl>.Instance.strCloudGameID);
            childLeaf.SetAttribute("strProviderUID", FacebookManager2.newInstance.m_strProviderUID);

            // Like most attributes in this method, these are written only when positive or true. A
            // loader that treats a missing attribute as zero or false gets the value back. Zero
            // and negative values both leave no attribute. bCloudAutoSave goes through
            // bool.ToString, so its text is "True" rather than "1".
            if (CSingleton<CGlobalUI>.Instance.fLocalPlayTime > 0.0f) childLeaf.SetAttribute("fLocalPlayTime", CSingleton<CGlobalUI>.Instance.fLocalPlayTime.ToString());
            if (CSingleton<CGlobalUI>.Instance.dPlayTime > 0.0f) childLeaf.SetAttribute("dPlayTime", CSingleton<CGlobalUI>.Instance.dPlayTime.ToString());
            if (CSingleton<CGlobalUI>.Instance.dGameTime > 0.0f) childLeaf.SetAttribute("dGameTime", CSingleton<CGlobalUI>.Instance.dGameTime.ToString());
            if (CSingleton<CGlobalUI>.Instance.iSelectMap > 0) childLeaf.SetAttribute("SelectMap", CSingleton<CGlobalUI>.Instance.iSelectMap.ToString());
            if (CSingleton<CGlobalUI>.Instance.bCloudAutoSave) childLeaf.SetAttribute("bCloudAutoSave", CSingleton<CGlobalUI>.Instance.bCloudAutoSave.ToString());
            
            // m_iSaveID rises on every call that passes the guards, before anything is written, so
            // a save that throws later still uses up a number. Example: a counter at 6 before the
            // call writes iSaveID="7" and stays at 7.
            m_iSaveID++;
            // The yyMMddHHmmss format gives twelve digits with a two-digit year and a 24-hour
            // clock, so a time of 14:05:09 ends in "140509". This value comes from GetRealTime,
            // while the cloud form below takes its time from GetServerTime2.
            childLeaf.SetAttribute("dtSaveTime", CSingletonMono<CWebManager>.newInstance.GetRealTime().ToString("yyMMddHHmmss"));
            childLeaf.SetAttribute("iSaveID", m_iSaveID.ToString());

            // The larger of the stored and the running version code is written. Stored 120 with
            // running 125 writes 125; stored 130 with running 125 writes 130. m_iVersionCode
            // itself is not changed here.
            int nVersionCode = m_iVersionCode;
            if (m_iVersionCode < ResourceSwitcher.GetCurrentVersionCode())
                nVersionCode = ResourceSwitcher.GetCurrentVersionCode();
            childLeaf.SetAttribute("VersionCode", nVersionCode.ToString());
            // The platform enum is cast to byte and written as a number, not as its member name.
            // Reordering enum members therefore changes what older saves decode to.
            childLeaf.SetAttribute("m_eCloudPlatform", ((byte)m_eCloudPlatform).ToString());

            child.AppendChild(childLeaf);
        }
        // Appending hero first makes it the first section under root; userinfo follows it.
        root.AppendChild(child);
        {            
            // 데이터 정보를 불러옴
            CUserInfo pUserConn = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // "userinfo" is flat: every value is an attribute on this one element, with no child
            // leaves. The element is appended to root only after its last attribute is set.
            child = xmlDoc.CreateElement("userinfo");
            

            // lUserSeq is read from the user object itself, not from pUserInfo like the attributes
            // that follow.
            if (CSingleton<CClient>.Instance.pUser.lUserSeq > 0) child.SetAttribute("lUserSeq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            if (pUserConn.sHunterRank > 0) child.SetAttribute("sHunterRank", pUserConn.sHunterRank.ToString());
            if (pUserConn.iReturnCount > 0) child.SetAttribute("iReturnCount", pUserConn.iReturnCount.ToString());
            if (pUserConn.iNowStage > 0) child.SetAttribute("iNowStage", pUserConn.iNowStage.ToString());
            if (pUserConn.iNowMaxStage > 0) child.SetAttribute("iNowMaxStage", pUserConn.iNowMaxStage.ToString());
            if (pUserConn.iTotalMaxStage > 0) child.SetAttribute("iTotalMaxStage", pUserConn.iTotalMaxStage.ToString());
            if (pUserConn.iReceiveStageItem > 0) child.SetAttribute("iReceiveStageItem", pUserConn.iReceiveStageItem.ToString());
            if (pUserConn.iLife > 0) child.SetAttribute("iLife", pUserConn.iLife.ToString());
            // biCash is saved under the attribute name "iCash", so a loader must look for that
            // name. The two return values written right after it have no positive check and appear
            // even when zero.
            if (pUserConn.biCash > 0) child.SetAttribute("iCash", pUserConn.biCash.ToString());
            if (pUserConn.iReturnStageGo > 0) child.SetAttribute("iReturnStageGo", pUserConn.iReturnStageGo.ToString());
            child.SetAttribute("biReturn", pUserConn.biReturn.ToString());
            child.SetAttribute("biTotalReturn", pUserConn.biTotalReturn.ToString());
            if (pUserConn.biGold > 0) child.SetAttribute("biGold", pUserConn.biGold.ToString());
            if (pUserConn.biTotalGold > 0) child.SetAttribute("biTotalGold", pUserConn.biTotalGold.ToString());
            if (pUserConn.biHighTeamPower > 0) child.SetAttribute("biHighTeamPower", pUserConn.biHighTeamPower.ToString());
            if (!string.IsNullOrEmpty(pUserConn.strName)) child.SetAttribute("strName", pUserConn.strName);
            if (pUserConn.iEmblem > 0) child.SetAttribute("iEmblem", pUserConn.iEmblem.ToString());
            if (pUserConn.iPrevEmblem > 0) child.SetAttribute("iPrevEmblem", pUserConn.iPrevEmblem.ToString());
            // Enum fields are tested through their int value and written as byte numbers. The same
            // pattern repeats for eArenaRank, eCoopCheck and the enum fields in later sections.
            if (0 < (int)pUserConn.eFriendShow) child.SetAttribute("eFriendShow", ((byte)pUserConn.eFriendShow).ToString());
            
            {
                // Saving changes live state here: lSaveDateKey on the user info is replaced by the
                // current time as a fourteen-digit number. A time ending 14:05:09 gives a key
                // ending in 140509. Fourteen digits fit easily in a long.
                DateTime saveDate = CSingletonMono<CWebManager>.newInstance.GetRealTime();
                pUserConn.lSaveDateKey = long.Parse(saveDate.ToString("yyyyMMddHHmmss"));
            }

            // After that assignment, this key is at least the fourteen-digit value of the earliest
            // possible date, so the check always passes and lSaveDateKey is always written.
            if (pUserConn.lSaveDateKey > 0) child.SetAttribute("lSaveDateKey", pUserConn.lSaveDateKey.ToString());
            if (pUserConn.lGlobalDateKey > 0) child.SetAttribute("lGlobalDateKey", pUserConn.lGlobalDateKey.ToString());
            if (pUserConn.lLifeDateKey > 0) child.SetAttribute("lLifeDateKey", pUserConn.lLifeDateKey.ToString());
            if (pUserConn.lADTimeDateKey_1 > 0) child.SetAttribute("lADTimeDateKey_1", pUserConn.lADTimeDateKey_1.ToString());
            if (pUserConn.lReturnDateKey > 0) child.SetAttribute("lReturnDateKey", pUserConn.lReturnDateKey.ToString());
            if (pUserConn.iDateKey > 0) child.SetAttribute("iDateKey", pUserConn.iDateKey.ToString());
            if (pUserConn.iCharacterIndex > 0) child.SetAttribute("iCharacterIndex", pUserConn.iCharacterIndex.ToString());
            // Boolean flags are written only when true, so the ternary always yields "1". A false
            // flag leaves no attribute, and a loader reads that absence as false.
            if (pUserConn.bFlagRename == true) child.SetAttribute("bFlagRename", pUserConn.bFlagRename == true ? "1" : "0");
            if (pUserConn.bFlagSelect == true) child.SetAttribute("bFlagSelect", pUserConn.bFlagSelect == true ? "1" : "0");
            if (pUserConn.btLoginGroup > 0) child.SetAttribute("btLoginGroup", pUserConn.btLoginGroup.ToString());
            if (pUserConn.btLoginReward > 0) child.SetAttribute("btLoginReward", pUserConn.btLoginReward.ToString());
            if (pUserConn.iKillBoxCount > 0) child.SetAttribute("iKillBoxCount", pUserConn.iKillBoxCount.ToString());
            if (pUserConn.iKillMonsterCount > 0) child.SetAttribute("iKillMonsterCount", pUserConn.iKillMonsterCount.ToString());
            if (pUserConn.iDungeonCount > 0) child.SetAttribute("iDungeonCount", pUserConn.iDungeonCount.ToString());
            if (pUserConn.iArenaCount > 0) child.SetAttribute("iArenaCount", pUserConn.iArenaCount.ToString());
            if (pUserConn.iHellGateCount > 0) child.SetAttribute("iHellGateCount", pUserConn.iHellGateCount.ToString());
            if (pUserConn.iChaosCount > 0) child.SetAttribute("iChaosCount", pUserConn.iChaosCount.ToString());
            if (0 < (int)pUserConn.eArenaRank) child.SetAttribute("eArenaRank", ((byte)pUserConn.eArenaRank).ToString());
            // The comparison with true adds nothing: the attribute is written whenever
            // btReportType is above zero.
            if ((0 < pUserConn.btReportType) == true) child.SetAttribute("btReportType", pUserConn.btReportType.ToString());
            if (pUserConn.bFlagOpening == true) child.SetAttribute("bFlagOpening", pUserConn.bFlagOpening == true ? "1" : "0");
            if (pUserConn.bFlagReview == true) child.SetAttribute("bFlagReview", pUserConn.bFlagReview == true ? "1" : "0");
            if (pUserConn.bChangeGuildRaidFile == true) child.SetAttribute("bChangeGuildRaidFile", pUserConn.bChangeGuildRaidFile == true ? "1" : "0");
            if (pUserConn.iCoreIndexKey > 0) child.SetAttribute("iCoreIndexKey", pUserConn.iCoreIndexKey.ToString());
            if (pUserConn.iMaxGoldDungeonRound > 0) child.SetAttribute("iMaxGoldDungeonRound", pUserConn.iMaxGoldDungeonRound.ToString());
            if (pUserConn.iMaxExpDungeonRound > 0) child.SetAttribute("iMaxExpDungeonRound", pUserConn.iMaxExpDungeonRound.ToString());
            if (pUserConn.iMaxIllusionDungeonRound > 0) child.SetAttribute("iMaxIllusionDungeonRound", pUserConn.iMaxIllusionDungeonRound.ToString());
            if (pUserConn.bTodayAdsGameSpeed == true) child.SetAttribute("bTodayAdsGameSpeed", pUserConn.bTodayAdsGameSpeed == true ? "1" : "0");
            if (pUserConn.iStageLoseCount > 0) child.SetAttribute("iStageLoseCount", pUserConn.iStageLoseCount.ToString());
            if (pUserConn.lStageLosePopupDateKey > 0) child.SetAttribute("lStageLosePopupDateKey", pUserConn.lStageLosePopupDateKey.ToString());
            if (pUserConn.iTotalPointChallenge > 0) child.SetAttribute("iTotalPointChallenge", pUserConn.iTotalPointChallenge.ToString());
            if (pUserConn.iTotalPointIllusion > 0) child.SetAttribute("iTotalPointIllusion", pUserConn.iTotalPointIllusion.ToString());
            if (pUserConn.iTotalPointBoss > 0) child.SetAttribute("iTotalPointBoss", pUserConn.iTotalPointBoss.ToString());
            if (pUserConn.iRelricSummonFree > 0) child.SetAttribute("iRelricSummonFree", pUserConn.iRelricSummonFree.ToString());
            if (pUserConn.iComicIndex > 0) child.SetAttribute("iComicIndex", pUserConn.iComicIndex.ToString());
            if (pUserConn.iNewRaidStageIndex > 0) child.SetAttribute("iNewRaidStageIndex", pUserConn.iNewRaidStageIndex.ToString());
            // Numbers are written with their type's default ToString, which follows the current
            // culture's number format. A loader should parse with a compatible culture.
            if (pUserConn.dAdTime2 > 0) child.SetAttribute("dAdTime2", pUserConn.dAdTime2.ToString());
            if (pUserConn.dAdTime3 > 0) child.SetAttribute("dAdTime3", pUserConn.dAdTime3.ToString());
            if (pUserConn.dAdTime4 > 0) child.SetAttribute("dAdTime4", pUserConn.dAdTime4.ToString());
            if (pUserConn.dAdTime5 > 0) child.SetAttribute("dAdTime5", pUserConn.dAdTime5.ToString());
            if (pUserConn.bGetGangDalf) child.SetAttribute("bGetGangDalf", pUserConn.bGetGangDalf ? "1" : "0");
            if (pUserConn.bGetGoblin) child.SetAttribute("bGetGoblin", pUserConn.bGetGoblin ? "1" : "0");
            if (pUserConn.bCheck20191128) child.SetAttribute("bCheck20191128", pUserConn.bCheck20191128 ? "1" : "0");
            if (pUserConn.btMaxTrainingHunter > 0) child.SetAttribute("btMaxTrainingHunter", pUserConn.btMaxTrainingHunter.ToString());
            if (pUserConn.bFirstShowPrivacyPanel) child.SetAttribute("bFirstShowPrivacyPanel", pUserConn.bFirstShowPrivacyPanel ? "1" : "0");
            if (pUserConn.bShowPrivacyPanel) child.SetAttribute("bShowPrivacyPanel", pUserConn.bShowPrivacyPanel ? "1" : "0");
            if (pUserConn.bReturnStageGo) child.SetAttribute("bReturnStageGo", pUserConn.bReturnStageGo ? "1" : "0");
            if (pUserConn.btSelectPveTeam > 0) child.SetAttribute("btSelectPveTeam", pUserConn.btSelectPveTeam.ToString());
            if (pUserConn.iChangeValueSave > 0) child.SetAttribute("iChangeValueSave", pUserConn.iChangeValueSave.ToString());
            if (pUserConn.iFuryStartStage > 0) child.SetAttribute("iFuryStartStage", pUserConn.iFuryStartStage.ToString());
            if (pUserConn.iAzitlvLimit > 0) child.SetAttribute("iAzitlvLimit", pUserConn.iAzitlvLimit.ToString());
            if (pUserConn.iHunterlvLimit > 0) child.SetAttribute("iHunterlvLimit", pUserConn.iHunterlvLimit.ToString());
            if (pUserConn.iMaxHunterLevel > 0) child.SetAttribute("iMaxHunterLevel", pUserConn.iMaxHunterLevel.ToString());
            if (pUserConn.iTeam1Stage > 0) child.SetAttribute("iTeam1Stage", pUserConn.iTeam1Stage.ToString());
            if (pUserConn.iTeam2Stage > 0) child.SetAttribute("iTeam2Stage", pUserConn.iTeam2Stage.ToString());
            if (pUserConn.iTeam3Stage > 0) child.SetAttribute("iTeam3Stage", pUserConn.iTeam3Stage.ToString());
            // eReturnTeam is written unconditionally, so this attribute is present even when its
            // value is 0.
            child.SetAttribute("eReturnTeam", ((byte)pUserConn.eReturnTeam).ToString());
            if (0 < (int)pUserConn.eCoopCheck) child.SetAttribute("eCoopCheck", ((byte)pUserConn.eCoopCheck).ToString());
            
            root.AppendChild(child);
        }
        // Each entry of dicSelectMapGuildRaid becomes a "map" leaf holding the ushort zone key and
        // its map index. Unlike most leaves, both attributes are written even when zero.
        child = xmlDoc.CreateElement("selectMapGuildRaid");
        {
            // CMapControl is reached through the CI_START_INIT control id and cast directly. The
            // clear-map section below repeats the same lookup.
            CMapControl cCont = (CMapControl)CClient.Instance.Control(CControl.EControlID.CI_START_INIT);
            foreach (ushort key in cCont.dicSelectMapGuildRaid.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("map");
                childLeaf.SetAttribute("usZoneNo", key.ToString());
                childLeaf.SetAttribute("iMapIndex", cCont.dicSelectMapGuildRaid[key].ToString());
                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);
        }
        {
            // pUserConn is read again because the earlier variable was scoped to the previous
            // block. Both variables refer to the same pUserInfo.
            CUserInfo pUserConn = CSingleton<CClient>.Instance.pUser.pUserInfo;

            child = xmlDoc.CreateElement("characters");
            // Characters are written in list order, one "character" leaf each. The skills and
            // equips sections walk this same list again, so all three sections follow one order.
            for (int i = 0; i < pUserConn.lstCharacter.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("character");
                CCharacter pInfoChar = pUserConn.lstCharacter[i];

                if (pInfoChar.iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", pInfoChar.iCharacterIndex.ToString());
                if (pInfoChar.iLevel > 0) childLeaf.SetAttribute("iLevel", pInfoChar.iLevel.ToString());
                if (pInfoChar.iExperience > 0) childLeaf.SetAttribute("iExperience", pInfoChar.iExperience.ToString());
                // bSelected is saved under the name "bSelect", and only when true.
                if (pInfoChar.bSelected != false) childLeaf.SetAttribute("bSelect", pInfoChar.bSelected == true ? "1" : "0");
                if (pInfoChar.iSkin > 0) childLeaf.SetAttribute("iSkin", pInfoChar.iSkin.ToString());
                if (pInfoChar.btGrade > 0) childLeaf.SetAttribute("btGrade", pInfoChar.btGrade.ToString());
                if (pInfoChar.btGradePart > 0) childLeaf.SetAttribute("btGradePart", pInfoChar.btGradePart.ToString());
                if (pInfoChar.btMastery > 0) childLeaf.SetAttribute("btMastery", pInfoChar.btMastery.ToString());
                if (pInfoChar.btMasterRank > 0) childLeaf.SetAttribute("btMasterRank", pInfoChar.btMasterRank.ToString());
                if (pInfoChar.iPotential > 0) childLeaf.SetAttribute("iPotential", pInfoChar.iPotential.ToString());
                if (pInfoChar.iPotentialExp > 0) childLeaf.SetAttribute("iPotentialExp", pInfoChar.iPotentialExp.ToString());
                if (pInfoChar.dPlayTime > 0) childLeaf.SetAttribute("dPlayTime", pInfoChar.dPlayTime.ToString());
                
                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            // 스킬
            child = xmlDoc.CreateElement("skills");
            // Skills of all characters are flattened into one "skills" element. Each leaf repeats
            // its owner's iCharacterIndex without a positive check, so a loader can regroup them.
            // A character with three skills adds three leaves sharing that index.
            for (int i = 0; i < pUserConn.lstCharacter.Count; i++)
            {
                CCharacter pInfoChar = pUserConn.lstCharacter[i];
                for (int j = 0; j < pInfoChar.lstSkillInfo.Count; j++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("skill");

                    // key값 추가
                    childLeaf.SetAttribute("iCharacterIndex", pInfoChar.iCharacterIndex.ToString());

                    // 실제 스킬 정보
                    if (pInfoChar.lstSkillInfo[j].iIndex > 0) childLeaf.SetAttribute("iIndex", pInfoChar.lstSkillInfo[j].iIndex.ToString());
                    if (pInfoChar.lstSkillInfo[j].btSlot > 0) childLeaf.SetAttribute("btSlot", pInfoChar.lstSkillInfo[j].btSlot.ToString());
                    if (pInfoChar.lstSkillInfo[j].iSkillPower > 0) childLeaf.SetAttribute("iSkillPower", pInfoChar.lstSkillInfo[j].iSkillPower.ToString());
                    // eActive is tested by its int value and stored as a byte number, like the
                    // other enum fields.
                    if (0 < (int)pInfoChar.lstSkillInfo[j].eActive) childLeaf.SetAttribute("eActive", ((byte)pInfoChar.lstSkillInfo[j].eActive).ToString());
                    
                    child.AppendChild(childLeaf);
                }
            }
            root.AppendChild(child);

            // 펫
            child = xmlDoc.CreateElement("pets");
            // Pets are written in list order. bSelected is saved as "bSelect", and both flags
            // appear only when true.
            for (int i = 0; i < pUserConn.lstPet.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("pet");
                CPet pInfoPet = pUserConn.lstPet[i];

                if (pInfoPet.iPetIndex > 0) childLeaf.SetAttribute("iPetIndex", pInfoPet.iPetIndex.ToString());
                if (pInfoPet.iLevel > 0) childLeaf.SetAttribute("iLevel", pInfoPet.iLevel.ToString());
                if (pInfoPet.bSelected != false) childLeaf.SetAttribute("bSelect", pInfoPet.bSelected == true ? "1" : "0");
                if (pInfoPet.bEquip != false) childLeaf.SetAttribute("bEquip", pInfoPet.bEquip == true ? "1" : "0");

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);


            // 스킨
            child = xmlDoc.CreateElement("skins");
            // dicSkin maps a character index to a list of skin indices, and each list entry
            // becomes its own "skin" leaf. Key 3 with skins 10 and 12 gives two leaves, both with
            // iCharacterIndex="3". A key of 0 is written without iCharacterIndex.
            foreach (int key in pUserConn.dicSkin.Keys)
            {
                for (int i = 0; i < pUserConn.dicSkin[key].Count; i++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("skin");

                    // key값 추가
                    if (key > 0) childLeaf.SetAttribute("iCharacterIndex", key.ToString());
                    if (pUserConn.dicSkin[key][i] > 0) childLeaf.SetAttribute("iSkinIndex", pUserConn.dicSkin[key][i].ToString());
                    child.AppendChild(childLeaf);
                }
            }
            root.AppendChild(child);


            // 튜토리얼
            for (stTutorial.e_Type i = stTutorial.e_Type.none; i < stTutorial.e_Type.end; i++)
            {
                // There is one section per tutorial type, from none up to but not including end.
                // Each is named "tutorial_" plus the enum member name, for example
                // "tutorial_none", so renaming a member changes the saved element name.
                // lstTutorial is indexed for every type, so it must hold an entry for each.
                child = xmlDoc.CreateElement("tutorial_" + i.ToString());
                for (int j = 0; j < pUserConn.lstTutorial[i].Count; j++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("tutorial");

                    // A leaf is appended even when its value is not positive, leaving it without
                    // an attribute. The number of entries therefore survives the round trip.
                    if (pUserConn.lstTutorial[i][j] > 0) childLeaf.SetAttribute("iTutorial", pUserConn.lstTutorial[i][j].ToString());

                    child.AppendChild(childLeaf);
                }

                root.AppendChild(child);
            }

            // 간단 가이드
            child = xmlDoc.CreateElement("s_tutorial");
            // Simple-guide entries go into "s_tutorial" as "tutorial" leaves with a "no"
            // attribute. The leaf name is the same as in the tutorial_ sections, but the attribute
            // name differs.
            for (int i = 0; i < pUserConn.lstSimpleTutorial.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("tutorial");

                if (pUserConn.lstSimpleTutorial[i] > 0) childLeaf.SetAttribute("no", pUserConn.lstSimpleTutorial[i].ToString());

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);


            // 던전 보상 트레킹
            foreach (string key in pUserConn.dicDungeonReward.Keys)
            {
                // Each key of dicDungeonReward forms both the section name, the key plus
                // "_reward", and the name of every leaf inside it. The key text must therefore be
                // usable as an XML element name. ToString on a string key returns the key
                // unchanged.
                child = xmlDoc.CreateElement(key + "_reward");
                for (int i = 0; i < pUserConn.dicDungeonReward[key].Count; i++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement(key.ToString());

                    // iReward is written only when positive. As elsewhere, the leaf is still
                    // appended so the list length is kept.
                    if (pUserConn.dicDungeonReward[key][i] > 0) childLeaf.SetAttribute("iReward", pUserConn.dicDungeonReward[key][i].ToString());

                    child.AppendChild(childLeaf);
                }

                root.AppendChild(child);
            }


            // 클리어 맵
            child = xmlDoc.CreateElement("clearmaps");
            {
                // Clear-map entries come from dicClearMapInfo. The dictionary key itself is not
                // written, so the iMapIndex stored in each value is what identifies the entry on
                // load.
                CMapControl cMapCont = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

                foreach (int key in cMapCont.dicClearMapInfo.Keys)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("clearmap");
                    if (cMapCont.dicClearMapInfo[key].iMapIndex > 0) childLeaf.SetAttribute("iMapIndex", cMapCont.dicClearMapInfo[key].iMapIndex.ToString());
                    if (cMapCont.dicClearMapInfo[key].iClearCount > 0) childLeaf.SetAttribute("iClearCount", cMapCont.dicClearMapInfo[key].iClearCount.ToString());
                    if (cMapCont.dicClearMapInfo[key].iDayTryCount > 0) childLeaf.SetAttribute("iDayTryCount", cMapCont.dicClearMapInfo[key].iDayTryCount.ToString());
                    if (cMapCont.dicClearMapInfo[key].iDayResetCount > 0) childLeaf.SetAttribute("iDayResetCount", cMapCont.dicClearMapInfo[key].iDayResetCount.ToString());
                    if (cMapCont.dicClearMapInfo[key].iDayRewardPartCount > 0) childLeaf.SetAttribute("iDayRewardPartCount", cMapCont.dicClearMapInfo[key].iDayRewardPartCount.ToString());
                    if (cMapCont.dicClearMapInfo[key].iScore > 0) childLeaf.SetAttribute("iScore", cMapCont.dicClearMapInfo[key].iScore.ToString());
                    // eMapResult is saved under the name "btMapResult", as a byte number.
                    if (0 < (int)cMapCont.dicClearMapInfo[key].eMapResult) childLeaf.SetAttribute("btMapResult", ((byte)cMapCont.dicClearMapInfo[key].eMapResult).ToString());
                    if (cMapCont.dicClearMapInfo[key].iMaxRound > 0) childLeaf.SetAttribute("iMaxRound", cMapCont.dicClearMapInfo[key].iMaxRound.ToString());
                    if (cMapCont.dicClearMapInfo[key].lClearTime > 0) childLeaf.SetAttribute("lClearTime", cMapCont.dicClearMapInfo[key].lClearTime.ToString());
                    if (cMapCont.dicClearMapInfo[key].bMapClear == true) childLeaf.SetAttribute("bMapClear", cMapCont.dicClearMapInfo[key].bMapClear == true ? "1" : "0");
                    if (cMapCont.dicClearMapInfo[key].bSoloPlay == true) childLeaf.SetAttribute("bSoloPlay", cMapCont.dicClearMapInfo[key].bSoloPlay == true ? "1" : "0");
                    // m_dtEmptyTime marks an unset DateTime, and only other values are written.
                    // DateTime.ToString with no format uses the current culture's default pattern,
                    // so the text depends on the device's culture settings.
                    if (cMapCont.dicClearMapInfo[key].dateTime != m_dtEmptyTime) childLeaf.SetAttribute("dateTime", cMapCont.dicClearMapInfo[key].dateTime.ToString());

                    child.AppendChild(childLeaf);
                }
            }
            root.AppendChild(child);


            // 아이템 강화
            child = xmlDoc.CreateElement("equips");
            // Equipment upgrades are walked per character, then per entry in lstItemUpgrade. Each
            // "equip" leaf repeats the owning character's index.
            for (int i = 0; i < pUserConn.lstCharacter.Count; i++)
            {
                CCharacter pCharInfo = pUserConn.lstCharacter[i];
                for (int j = 0; j < pCharInfo.lstItemUpgrade.Count; j++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("equip");

                    if (pCharInfo.iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", pCharInfo.iCharacterIndex.ToString());
                    if (pCharInfo.lstItemUpgrade[j].iIndex > 0) childLeaf.SetAttribute("iItemIndex", pCharInfo.lstItemUpgrade[j].iIndex.ToString());
                    // sUpgrade is saved under the name "btUpgrade".
                    if (pCharInfo.lstItemUpgrade[j].sUpgrade > 0) childLeaf.SetAttribute("btUpgrade", pCharInfo.lstItemUpgrade[j].sUpgrade.ToString());
                    if (pCharInfo.lstItemUpgrade[j].sSmelt > 0) childLeaf.SetAttribute("sSmelt", pCharInfo.lstItemUpgrade[j].sSmelt.ToString());
                    if (pCharInfo.lstItemUpgrade[j].iExperience > 0) childLeaf.SetAttribute("iExperience", pCharInfo.lstItemUpgrade[j].iExperience.ToString());
                    
                    // 룬
                    foreach (int runslot in pCharInfo.lstItemUpgrade[j].dicEquipRune.Keys)
                    {
                        // Runes nest one level deeper than other data: each "equip" leaf gets an
                        // "equiprune" child for every slot in its dicEquipRune, holding the slot
                        // number and rune index.
                        XmlElement childLeaf1 = xmlDoc.CreateElement("equiprune");
                        if (runslot > 0) childLeaf1.SetAttribute("slot", runslot.ToString());
                        if (pCharInfo.lstItemUpgrade[j].dicEquipRune[runslot] > 0) childLeaf1.SetAttribute("runeindex", pCharInfo.lstItemUpgrade[j].dicEquipRune[runslot].ToString());
                        childLeaf.AppendChild(childLeaf1);
                    }

                    child.AppendChild(childLeaf);
                }
            }
            root.AppendChild(child);

            // 아이템
            CItemControl cInfoContr = (CItemControl)CClient.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

            child = xmlDoc.CreateElement("items");
            for (int i = 0; i < pUserConn.lstItem.Count; i++)
            {
                // The item type is looked up through CItemControl by item index and decides
                // filtering. Etc items flagged bServer and every guildrelic item are skipped, so
                // they never reach the local file or the uploads.
                CItem.e_Type eType = cInfoContr.GetItemType(pUserConn.lstItem[i].iItemIndex);
                if (eType == CItem.e_Type.etc && pUserConn.lstItem[i].sEtcInfo.bServer == true)
                    continue;

                if (eType == CItem.e_Type.guildrelic)
                    continue;

                XmlElement childLeaf = xmlDoc.CreateElement("item");

                if (pUserConn.lstItem[i].iItemIndex > 0) childLeaf.SetAttribute("iItemIndex", pUserConn.lstItem[i].iItemIndex.ToString());
                if (0 < (int)pUserConn.lstItem[i].eItemType) childLeaf.SetAttribute("btItemType", ((byte)pUserConn.lstItem[i].eItemType).ToString());
                // iItemCount is written unconditionally, even when zero or negative, unlike the
                // neighbouring attributes.
                childLeaf.SetAttribute("iItemCount", pUserConn.lstItem[i].iItemCount.ToString());
                if (pUserConn.lstItem[i].iInfoIndex > 0) childLeaf.SetAttribute("iInfoIndex", pUserConn.lstItem[i].iInfoIndex.ToString());
                if (pUserConn.lstItem[i].iRuneExp > 0) childLeaf.SetAttribute("iRuneExp", pUserConn.lstItem[i].iRuneExp.ToString());
                if (pUserConn.lstItem[i].btRuneLevel > 0) childLeaf.SetAttribute("btRuneLevel", pUserConn.lstItem[i].btRuneLevel.ToString());
                if (pUserConn.lstItem[i].bEquipRune == true) childLeaf.SetAttribute("bEquipRune", pUserConn.lstItem[i].bEquipRune == true ? "1" : "0");

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);



            // 퀘스트 정보
            child = xmlDoc.CreateElement("quests");
            
            // Three quest sources go into one "quests" element as identical "quest" leaves:
            // completed entries first, then in-progress ones, then the backup list. Neither the
            // e_Action key nor the source is recorded, so leaf order is the only thing that
            // separates them.
            foreach (CQuestControl.e_Action eAct in pUserConn.dicQuestComplete.Keys)
            {
                foreach (int key in pUserConn.dicQuestComplete[eAct].Keys)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("quest");

                    if (pUserConn.dicQuestComplete[eAct][key].iIndex > 0) childLeaf.SetAttribute("iIndex", pUserConn.dicQuestComplete[eAct][key].iIndex.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].iDateKey > 0) childLeaf.SetAttribute("iDateKey", pUserConn.dicQuestComplete[eAct][key].iDateKey.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].iProcess > 0) childLeaf.SetAttribute("iProcess", pUserConn.dicQuestComplete[eAct][key].iProcess.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].iClearCount > 0) childLeaf.SetAttribute("iClearCount", pUserConn.dicQuestComplete[eAct][key].iClearCount.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].bClear == true) childLeaf.SetAttribute("bClear", pUserConn.dicQuestComplete[eAct][key].bClear == true ? "1" : "0");
                    if (pUserConn.dicQuestComplete[eAct][key].bReward == true) childLeaf.SetAttribute("bReward", pUserConn.dicQuestComplete[eAct][key].bReward == true ? "1" : "0");
                    // dtRewardTime is written only when it differs from m_dtEmptyTime, in the
                    // culture-dependent default DateTime format.
                    if (pUserConn.dicQuestComplete[eAct][key].dtRewardTime != m_dtEmptyTime) childLeaf.SetAttribute("dtRewardTime", pUserConn.dicQuestComplete[eAct][key].dtRewardTime.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].iPrevCash > 0) childLeaf.SetAttribute("iPrevCash", pUserConn.dicQuestComplete[eAct][key].iPrevCash.ToString());
                    if (pUserConn.dicQuestComplete[eAct][key].iAfterCash > 0) childLeaf.SetAttribute("iAfterCash", pUserConn.dicQuestComplete[eAct][key].iAfterCash.ToString());

                    child.AppendChild(childLeaf);
                }
            }

            // In-progress quests use exactly the same attribute set as completed ones. A field
            // added to one loop needs the same change in the other two.
            foreach (CQuestControl.e_Action eAct in pUserConn.dicQuestProcess.Keys)
            {
                foreach (int key in pUserConn.dicQuestProcess[eAct].Keys)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("quest");

                    if (pUserConn.dicQuestProcess[eAct][key].iIndex > 0) childLeaf.SetAttribute("iIndex", pUserConn.dicQuestProcess[eAct][key].iIndex.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].iDateKey > 0) childLeaf.SetAttribute("iDateKey", pUserConn.dicQuestProcess[eAct][key].iDateKey.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].iProcess > 0) childLeaf.SetAttribute("iProcess", pUserConn.dicQuestProcess[eAct][key].iProcess.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].iClearCount > 0) childLeaf.SetAttribute("iClearCount", pUserConn.dicQuestProcess[eAct][key].iClearCount.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].bClear == true) childLeaf.SetAttribute("bClear", pUserConn.dicQuestProcess[eAct][key].bClear == true ? "1" : "0");
                    if (pUserConn.dicQuestProcess[eAct][key].bReward == true) childLeaf.SetAttribute("bReward", pUserConn.dicQuestProcess[eAct][key].bReward == true ? "1" : "0");
                    if (pUserConn.dicQuestProcess[eAct][key].dtRewardTime != m_dtEmptyTime) childLeaf.SetAttribute("dtRewardTime", pUserConn.dicQuestProcess[eAct][key].dtRewardTime.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].iPrevCash > 0) childLeaf.SetAttribute("iPrevCash", pUserConn.dicQuestProcess[eAct][key].iPrevCash.ToString());
                    if (pUserConn.dicQuestProcess[eAct][key].iAfterCash > 0) childLeaf.SetAttribute("iAfterCash", pUserConn.dicQuestProcess[eAct][key].iAfterCash.ToString());

                    child.AppendChild(childLeaf);
                }
            }

            // The backup quest list is a plain list, so it is walked by index rather than by
            // action and key.
            for (int i = 0; i < pUserConn.lstBackUpQuestProcess.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("quest");

                if (pUserConn.lstBackUpQuestProcess[i].iIndex > 0) childLeaf.SetAttribute("iIndex", pUserConn.lstBackUpQuestProcess[i].iIndex.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].iDateKey > 0) childLeaf.SetAttribute("iDateKey", pUserConn.lstBackUpQuestProcess[i].iDateKey.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].iProcess > 0) childLeaf.SetAttribute("iProcess", pUserConn.lstBackUpQuestProcess[i].iProcess.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].iClearCount > 0) childLeaf.SetAttribute("iClearCount", pUserConn.lstBackUpQuestProcess[i].iClearCount.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].bClear == true) childLeaf.SetAttribute("bClear", pUserConn.lstBackUpQuestProcess[i].bClear == true ? "1" : "0");
                if (pUserConn.lstBackUpQuestProcess[i].bReward == true) childLeaf.SetAttribute("bReward", pUserConn.lstBackUpQuestProcess[i].bReward == true ? "1" : "0");
                if (pUserConn.lstBackUpQuestProcess[i].dtRewardTime != m_dtEmptyTime) childLeaf.SetAttribute("dtRewardTime", pUserConn.lstBackUpQuestProcess[i].dtRewardTime.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].iPrevCash > 0) childLeaf.SetAttribute("iPrevCash", pUserConn.lstBackUpQuestProcess[i].iPrevCash.ToString());
                if (pUserConn.lstBackUpQuestProcess[i].iAfterCash > 0) childLeaf.SetAttribute("iAfterCash", pUserConn.lstBackUpQuestProcess[i].iAfterCash.ToString());
                
                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);


            // 상점구매
            child = xmlDoc.CreateElement("buyitems");
            for (int i = 0; i < pUserConn.lstBuyItem.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("buyitem");

                if (pUserConn.lstBuyItem[i] > 0) childLeaf.SetAttribute("iIndex", pUserConn.lstBuyItem[i].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            // 맵팀
            child = xmlDoc.CreateElement("pveteams");
            {
                // The pve team is requested with GetTeam's default second argument, while every
                // other team type passes false. The "pveteams" element is appended even when no
                // team comes back; it is then empty and has no eTeamFormation.
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.pve);
                if (tmpTeam != null)
                {
                    // For the player's own teams, the formation is written unconditionally, even
                    // as 0. The opponent's pvp team written later includes it only when above
                    // zero.
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    // Each dicTeamCharacter key is a byte slot number. Slot 0 is written without
                    // btSlot, so a loader must read a missing btSlot as 0.
                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("pveteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }
            {
                child = xmlDoc.CreateElement("pve2teams");
                // pve2 and each following team type repeat the pve layout; only the e_TeamType and
                // the element and leaf names change. A new team type needs its own block here with
                // unique names and a matching loader entry.
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.pve2, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("pve2team");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }
            {
                child = xmlDoc.CreateElement("pve3teams");
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.pve3, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("pve3team");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            // 파티팀
            child = xmlDoc.CreateElement("pvpteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.pvp, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("pvpteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("challengeteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.challenge, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("challengeteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("goldteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.gold, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("goldteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("expteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.exp, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("expteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("illusionteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.illusion, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("illusionteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("bossteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.boss, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("bossteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("mirrorteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.mirror, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("mirrorteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("timeteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.time, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("timeteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("weekteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.day_of_week, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("weekteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("coopteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam(e_TeamType.guild_coop, false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("coopteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("tournamentteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam((e_TeamType.tournament), false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("tournamentteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }

            child = xmlDoc.CreateElement("newraidteams");
            {
                cTeamInfo tmpTeam = pUserConn.GetTeam((e_TeamType.guild_newraid), false);
                if (tmpTeam != null)
                {
                    child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());

                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("newraidteam");

                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }
                }
                root.AppendChild(child);
            }


            // 마지막으로 선택했던 지역
            child = xmlDoc.CreateElement("listLastselectmaps");

            // The Count check adds nothing to the result: "listLastselectmaps" is appended to root
            // either way, empty when the dictionary has no entries.
            if (pUserConn.dicLastSelect.Count > 0)
            {
                foreach (stMapInfo.e_Type key in pUserConn.dicLastSelect.Keys)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("lastselectmaps");
                    // The stMapInfo.e_Type key is stored as a byte number, and only when above
                    // zero.
                    if (0 < (int)key) childLeaf.SetAttribute("eType", ((byte)key).ToString());
                    if (pUserConn.dicLastSelect[key].iMapIndex > 0) childLeaf.SetAttribute("iMapIndex", pUserConn.dicLastSelect[key].iMapIndex.ToString());
                    if (pUserConn.dicLastSelect[key].dtDate != m_dtEmptyTime) childLeaf.SetAttribute("dtDate", pUserConn.dicLastSelect[key].dtDate.ToString());

                    child.AppendChild(childLeaf);
                }
            }

            root.AppendChild(child);

            // 구매기록  리스트 정보
            child = xmlDoc.CreateElement("listPurchase");

            if (pUserConn.lstPurchaseInfo.Count > 0)
            {
                // Each purchase string gets a leaf, but the attribute only when the string is
                // non-empty. The number of entries is preserved even for empty strings. The iOS
                // and non-consumable lists below follow the same rule.
                foreach (string strInfo in pUserConn.lstPurchaseInfo)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("orderId");
                    if (!string.IsNullOrEmpty(strInfo))
                        childLeaf.SetAttribute("orderId", strInfo);
                    child.AppendChild(childLeaf);
                }
            }

            root.AppendChild(child);



            child = xmlDoc.CreateElement("listiOSPurchase");

            if (pUserConn.lstiOSPurchaseInfo.Count > 0)
            {
                foreach (string strInfo in pUserConn.lstiOSPurchaseInfo)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("iOSPurchaseInfo");
                    if (!string.IsNullOrEmpty(strInfo))
                        childLeaf.SetAttribute("iOSPurchaseInfo", strInfo);
                    child.AppendChild(childLeaf);
                }
            }

            root.AppendChild(child);


            child = xmlDoc.CreateElement("listNoneConsumePurchase");

            if (pUserConn.lstNoneConsumePurchaseInfo.Count > 0)
            {
                foreach (string strInfo in pUserConn.lstNoneConsumePurchaseInfo)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("strNoneConsumePurchase");
                    if (!string.IsNullOrEmpty(strInfo))
                        childLeaf.SetAttribute("strNoneConsumePurchase", strInfo);
                    child.AppendChild(childLeaf);
                }
            }

            root.AppendChild(child);



            // DungeonSaveInfo writes these sections. It receives the document, root, the current
            // child twice and a section name, together with the dungeon info object for that
            // section.
            DungeonSaveInfo(xmlDoc,root,child,child,"dungeon_challenge", pUserConn.pDungeonChallengeInfo);
            DungeonSaveInfo(xmlDoc,root,child,child,"dungeon_boss", pUserConn.pDungeonBossInfo);

            // Time dungeons are saved for each e_Type from gold1 up to but not including max. Each
            // name is built from the integer value, so value 5 gives "dungeon_time5".
            // lstDungeonTimeInfo is indexed by that same integer and must cover the whole range.
            for (int i = (int)CDungeonInfo.e_Type.gold1; i < (int)CDungeonInfo.e_Type.max; i++)
            {
                string strName = "dungeon_time" + i;
                DungeonSaveInfo(xmlDoc, root, child, child, strName, pUserConn.lstDungeonTimeInfo[i]);
            }

            /////////////////////////////
            //
            // pvp, 3v3
            /////////////////////////////
            child = xmlDoc.CreateElement("pvpInfo");
            // The pvpInfo element starts with three keys read from the local user and game mode:
            // the enemy pvp key, the 3v3 user sequence and the enemy sequence.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iEnemyPvpKey > 0) child.SetAttribute("iEnemyPvpKey", CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iEnemyPvpKey.ToString());
            if (CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq > 0) child.SetAttribute("l3v3UserSeq", CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq.ToString());
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq > 0) child.SetAttribute("lEnemySeq", CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq.ToString());


            CUserControl pUserCont = (CUserControl)CClient.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            // The opponent is looked up by l3v3UserSeq first, and by lEnemySeq only when that
            // lookup returns null. If neither is found, only the three keys above are written and
            // the element is still appended.
            CUser pUser = pUserCont.GetUser(CClient.Instance.pGameMode.l3v3UserSeq);
            if (pUser == null)
                pUser = pUserCont.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);

            if (pUser != null)
            {
                // These opponent fields go on the same pvpInfo element as the keys. strName and
                // iEmblem are read from the opponent's pUserInfo.
                if (pUser.lUserSeq > 0) child.SetAttribute("lUserSeq", pUser.lUserSeq.ToString());
                if ((int)pUser.eFriendType > 0)
                    child.SetAttribute("eFriendType", ((byte)pUser.eFriendType).ToString());
                if (!string.IsNullOrEmpty(pUser.pUserInfo.strName)) child.SetAttribute("strName", pUser.pUserInfo.strName);
                if (pUser.pUserInfo.iEmblem > 0) child.SetAttribute("iEmblem", pUser.pUserInfo.iEmblem.ToString());
                if (0 < (int)pUser.pUserInfo.eArenaRank) child.SetAttribute("eArenaRank", ((byte)pUser.pUserInfo.eArenaRank).ToString());


                // The opponent's characters are written only when their pvp team exists, because
                // that loop sits inside this check.
                cTeamInfo tmpTeam = pUser.pUserInfo.GetTeam(e_TeamType.pvp, false);
                if (tmpTeam != null)
                {
                    // This formation is written only when above zero, unlike the player's own team
                    // sections.
                    if (0 < (int)tmpTeam.eTeamFormation) child.SetAttribute("eTeamFormation", ((byte)tmpTeam.eTeamFormation).ToString());
                    foreach (byte key in tmpTeam.dicTeamCharacter.Keys)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("pvpteam");
                        if (tmpTeam.dicTeamCharacter[key].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", tmpTeam.dicTeamCharacter[key].iCharacterIndex.ToString());
                        if (key > 0) childLeaf.SetAttribute("btSlot", key.ToString());

                        child.AppendChild(childLeaf);
                    }

                    // All of the opponent's characters are written, not just team members. Each
                    // carries grade data and bot combat stats from pPlayerInfo, and every value is
                    // written only when positive.
                    for (int t = 0; t < pUser.pUserInfo.lstCharacter.Count; t++)
                    {
                        XmlElement childLeaf = xmlDoc.CreateElement("character");
                        CCharacter pInfoChar = pUser.pUserInfo.lstCharacter[t];

                        if (pInfoChar.iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", pInfoChar.iCharacterIndex.ToString());
                        if (pInfoChar.iSkin > 0) childLeaf.SetAttribute("iSkin", pInfoChar.iSkin.ToString());
                        if (pInfoChar.btGrade > 0) childLeaf.SetAttribute("btGrade", pInfoChar.btGrade.ToString());
                        if (pInfoChar.btMastery > 0) childLeaf.SetAttribute("btMastery", pInfoChar.btMastery.ToString());
                        if (pInfoChar.btMasterRank > 0) childLeaf.SetAttribute("btMasterRank", pInfoChar.btMasterRank.ToString());
                        if (pInfoChar.pPlayerInfo.biBotAttack > 0) childLeaf.SetAttribute("biBotAttack", pInfoChar.pPlayerInfo.biBotAttack.ToString());
                        if (pInfoChar.pPlayerInfo.biBotDefence > 0) childLeaf.SetAttribute("biBotDefence", pInfoChar.pPlayerInfo.biBotDefence.ToString());
                        if (pInfoChar.pPlayerInfo.biBotMaxHP > 0) childLeaf.SetAttribute("biBotMaxHP", pInfoChar.pPlayerInfo.biBotMaxHP.ToString());
                        if (pInfoChar.pPlayerInfo.iBotCriticalPercent > 0) childLeaf.SetAttribute("iBotCriticalPercent", pInfoChar.pPlayerInfo.iBotCriticalPercent.ToString());
                        if (pInfoChar.pPlayerInfo.iBotCriticalAttack > 0) childLeaf.SetAttribute("iBotCriticalAttack", pInfoChar.pPlayerInfo.iBotCriticalAttack.ToString());
                        if (pInfoChar.pPlayerInfo.iBotAttackSpeed > 0) childLeaf.SetAttribute("iBotAttackSpeed", pInfoChar.pPlayerInfo.iBotAttackSpeed.ToString());
                        if (pInfoChar.pPlayerInfo.iBotMoveSpeed > 0) childLeaf.SetAttribute("iBotMoveSpeed", pInfoChar.pPlayerInfo.iBotMoveSpeed.ToString());
                        if (pInfoChar.pPlayerInfo.iBotDefencePenetrate > 0) childLeaf.SetAttribute("iBotDefencePenetrate", pInfoChar.pPlayerInfo.iBotDefencePenetrate.ToString());
                        if (pInfoChar.pPlayerInfo.iBotDefenceMastery > 0) childLeaf.SetAttribute("iBotDefenceMastery", pInfoChar.pPlayerInfo.iBotDefenceMastery.ToString());

                        // Skill power is read at slots 1, 2, 5, 11, 21 and 25 and always written,
                        // even as 0. Attribute names embed the slot number, so reading another
                        // slot needs a new attribute name.
                        childLeaf.SetAttribute("btSkill1", pInfoChar.GetSkillPowerAtSlot(1).ToString());
                        childLeaf.SetAttribute("btSkill2", pInfoChar.GetSkillPowerAtSlot(2).ToString());
                        childLeaf.SetAttribute("btSkill5", pInfoChar.GetSkillPowerAtSlot(5).ToString());
                        childLeaf.SetAttribute("btSkill11", pInfoChar.GetSkillPowerAtSlot(11).ToString());
                        childLeaf.SetAttribute("btSkill21", pInfoChar.GetSkillPowerAtSlot(21).ToString());
                        childLeaf.SetAttribute("btSkill25", pInfoChar.GetSkillPowerAtSlot(25).ToString());

                        child.AppendChild(childLeaf);
                    }
                }
            }

            root.AppendChild(child);

            // 상점 데이터
            child = xmlDoc.CreateElement("shopInfo");
            // The shopInfo element holds daily exchange counters as attributes, each written only
            // when positive.
            if (pUserConn.pShopSaveInfo.iTodayRubyToGold > 0) child.SetAttribute("iTodayRubyToGold", pUserConn.pShopSaveInfo.iTodayRubyToGold.ToString());
            if (pUserConn.pShopSaveInfo.iTodayRubyToLife > 0) child.SetAttribute("iTodayRubyToLife", pUserConn.pShopSaveInfo.iTodayRubyToLife.ToString());
            if (pUserConn.pShopSaveInfo.btRubyToGoldCount > 0) child.SetAttribute("btRubyToGoldCount", pUserConn.pShopSaveInfo.btRubyToGoldCount.ToString());
            if (pUserConn.pShopSaveInfo.btRubyToLifeCount > 0) child.SetAttribute("btRubyToLifeCount", pUserConn.pShopSaveInfo.btRubyToLifeCount.ToString());
            if (pUserConn.pShopSaveInfo.btExchangeRubyToLifeCount > 0) child.SetAttribute("btExchangeRubyToLifeCount", pUserConn.pShopSaveInfo.btExchangeRubyToLifeCount.ToString());
            if (pUserConn.pShopSaveInfo.btExchangeRubyToGoldCount > 0) child.SetAttribute("btExchangeRubyToGoldCount", pUserConn.pShopSaveInfo.btExchangeRubyToGoldCount.ToString());
            if (pUserConn.pShopSaveInfo.btExchangeAutoClearCount > 0) child.SetAttribute("btExchangeAutoClearCount", pUserConn.pShopSaveInfo.btExchangeAutoClearCount.ToString());
            if (pUserConn.pShopSaveInfo.btExchangeHardResetCount > 0) child.SetAttribute("btExchangeHardResetCount", pUserConn.pShopSaveInfo.btExchangeHardResetCount.ToString());

            if (pUserConn.pShopSaveInfo.iFreeGachaGoldKey > 0) child.SetAttribute("iFreeGachaGoldKey", pUserConn.pShopSaveInfo.iFreeGachaGoldKey.ToString());
            if (pUserConn.pShopSaveInfo.iFreeGachaRubyKey > 0) child.SetAttribute("iFreeGachaRubyKey", pUserConn.pShopSaveInfo.iFreeGachaRubyKey.ToString());
            // Free-gacha dates are written only when set, using the culture-dependent default
            // DateTime text.
            if (pUserConn.pShopSaveInfo.dtFreeGachaGold != m_dtEmptyTime) child.SetAttribute("dtFreeGachaGold", pUserConn.pShopSaveInfo.dtFreeGachaGold.ToString());
            if (pUserConn.pShopSaveInfo.btFreeGachaGold > 0) child.SetAttribute("btFreeGachaGold", pUserConn.pShopSaveInfo.btFreeGachaGold.ToString());
            if (pUserConn.pShopSaveInfo.dtFreeGachaRuby != m_dtEmptyTime) child.SetAttribute("dtFreeGachaRuby", pUserConn.pShopSaveInfo.dtFreeGachaRuby.ToString());
            if (pUserConn.pShopSaveInfo.btFreeGachaRuby > 0) child.SetAttribute("btFreeGachaRuby", pUserConn.pShopSaveInfo.btFreeGachaRuby.ToString());
            if (pUserConn.pShopSaveInfo.btGachaGoldCount > 0) child.SetAttribute("btGachaGoldCount", pUserConn.pShopSaveInfo.btGachaGoldCount.ToString());
            if (pUserConn.pShopSaveInfo.btGachaRubyCount > 0) child.SetAttribute("btGachaRubyCount", pUserConn.pShopSaveInfo.btGachaRubyCount.ToString());

            if (pUserConn.pShopSaveInfo.lGachaCharacterDateKey > 0) child.SetAttribute("lGachaCharacterDateKey", pUserConn.pShopSaveInfo.lGachaCharacterDateKey.ToString());
            if (pUserConn.pShopSaveInfo.iGachaCharacterCount > 0) child.SetAttribute("iGachaCharacterCount", pUserConn.pShopSaveInfo.iGachaCharacterCount.ToString());
            if (pUserConn.pShopSaveInfo.iGachaCharacterRewardCount > 0) child.SetAttribute("iGachaCharacterRewardCount", pUserConn.pShopSaveInfo.iGachaCharacterRewardCount.ToString());

            if (pUserConn.pShopSaveInfo.iFreeCoreGoldKey > 0) child.SetAttribute("iFreeCoreGoldKey", pUserConn.pShopSaveInfo.iFreeCoreGoldKey.ToString());
            if (pUserConn.pShopSaveInfo.iFreeCoreRubyKey > 0) child.SetAttribute("iFreeCoreRubyKey", pUserConn.pShopSaveInfo.iFreeCoreRubyKey.ToString());
            if (pUserConn.pShopSaveInfo.dtFreeCoreGold != m_dtEmptyTime) child.SetAttribute("dtFreeCoreGold", pUserConn.pShopSaveInfo.dtFreeCoreGold.ToString());
            if (pUserConn.pShopSaveInfo.btFreeCoreGold > 0) child.SetAttribute("btFreeCoreGold", pUserConn.pShopSaveInfo.btFreeCoreGold.ToString());
            if (pUserConn.pShopSaveInfo.dtFreeCoreRuby != m_dtEmptyTime) child.SetAttribute("dtFreeCoreRuby", pUserConn.pShopSaveInfo.dtFreeCoreRuby.ToString());
            if (pUserConn.pShopSaveInfo.btFreeCoreRuby > 0) child.SetAttribute("btFreeCoreRuby", pUserConn.pShopSaveInfo.btFreeCoreRuby.ToString());
            if (pUserConn.pShopSaveInfo.btCoreGoldCount > 0) child.SetAttribute("btCoreGoldCount", pUserConn.pShopSaveInfo.btCoreGoldCount.ToString());
            if (pUserConn.pShopSaveInfo.btCoreRubyCount > 0) child.SetAttribute("btCoreRubyCount", pUserConn.pShopSaveInfo.btCoreRubyCount.ToString());

            // Each slot-keyed shop dictionary becomes leaves with its own element name, all under
            // the single shopInfo element. A loader tells them apart only by element name.
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopGold.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopgold");
                if (key > 0) childLeaf.SetAttribute("slot", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopGold[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicShopGold[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopRuby.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopruby");
                if (key > 0) childLeaf.SetAttribute("slot", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopRuby[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicShopRuby[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopHoner.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shophoner");
                if (key > 0) childLeaf.SetAttribute("slot", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopHoner[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicShopHoner[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopWinner.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopwinner");
                if (key > 0) childLeaf.SetAttribute("slot", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopWinner[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicShopWinner[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopChallenge.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopchallenge");
                if (key > 0) childLeaf.SetAttribute("slot", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopChallenge[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicShopChallenge[key].ToString());

                child.AppendChild(childLeaf);
            }
            // The reset dictionaries use "key" with "count" or "time" as attribute names instead
            // of "slot" and "datekey".
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopResetcount.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopresetcount");
                if (key > 0) childLeaf.SetAttribute("key", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopResetcount[key] > 0) childLeaf.SetAttribute("count", pUserConn.pShopSaveInfo.dicShopResetcount[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (byte key in pUserConn.pShopSaveInfo.dicShopResetTime.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shopresettime");
                if (key > 0) childLeaf.SetAttribute("key", key.ToString());
                if (pUserConn.pShopSaveInfo.dicShopResetTime[key] > 0) childLeaf.SetAttribute("time", pUserConn.pShopSaveInfo.dicShopResetTime[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (int key in pUserConn.pShopSaveInfo.dicDailyEvent.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("dailyevent");
                if (key > 0) childLeaf.SetAttribute("index", key.ToString());
                if (pUserConn.pShopSaveInfo.dicDailyEvent[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicDailyEvent[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (int key in pUserConn.pShopSaveInfo.dicSpecialEvent.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("specialevent");
                if (key > 0) childLeaf.SetAttribute("index", key.ToString());
                if (pUserConn.pShopSaveInfo.dicSpecialEvent[key] > 0) childLeaf.SetAttribute("count", pUserConn.pShopSaveInfo.dicSpecialEvent[key].ToString());

                child.AppendChild(childLeaf);
            }
            foreach (int key in pUserConn.pShopSaveInfo.dicSpecialReward.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("specialreward");
                if (key > 0) childLeaf.SetAttribute("index", key.ToString());
                if (pUserConn.pShopSaveInfo.dicSpecialReward[key] > 0) childLeaf.SetAttribute("datekey", pUserConn.pShopSaveInfo.dicSpecialReward[key].ToString());

                child.AppendChild(childLeaf);
            }

            // dicSpecialDate maps a date key to a list of indices, and each index becomes its own
            // leaf that repeats the date key. Key 5 holding indices 1 and 2 gives two
            // "specialdate" leaves.
            foreach (int key in pUserConn.pShopSaveInfo.dicSpecialDate.Keys)
            {
                for (int i = 0; i < pUserConn.pShopSaveInfo.dicSpecialDate[key].Count; i++)
                {
                    XmlElement childLeaf = xmlDoc.CreateElement("specialdate");

                    if (key > 0) childLeaf.SetAttribute("datekey", key.ToString());
                    if (pUserConn.pShopSaveInfo.dicSpecialDate[key][i] > 0) childLeaf.SetAttribute("index", pUserConn.pShopSaveInfo.dicSpecialDate[key][i].ToString());

                    child.AppendChild(childLeaf);
                }
            }

            // Shop tabs are flattened the same way: one leaf per cShopTab, with its section key
            // repeated as "section".
            foreach (int key in pUserConn.pShopSaveInfo.dicShopTab.Keys)
            {
                for (int i = 0; i < pUserConn.pShopSaveInfo.dicShopTab[key].Count; i++)
                {
                    cShopTab cTab = pUserConn.pShopSaveInfo.dicShopTab[key][i];
                    XmlElement childLeaf = xmlDoc.CreateElement("shoptab");

                    if (key > 0) childLeaf.SetAttribute("section", key.ToString());
                    if (cTab.iItemIndex > 0) childLeaf.SetAttribute("itemindex", cTab.iItemIndex.ToString());
                    if (cTab.iItemCount > 0) childLeaf.SetAttribute("itemcount", cTab.iItemCount.ToString());
                    if (cTab.btSlot > 0) childLeaf.SetAttribute("slot", cTab.btSlot.ToString());
                    if (cTab.iPrice > 0) childLeaf.SetAttribute("price", cTab.iPrice.ToString());

                    child.AppendChild(childLeaf);
                }
            }

            // For dicRandom, the dictionary key is not written. Only iIndex, iKey and iCount from
            // each value are saved.
            foreach (int key in pUserConn.pShopSaveInfo.dicRandom.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("shoprandom");
                if (pUserConn.pShopSaveInfo.dicRandom[key].iIndex > 0) childLeaf.SetAttribute("index", pUserConn.pShopSaveInfo.dicRandom[key].iIndex.ToString());
                if (pUserConn.pShopSaveInfo.dicRandom[key].iKey > 0) childLeaf.SetAttribute("key", pUserConn.pShopSaveInfo.dicRandom[key].iKey.ToString());
                if (pUserConn.pShopSaveInfo.dicRandom[key].iCount > 0) childLeaf.SetAttribute("count", pUserConn.pShopSaveInfo.dicRandom[key].iCount.ToString());

                child.AppendChild(childLeaf);
            }

            foreach (int key in pUserConn.pShopSaveInfo.dicSpecialPackage.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("specialpackage");

                if (key > 0) childLeaf.SetAttribute("index", key.ToString());
                if (pUserConn.pShopSaveInfo.dicSpecialPackage[key] > 0) childLeaf.SetAttribute("key", pUserConn.pShopSaveInfo.dicSpecialPackage[key].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            // 우편정보
            List<stMailInfo> listMail = pUserConn.GetMailList();

            // Mail comes from GetMailList, in the order that method returns.
            child = xmlDoc.CreateElement("listMail");
            for (int i = 0; i < listMail.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("mailitem");

                if (listMail[i].lMailSeq > 0) childLeaf.SetAttribute("lMailSeq", listMail[i].lMailSeq.ToString());
                if (!string.IsNullOrEmpty(listMail[i].strTitle)) childLeaf.SetAttribute("title", listMail[i].strTitle);
                if (listMail[i].iTitle > 0) childLeaf.SetAttribute("code", listMail[i].iTitle.ToString());
                if (listMail[i].dtEndDate != m_dtEmptyTime) childLeaf.SetAttribute("enddate", listMail[i].dtEndDate.ToString());
                if (listMail[i].dtReceiveDate != m_dtEmptyTime) childLeaf.SetAttribute("dtReceiveDate", listMail[i].dtReceiveDate.ToString());
                if (listMail[i].iItemIndex > 0) childLeaf.SetAttribute("itemindex", listMail[i].iItemIndex.ToString());
                if (listMail[i].iItemCount > 0) childLeaf.SetAttribute("itemcount", listMail[i].iItemCount.ToString());
                if (0 < listMail[i].btItemType) childLeaf.SetAttribute("btItemType", listMail[i].btItemType.ToString());
                // Mail flags go through bool.ToString and are saved as "True", not the "1" used in
                // most sections. A loader must parse each format where it appears.
                if (listMail[i].bCheck == true) childLeaf.SetAttribute("check", listMail[i].bCheck.ToString());
                if (listMail[i].bReceive == true) childLeaf.SetAttribute("receive", listMail[i].bReceive.ToString());
                if (listMail[i].bServerTime2 == true) childLeaf.SetAttribute("bServerTime2", listMail[i].bServerTime2.ToString());
                if (listMail[i].iDateKey > 0) childLeaf.SetAttribute("iDateKey", listMail[i].iDateKey.ToString());
                if (0 < listMail[i].btDateType) childLeaf.SetAttribute("btDateType", listMail[i].btDateType.ToString());

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);


            // 실시간 아이템
            List<stLiveItem> listItem = pUserConn.lstLiveItem;

            child = xmlDoc.CreateElement("listLiveItem");
            for (int i = 0; i < listItem.Count; i++)
            {
                // A live item is skipped when its eLiveType is FIRST_TIME_USING or any member
                // declared after it. Its position in the enum decides whether it is saved.
                if(listItem[i].eLiveType >= eLiveType.FIRST_TIME_USING)
                    continue;

                XmlElement childLeaf = xmlDoc.CreateElement("liveitem");

                // fItemValue is written only when positive, with culture-dependent number text.
                if (listItem[i].fItemValue > 0) childLeaf.SetAttribute("fItemValue", listItem[i].fItemValue.ToString());
                if (!string.IsNullOrEmpty(listItem[i].strComment)) childLeaf.SetAttribute("strComment", listItem[i].strComment);
                if (0 < (int)listItem[i].eSection) childLeaf.SetAttribute("eSection", ((byte)listItem[i].eSection).ToString());
                if (0 < (int)listItem[i].eLiveType) childLeaf.SetAttribute("eLiveType", ((byte)listItem[i].eLiveType).ToString());
                if (listItem[i].dtUseDate != m_dtEmptyTime) childLeaf.SetAttribute("dtUseDate", listItem[i].dtUseDate.ToString());
                if (listItem[i].dtEndDate != m_dtEmptyTime) childLeaf.SetAttribute("dtEndDate", listItem[i].dtEndDate.ToString());
                if (listItem[i].dtServerDate != m_dtEmptyTime) childLeaf.SetAttribute("dtServerDate", listItem[i].dtServerDate.ToString());
                if (listItem[i].dtClientEndDate != m_dtEmptyTime) childLeaf.SetAttribute("dtClientEndDate", listItem[i].dtClientEndDate.ToString());
                if (listItem[i].iSecond > 0) childLeaf.SetAttribute("iSecond", listItem[i].iSecond.ToString());
                if (listItem[i].iCodeName > 0) childLeaf.SetAttribute("iCodeName", listItem[i].iCodeName.ToString());
                if (listItem[i].iCodeExplain > 0) childLeaf.SetAttribute("iCodeExplain", listItem[i].iCodeExplain.ToString());
                if (!string.IsNullOrEmpty(listItem[i].strIcon)) childLeaf.SetAttribute("strIcon", listItem[i].strIcon);
                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);


            // 첫구매 상품리스트
            child = xmlDoc.CreateElement("firstbuyevents");
            // Only positive shop indices get the shopindex attribute. The leaf itself is always
            // appended.
            for (int i = 0; i < pUserConn.lstFirstBuyEvent.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("firstbuyevent");

                if (pUserConn.lstFirstBuyEvent[i] > 0) childLeaf.SetAttribute("shopindex", pUserConn.lstFirstBuyEvent[i].ToString());
                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            // 주사위 이벤트

            child = xmlDoc.CreateElement("lstDiceRecord");
            for (int i = 0; i < pUserConn.lstDiceRecord.Count; i++)
            {
                // The section and its leaves are both named "lstDiceRecord".
                XmlElement childLeaf = xmlDoc.CreateElement("lstDiceRecord");
                if (pUserConn.lstDiceRecord[i] > 0) childLeaf.SetAttribute("index", pUserConn.lstDiceRecord[i].ToString());
                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            // 단일상품 정보
            child = xmlDoc.CreateElement("BuyPackageOnlyOneItem");

            // The four package sections share the leaf name "buypack" and the attribute
            // "iShopIndex". The first three store a numeric lDate; BuyPackageDayDate stores a
            // DateTime dtDate instead.
            foreach (int key in pUserConn.dicBuyPackageOnlyOneItem.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("buypack");
                if (key > 0) childLeaf.SetAttribute("iShopIndex", key.ToString());
                if (pUserConn.dicBuyPackageOnlyOneItem[key] > 0) childLeaf.SetAttribute("lDate", pUserConn.dicBuyPackageOnlyOneItem[key].ToString());

                child.AppendChild(childLeaf);
            }



            root.AppendChild(child);



            child = xmlDoc.CreateElement("BuyPackageSpecialItem");

            foreach (int key in pUserConn.dicBuyPackageSpecialItem.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("buypack");
                if (key > 0) childLeaf.SetAttribute("iShopIndex", key.ToString());
                if (pUserConn.dicBuyPackageSpecialItem[key] > 0) childLeaf.SetAttribute("lDate", pUserConn.dicBuyPackageSpecialItem[key].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            child = xmlDoc.CreateElement("BuyPackageDayItem");

            foreach (int key in pUserConn.dicBuyPackageDayItem.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("buypack");
                if (key > 0) childLeaf.SetAttribute("iShopIndex", key.ToString());
                if (pUserConn.dicBuyPackageDayItem[key] > 0) childLeaf.SetAttribute("lDate", pUserConn.dicBuyPackageDayItem[key].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            child = xmlDoc.CreateElement("BuyPackageDayDate");

            foreach (int key in pUserConn.dicBuyPackageDayDate.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("buypack");
                if (key > 0) childLeaf.SetAttribute("iShopIndex", key.ToString());
                if (pUserConn.dicBuyPackageDayDate[key] != m_dtEmptyTime) childLeaf.SetAttribute("dtDate", pUserConn.dicBuyPackageDayDate[key].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            // 응모권

            child = xmlDoc.CreateElement("lstEventEntry");

            // Event entries are written in list order, one "entry" leaf each.
            for (int i = 0; i < pUserConn.lstEventEntry.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("entry");
                if (pUserConn.lstEventEntry[i].iEventIndex > 0) childLeaf.SetAttribute("iEventIndex", pUserConn.lstEventEntry[i].iEventIndex.ToString());
                if (pUserConn.lstEventEntry[i].iItemIndex > 0) childLeaf.SetAttribute("iItemIndex", pUserConn.lstEventEntry[i].iItemIndex.ToString());
                if (pUserConn.lstEventEntry[i].iEntryCount > 0) childLeaf.SetAttribute("iEntryCount", pUserConn.lstEventEntry[i].iEntryCount.ToString());
                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);

            child = xmlDoc.CreateElement("lstTrainingHunter");

            // Training hunters are written as "hunter" leaves. fTime appears only when positive.
            for (int i = 0; i < pUserConn.lstTrainingHunter.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("hunter");
                if (pUserConn.lstTrainingHunter[i].iSlot > 0) childLeaf.SetAttribute("iSlot", pUserConn.lstTrainingHunter[i].iSlot.ToString());
                if (pUserConn.lstTrainingHunter[i].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", pUserConn.lstTrainingHunter[i].iCharacterIndex.ToString());
                if (pUserConn.lstTrainingHunter[i].fTime > 0) childLeaf.SetAttribute("fTime", pUserConn.lstTrainingHunter[i].fTime.ToString());
                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            // The leaf name "item" here matches the one in the items section; only the enclosing
            // element separates them.
            child = xmlDoc.CreateElement("lstTrainingItem");

            for (int i = 0; i < pUserConn.lstTrainingItem.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("item");
                if (pUserConn.lstTrainingItem[i].iItemIndex > 0) childLeaf.SetAttribute("iItemIndex", pUserConn.lstTrainingItem[i].iItemIndex.ToString());
                if (pUserConn.lstTrainingItem[i].biItemCount > 0) childLeaf.SetAttribute("biItemCount", pUserConn.lstTrainingItem[i].biItemCount.ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);


            child = xmlDoc.CreateElement("dicFriendSummonUse");

            // Friend-summon entries are keyed by a long user sequence. Each maps to a date key
            // written as lDateKey.
            foreach (long key in pUserConn.dicFriendSummonUse.Keys)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("summon");
                if (key > 0) childLeaf.SetAttribute("lUserSeq", key.ToString());
                if (pUserConn.dicFriendSummonUse[key] > 0) childLeaf.SetAttribute("lDateKey", pUserConn.dicFriendSummonUse[key].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            child = xmlDoc.CreateElement("lstGuildRaidUserSeq");

            // Guild raid sequences are written in list order under "raidseq" leaves.
            for (int i = 0; i < pUserConn.lstGuildRaidUserSeq.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("raidseq");
                if (pUserConn.lstGuildRaidUserSeq[i] > 0) childLeaf.SetAttribute("seq", pUserConn.lstGuildRaidUserSeq[i].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            child = xmlDoc.CreateElement("lReturnStageGoKey");

            // The lReturnStageGoKey array has a fixed length, and the index is saved as "slot"
            // only when above zero. A length-3 array gives leaves with no slot, slot "1" and slot
            // "2", so a loader reads a missing slot as 0.
            for (int i = 0; i < pUserConn.lReturnStageGoKey.Length; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("key");
                if (i > 0) childLeaf.SetAttribute("slot", i.ToString());
                if (pUserConn.lReturnStageGoKey[i] > 0) childLeaf.SetAttribute("seq", pUserConn.lReturnStageGoKey[i].ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            child = xmlDoc.CreateElement("listMagoResetRecord");

            // Reset records are written in list order. dtDate is included only when set.
            for (int i = 0; i < pUserConn.lstMagoResetRecord.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("mago");

                if (pUserConn.lstMagoResetRecord[i].iCharacterIndex > 0) childLeaf.SetAttribute("iCharacterIndex", pUserConn.lstMagoResetRecord[i].iCharacterIndex.ToString());
                if (pUserConn.lstMagoResetRecord[i].btGrade > 0) childLeaf.SetAttribute("btGrade", pUserConn.lstMagoResetRecord[i].btGrade.ToString());
                if (pUserConn.lstMagoResetRecord[i].btMastery > 0) childLeaf.SetAttribute("btMastery", pUserConn.lstMagoResetRecord[i].btMastery.ToString());
                if (pUserConn.lstMagoResetRecord[i].btMasterRank > 0) childLeaf.SetAttribute("btMasterRank", pUserConn.lstMagoResetRecord[i].btMasterRank.ToString());
                if (pUserConn.lstMagoResetRecord[i].iOblivion > 0) childLeaf.SetAttribute("iOblivion", pUserConn.lstMagoResetRecord[i].iOblivion.ToString());
                if (pUserConn.lstMagoResetRecord[i].iPriceOblivion > 0) childLeaf.SetAttribute("iPriceOblivion", pUserConn.lstMagoResetRecord[i].iPriceOblivion.ToString());
                if (pUserConn.lstMagoResetRecord[i].iAfterOblivion > 0) childLeaf.SetAttribute("iAfterOblivion", pUserConn.lstMagoResetRecord[i].iAfterOblivion.ToString());
                if (pUserConn.lstMagoResetRecord[i].biMago > 0) childLeaf.SetAttribute("biMago", pUserConn.lstMagoResetRecord[i].biMago.ToString());
                if (pUserConn.lstMagoResetRecord[i].iVersion > 0) childLeaf.SetAttribute("iVersion", pUserConn.lstMagoResetRecord[i].iVersion.ToString());
                if (pUserConn.lstMagoResetRecord[i].dtDate != m_dtEmptyTime) childLeaf.SetAttribute("dtDate", pUserConn.lstMagoResetRecord[i].dtDate.ToString());

                child.AppendChild(childLeaf);
            }

            root.AppendChild(child);

            child = xmlDoc.CreateElement("listUserChat");
            // Guild chat entries keep only their date and message text. Empty messages leave no
            // attribute.
            for (int i = 0; i < pUserConn.lstUserGuildChat.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("UserChat");

                if (pUserConn.lstUserGuildChat[i].dtDate != m_dtEmptyTime) childLeaf.SetAttribute("dtDate", pUserConn.lstUserGuildChat[i].dtDate.ToString());
                if (!string.IsNullOrEmpty(pUserConn.lstUserGuildChat[i].strMessage)) childLeaf.SetAttribute("strMessage", pUserConn.lstUserGuildChat[i].strMessage);

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);

            /////////////////////////////////////////////////
            // reserve list
            child = xmlDoc.CreateElement("listUserReservePair");
            // Only the client part of each reserve pair is saved. Its flags use bool.ToString,
            // giving "True". btHour and btMinute are omitted at zero, so a loader must default
            // them to 0.
            for (int i = 0; i < pUserConn.lstUserReservePair.Count; i++)
            {
                XmlElement childLeaf = xmlDoc.CreateElement("userReserve");

                if (pUserConn.lstUserReservePair[i].client.lSeq > 0) childLeaf.SetAttribute("lSeq", pUserConn.lstUserReservePair[i].client.lSeq.ToString());
                if (pUserConn.lstUserReservePair[i].client.iIndex > 0) childLeaf.SetAttribute("iIndex", pUserConn.lstUserReservePair[i].client.iIndex.ToString());
                if (pUserConn.lstUserReservePair[i].client.dtTime != m_dtEmptyTime) childLeaf.SetAttribute("dtTime", pUserConn.lstUserReservePair[i].client.dtTime.ToString());

                if (pUserConn.lstUserReservePair[i].client.bAfterNoon) childLeaf.SetAttribute("bAfterNoon", pUserConn.lstUserReservePair[i].client.bAfterNoon.ToString());
                if (pUserConn.lstUserReservePair[i].client.btHour > 0) childLeaf.SetAttribute("btHour", pUserConn.lstUserReservePair[i].client.btHour.ToString());
                if (pUserConn.lstUserReservePair[i].client.btMinute > 0) childLeaf.SetAttribute("btMinute", pUserConn.lstUserReservePair[i].client.btMinute.ToString());

                if (pUserConn.lstUserReservePair[i].client.bRepeat0) childLeaf.SetAttribute("bRepeat0", pUserConn.lstUserReservePair[i].client.bRepeat0.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat1) childLeaf.SetAttribute("bRepeat1", pUserConn.lstUserReservePair[i].client.bRepeat1.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat2) childLeaf.SetAttribute("bRepeat2", pUserConn.lstUserReservePair[i].client.bRepeat2.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat3) childLeaf.SetAttribute("bRepeat3", pUserConn.lstUserReservePair[i].client.bRepeat3.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat4) childLeaf.SetAttribute("bRepeat4", pUserConn.lstUserReservePair[i].client.bRepeat4.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat5) childLeaf.SetAttribute("bRepeat5", pUserConn.lstUserReservePair[i].client.bRepeat5.ToString());
                if (pUserConn.lstUserReservePair[i].client.bRepeat6) childLeaf.SetAttribute("bRepeat6", pUserConn.lstUserReservePair[i].client.bRepeat6.ToString());

                child.AppendChild(childLeaf);
            }
            root.AppendChild(child);

            // Root is attached last, so the document has exactly the declaration followed by one
            // root element.
            xmlDoc.AppendChild(root);
        }

        // m_lFileNumber rises on every save, so each save writes a new name. A counter at 4
        // becomes 5, giving m_strFile followed by 5 and m_strExtention, joined to
        // m_strAndroidFilePath with a "/".
        m_lFileNumber++;
        string strNewFileName = m_strFile + m_lFileNumber + m_strExtention;
        string strNewPath = m_strAndroidFilePath;
        strNewPath += "/";
        // If the extension contains ".xml", XmlDocument.Save writes plain XML to the path. Any
        // other extension converts OuterXml with Encoding.Default and passes it to
        // CBitcryptor.EncryptByteToFile, using SAVE_CRYPT_PREFIX plus the file name as the third
        // argument.
        if (m_strExtention.Contains(".xml"))
        {
            string strPath = strNewPath + strNewFileName;
            xmlDoc.Save(strPath);
        }
        else
        {
            // This path is built from the same pieces as strNewFileName above, so both branches
            // write to the same location.
            string strPath = strNewPath + m_strFile + m_lFileNumber + m_strExtention;
            byte[] bytesPack = System.Text.Encoding.Default.GetBytes(xmlDoc.OuterXml);

            CBitcryptor.EncryptByteToFile(bytesPack, strPath, SAVE_CRYPT_PREFIX + Path.GetFileName(strPath));
        }

        // The upload depends only on this call's m_bSaveToCloud. The platform and account
        // condition is checked again because an explicit request sets the flag without checking
        // for an account.
        if (m_bSaveToCloud == true)
        {
            // 클라우드 저장!
            if ((m_eCloudPlatform == e_CloudPlatform.demon &&(!string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudEmail) || !string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudGameID))) || (m_eCloudPlatform == e_CloudPlatform.facebook && FacebookManager2.newInstance.IsLogin() && !string.IsNullOrEmpty(FacebookManager2.newInstance.m_strProviderUID)))
            {
                // The form is posted to CDefine.ACCOUNT_URL with the command "datacloudsave" and
                // the user sequence from the user object.
                WWWForm form = new WWWForm();
                form.AddField("cmd", "datacloudsave");
                form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

                // On demon, the cloud game ID is sent and the email is the fallback when the game
                // ID is empty. On facebook, the provider UID goes into the same "email" field.
                if (m_eCloudPlatform == e_CloudPlatform.demon)
                {
                    string strCloudId = CSingleton<CFileControl>.Instance.strCloudGameID;
                    if (string.IsNullOrEmpty(strCloudId))
                        strCloudId = CSingleton<CFileControl>.Instance.strCloudEmail;

                    form.AddField("email", strCloudId);
                }
                else
                    form.AddField("email", FacebookManager2.newInstance.m_strProviderUID);


                // "type" carries CDefine.iCloudType, while "storetype" below carries
                // CDefine.STORETYPE as a byte number.
                form.AddField("type", CDefine.iCloudType);
                // DateTime 대신 직접 time 문자열 만들어 넘김 (171116 맥 , 윈도우 time 처리 방식이 달라서 적용함)
                form.AddField("time", CSingletonMono<CWebManager>.newInstance.GetServerTime2().ToString("yyMMddHHmmss"));

                // "length" is OuterXml.Length, a count of UTF-16 characters, not bytes.
                form.AddField("length", xmlDoc.OuterXml.Length);
                form.AddField("data", xmlDoc.OuterXml);

                // The cast to long drops the fraction of the play time, so 3600.9 is sent as 3600.
                form.AddField("playtime", ((long)CSingleton<CGlobalUI>.Instance.dPlayTime).ToString());
                // "auto" is 1 only when this call was promoted by the auto-save timer.
                form.AddField("auto", m_bAutoSaveToCloud ? 1 : 0);
                form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
                form.AddField("storetype", (byte)CDefine.STORETYPE);

                // 클라우드 저장
                if (!m_bAutoSaveToCloud)
                {
                    // A manual upload shows a popup through NGUIPopupSetEmpty before sending, with
                    // 90005 as the last argument. An auto upload sends with 90008 and no popup.
                    // ResponseDataCloudSave handles both responses.
                    CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
                    // form.data is evaluated when Send is called, so releasing the document below
                    // does not affect the request already started.
                    CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseDataCloudSave, false, 90005));
                }
                else
                    CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseDataCloudSave, false, 90008));
            }

        }

        // The return upload depends only on m_bSaveToReturn, not on the cloud flags or an account
        // check. It uses the cloud game ID, with the email as fallback, on every platform.
        if(m_bSaveToReturn)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", "datareturnsave");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            string strCloudId = CSingleton<CFileControl>.Instance.strCloudGameID;
            if (string.IsNullOrEmpty(strCloudId))
                strCloudId = CSingleton<CFileControl>.Instance.strCloudEmail;
            form.AddField("email", strCloudId);
            // Here "type" carries STORETYPE as a byte string, unlike the cloud form, which sends
            // iCloudType in that field.
            form.AddField("type", ((byte)CDefine.STORETYPE).ToString());
            form.AddField("time", CSingletonMono<CWebManager>.newInstance.GetServerTime2().ToString("yyMMddHHmmss"));

            form.AddField("length", xmlDoc.OuterXml.Length);
            form.AddField("data", xmlDoc.OuterXml);
                        
            // This request passes 90006 as the last argument and goes to ResponseDataReturnSave.
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseDataReturnSave, false, 90006));
        }
        // The flag is cleared after every call that passes the guards, so the return upload runs
        // at most once each time the flag is raised.
        m_bSaveToReturn = false;

        // All uses of OuterXml are finished by this point, so clearing the document does not touch
        // the saved file or the queued requests.
        xmlDoc.RemoveAll();
        xmlDoc = null;

        // DeleteFile runs last, after the new file is written and any uploads are queued. It gets
        // the directory path and the save file type, not the new file name.
        DeleteFile(strNewPath, e_FileType.save);
    }
}
