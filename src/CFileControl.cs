/*
 * Keeps the game's save files in a usable Android folder and moves save data to and from a cloud
 * slot. On construction it takes the Android user number from the persistent data path and probes
 * write access with a small XML file. It then copies .lkt saves between the internal and external
 * folders, but only when the target folder has none. Cloud work takes two steps: LoadFromCloud,
 * SaveToCloud or iOSSaveToCloud records the pending action in m_eFileMenu and asks AndroidManager
 * for a network check, and NetworkStateCheckOK then starts the actual slot load or save. Results
 * come back through OnStateLoaded, OnStateConflict and OnStateSaved, where m_eCloudLoadType
 * decides how loaded bytes are used, so it must be set before a load starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

public partial class CFileControl
{
   /// <summary>
   /// Digits taken from the persistent data path by the constructor; every internal and external
   /// Android path below is built from them.
   /// </summary>
   private string m_strAndroidUserNumber = string.Empty;
   /// <summary>
   /// Folder that receives the probe file. The constructor and CheckFilePath replace it with a
   /// fallback folder when writing there throws.
   /// </summary>
   private string m_strAndroidFilePath = Application.persistentDataPath;

   /// <summary>
   /// Pending cloud action, load or save, that NetworkStateCheckTry and NetworkStateCheckOK carry
   /// out once the network check answers.
   /// </summary>
   private e_FileMenu m_eFileMenu;
   public long lPvpEnemy;
   public long lChaosEnemy;
   private bool m_bExistSaveData;
   /// <summary>
   /// Compared with the iSaveID attribute of data read back in the checkData branch; a mismatch
   /// abandons the save confirmation.
   /// </summary>
   private int m_iSaveID;
   private bool m_bSaveToReturn;
   private int m_iCloudLoadCount;
   /// <summary>
   /// Selects which branch of OnStateLoaded handles the next loaded slot, so callers set it before
   /// calling LoadFromCloud.
   /// </summary>
   private e_CloudLoadType m_eCloudLoadType;
   /// <summary>
   /// Counts slots read during the preShowData pass; reading repeats until it reaches
   /// MAX_CLOUD_SLOT.
   /// </summary>
   private int m_iCloudSelectSlot;
   private bool m_bLoadCompleteCloud;
   private bool m_bRecvCloudSlot;
   private int m_iVersionCode;
   private float m_fProcessAutoCloudTime;
   private DateTime m_dtEmptyTime;
   private string m_strCloud = string.Empty;
   private List<cFilePath> m_lstFilePath = new List<cFilePath>();
   public Dictionary<long, string> m_dicAccount = new Dictionary<long, string>();
   public string strPvpEnemy = string.Empty;
   public string strChaosEnemy = string.Empty;
   public long m_lFileNumber = 1L;
   public long m_lChatNumber = 1L;
   /// <summary>
   /// A file counts as a save only when its name contains this text and also m_strExtention (see
   /// CheckPermissionStorage).
   /// </summary>
   private string m_strFile = "link";
   private string m_strChat = "_linc_";
   private string m_strExtention = ".lkt";
   private e_LoginType m_eLoginType = e_LoginType.guest;
   private e_CloudPlatform m_eCloudPlatform = e_CloudPlatform.none;
   /// <summary>
   /// When true, each successful cloud save is followed by a read-back of the slot in OnStateSaved.
   /// </summary>
   private bool m_bSaveToCloud = true;
   private bool m_bAutoSaveToCloud = true;
   /// <summary>
   /// Upper bound for m_iCloudSelectSlot in the preShowData pass; at 1, reading one slot completes
   /// the pass.
   /// </summary>
   public int MAX_CLOUD_SLOT = 1;
   private int m_iCloudSlot = 1;
   private string m_strCloudEmail = string.Empty;
   private string m_strCloudGameID = string.Empty;
   /// <summary>
   /// Save time and device ID for each cloud slot. checkData and transferMigrateData update the
   /// entry at list index slot, or append one when the index is past the end.
   /// </summary>
   private List<cCloudData> m_lstCloudData = new List<cCloudData>();
   private List<cCloudData> m_lstFacebookCloudData = new List<cCloudData>();
   private e_PreShowDataUI m_ePreShowDataUI = e_PreShowDataUI.load;
   private string m_strUserID = string.Empty;
   private int m_iAutoCloudTime = 30;


   // 저장 파일 속성 이름 (ToString 이 곧 XML 속성 이름)
   public enum e_Attribute
   {
      bAfterNoon, bChangeGuildRaidFile, bCheck20191128, bClear, bCloudAutoSave, bDied, bEquip, bEquipRune,
      bFirstShowPrivacyPanel, bFlagOpening, bFlagRename, bFlagReview, bFlagSelect, bGetGangDalf, bGetGoblin, biBotAttack,
      biBotDefence, biBotMaxHP, biGold, biHighTeamPower, biHP, biItemCount, biMago, biMaxHP,
      biReturn, biTotalGold, biTotalReturn, bMapClear, bRepeat0, bRepeat1, bRepeat2, bRepeat3,
      bRepeat4, bRepeat5, bRepeat6, bReturnStageGo, bReward, bSelect, bServerTime2, bShowPrivacyPanel,
      bSoloPlay, btCoreGoldCount, btCoreRubyCount, btDateType, btExchangeAutoClearCount, btExchangeHardResetCount, btExchangeRubyToGoldCount, btExchangeRubyToLifeCount,
      btFreeCoreGold, btFreeCoreRuby, btFreeGachaGold, btFreeGachaRuby, btGachaGoldCount, btGachaRubyCount, btGrade, btGradePart,
      btHour, btItemType, btLoginGroup, btLoginReward, btMapResult, btMasterRank, btMastery, btMaxTrainingHunter,
      btMinute, bTodayAdsGameSpeed, btReportType, btRubyToGoldCount, btRubyToLifeCount, btRuneLevel, btSelectPveTeam, btSkill1,
      btSkill11, btSkill2, btSkill21, btSkill25, btSkill5, btSlot, btUpgrade, check,
      code, count, dAdTime2, dAdTime3, dAdTime4, dAdTime5, datekey, dateTime,
      DeviceID, dGameTime, dPlayTime, dtClientEndDate, dtDate, dtEndDate, dtFreeCoreGold, dtFreeCoreRuby,
      dtFreeGachaGold, dtFreeGachaRuby, dtReceiveDate, dtRewardTime, dtServerDate, dtTime, dtUseDate, eActive,
      eArenaRank, eCoopCheck, eFriendShow, eFriendType, eLiveType, enddate, eReturnTeam, eSection,
      eTeamFormation, eType, fItemValue, fLocalPlayTime, fTime, iAfterCash, iAfterOblivion, iArenaCount,
      iAzitlvLimit, iBotAttackSpeed, iBotCriticalAttack, iBotCriticalPercent, iBotDefenceMastery, iBotDefencePenetrate, iBotMoveSpeed, iCash,
      iChangeValueSave, iChaosCount, iCharacterIndex, iClearCount, iCodeExplain, iCodeName, iComicIndex, iCoreIndexKey,
      iDateKey, iDayResetCount, iDayRewardPartCount, iDayTryCount, iDungeonCount, iEmblem, iEnemyPvpKey, iEntryCount,
      iEventIndex, iExperience, iFreeCoreGoldKey, iFreeCoreRubyKey, iFreeGachaGoldKey, iFreeGachaRubyKey, iFuryStartStage, iGachaCharacterCount,
      iGachaCharacterRewardCount, iHellGateCount, iHunterlvLimit, iIndex, iInfoIndex, iItemCount, iItemIndex, iKillBoxCount,
      iKillMonsterCount, iLevel, iLife, iMapIndex, iMaxExpDungeonRound, iMaxGoldDungeonRound, iMaxHunterLevel, iMaxIllusionDungeonRound,
      iMaxRound, index, iNewRaidStageIndex, iNowMaxStage, iNowStage, iOblivion, iOSPurchaseInfo, iPetIndex,
      iPotential, iPotentialExp, iPrevCash, iPrevEmblem, iPriceOblivion, iProcess, iReceiveStageItem, iRelricSummonFree,
      iReturnCount, iReturnStageGo, iReward, iRuneExp, iSaveID, iScore, iSecond, iShopIndex,
      iSkillPower, iSkin, iSkinIndex, iSlot, iStageLoseCount, iTeam1Stage, iTeam2Stage, iTeam3Stage,
      itemcount, itemindex, iTodayRound, iTodayRubyToGold, iTodayRubyToLife, iTotalMaxStage, iTotalPointBoss, iTotalPointChallenge,
      iTotalPointIllusion, iTutorial, iVersion, iYesterRound, key, l3v3UserSeq, lADTimeDateKey_1, lClearTime,
      lDate, lDateKey, lEnemySeq, lGachaCharacterDateKey, lGlobalDateKey, lLifeDateKey, lMailSeq, lReturnDateKey,
      lSaveDateKey, lSeq, lStageLosePopupDateKey, lTodayDateKey, lTodayHourKey, lUserSeq, lYesterDateKey, m_eCloudPlatform,
      no, orderId, packageName, posX, posY, posZ, price, receive,
      runeindex, section, SelectMap, seq, shopindex, sHunterRank, slot, sSmelt,
      strCloudEmail, strCloudGameID, strComment, strIcon, strMessage, strName, strNoneConsumePurchase, strProviderUID,
      time, title, UserID, usZoneNo, VersionCode,
   }

   /// <summary>
   /// Shared instance held by CSingleton; the cloud callbacks and NetworkStateCheckOK reach this
   /// object through it.
   /// </summary>
   public static CFileControl Instance
   {
      get { return CSingleton<CFileControl>.Instance; }
   }

   /// <summary>
   /// Derives the user number, then writes a probe file into the persistent data path and copies
   /// saves into that path from the other storage area. If the probe write throws, it switches to
   /// the internal folder and copies saves there from the persistent data path.
   /// </summary>
   public CFileControl()
   {
      string filePath = Application.persistentDataPath;

      // Digits are collected until a '/' follows the first digit. Example:
      // "/storage/emulated/0/Android/..." skips the leading slashes while nothing is collected,
      // takes '0', then breaks at the next '/', giving "0". A path containing "/user/10/" gives
      // "10".
      for (int i = 0; i < filePath.Length; i++)
      {
         if (!string.IsNullOrEmpty(m_strAndroidUserNumber) && filePath[i] == '/')
         {
            break;
         }

         if (filePath[i] == '1' || filePath[i] == '2' || filePath[i] == '3'
             || filePath[i] == '4' || filePath[i] == '5' || filePath[i] == '6'
             || filePath[i] == '7' || filePath[i] == '8' || filePath[i] == '9'
             || filePath[i] == '0')
         {
            m_strAndroidUserNumber += filePath[i];
         }
      }


      // The probe write doubles as an access test; any exception from it selects the
      // internal-folder branch in the catch.
      try
      {
         // Android External Search!!!!!
         XmlDocument XD = new XmlDocument();
         XmlDeclaration decl = XD.CreateXmlDeclaration("1.0", "UTF-8", "yes");
         XD.AppendChild(decl);
         XD.AppendChild(XD.CreateElement("root"));   // .NET will not save a document without a root element

         XD.Save(m_strAndroidFilePath + "/linktown.exc");

         // 파일을 /device/user/****/files폴더에 복사
         if (m_strAndroidFilePath.Contains("/data/user/"))
         {
            CopySaveFile("/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files", "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files", m_strExtention);
         }
         else
         {
            CopySaveFile("/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files", "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files", m_strExtention);
         }
      }
      catch (Exception)
      {
         // Android Internal Search!!!!!
         m_strAndroidFilePath = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";

         // 파일을 /device/user/0/files폴더에 복사
         CopySaveFile(Application.persistentDataPath + "/", m_strAndroidFilePath, m_strExtention);
      }
   }
   /// <summary>
   /// Returns the folder chosen by the constructor or by the most recent CheckFilePath call.
   /// </summary>
   public string GetAndroidFilePath()
   {
      return m_strAndroidFilePath;
   }

   /// <summary>
   /// Tries external storage, then persistentDataPath, each with a probe write, and keeps the first
   /// that works. The internal folder is chosen without a probe as the last resort.
   /// </summary>
   public void CheckFilePath()
   {
      // Android External Search!!!!!
      m_strAndroidFilePath = "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files";

      try
      {
         XmlDocument XD = new XmlDocument();
         XmlDeclaration decl = XD.CreateXmlDeclaration("1.0", "UTF-8", "yes");
         XD.AppendChild(decl);
         XD.AppendChild(XD.CreateElement("root"));   // .NET will not save a document without a root element

         XD.Save(m_strAndroidFilePath + "/linktown.exc");
      }
      catch (Exception)
      {
         // Android Normal Search!!!!!
         m_strAndroidFilePath = Application.persistentDataPath;

         try
         {
            XmlDocument XD = new XmlDocument();
            XmlDeclaration decl = XD.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            XD.AppendChild(decl);
            XD.AppendChild(XD.CreateElement("root"));   // .NET will not save a document without a root element

            XD.Save(m_strAndroidFilePath + "/linktown.exc");
         }
         catch (Exception)
         {
            // Android Internal Search!!!!!
            m_strAndroidFilePath = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";
         }
      }
   }
   /// <summary>
   /// Copies each file whose name contains strExtention from strPath to strTargetPath, but only
   /// when the target holds no such file yet. Example: a target with two .lkt files makes iSaveSlot
   /// 2, and nothing is copied.
   /// </summary>
   private void CopySaveFile(string strPath, string strTargetPath, string strExtention)
   {
      int iSaveSlot = 0;

      // If listing the target throws, the method returns without copying anything.
      try
      {
         DirectoryInfo dir2 = new DirectoryInfo(strTargetPath);

         if (dir2.Exists == true)
         {
            foreach (FileInfo file in dir2.GetFiles())
            {
               if (file == null)
               {
                  continue;
               }

               // Contains matches the extension anywhere in the name, not only at its end.
               if (file.Name.Contains(strExtention))
                  iSaveSlot++;
            }
         }
      }
      catch (Exception)
      {
         return;
      }

      // 세이브 파일 복사
      if (iSaveSlot == 0)
      {
         // 세이브 파일 복사 할 수 있을까??? (재설치 한 경우 -> 삭제됨)
         try
         {
            DirectoryInfo dir = new DirectoryInfo(strPath);

            if (dir.Exists)
            {
               foreach (FileInfo file in dir.GetFiles())
               {
                  // 값 검출
                  if (file == null)
                  {
                     continue;
                  }

                  if (file.Name.Contains(strExtention))
                  {
                     if (Directory.Exists(strTargetPath) == false)
                        Directory.CreateDirectory(strTargetPath);

                     // File.Copy without overwrite throws when the name already exists; the empty
                     // catch below then silently stops the remaining copies.
                     File.Copy(strPath + "/" + file.Name, strTargetPath + "/" + file.Name);
                  }
               }
            }
         }
         catch (Exception)
         {
         }
      }
   }

   /// <summary>
   /// Recursively mirrors sourceFolder into destFolder, creating missing folders and overwriting
   /// files with the same name. It returns quietly when the source is missing; other file-system
   /// exceptions reach the caller.
   /// </summary>
   public void CopyFolder(string sourceFolder, string destFolder)
   {
      if (!Directory.Exists(sourceFolder))
         return;
      if (!Directory.Exists(destFolder))
      {
         Directory.CreateDirectory(destFolder);
      }
      string[] files = Directory.GetFiles(sourceFolder);
      string[] folders = Directory.GetDirectories(sourceFolder);
      foreach (string file in files)
      {
         string name = Path.GetFileName(file);
         string dest = Path.Combine(destFolder, name);
         File.Copy(file, dest, true);
      }
      foreach (string folder in folders)
      {
         string name = Path.GetFileName(folder);
         string dest = Path.Combine(destFolder, name);
         CopyFolder(folder, dest);
      }
   }

   /// <summary>
   /// Copies the Assets folder from internal to external storage, then compares the largest save
   /// file in each place. If the external one is larger, the save-exists flag is cleared and
   /// LoadFile(false, null, null) runs. Example: internal maximum 0 (no saves) and external 5000
   /// bytes triggers that load.
   /// </summary>
   public void CheckPermissionStorage()
   {
      // 2019.01.24 데이터 폴더 정리 패치
      CopyFolder("/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files/Assets",
             "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files/Assets");

      string sExternalPath = "/storage/emulated/" + m_strAndroidUserNumber + "/Android/data/" + CDefine.APP_PACKAGE_NAME + "/files";
      long iExternelSaveData = 0;

      try
      {
         DirectoryInfo dir = new DirectoryInfo(sExternalPath);

         if (dir.Exists)
         {
            foreach (FileInfo file in dir.GetFiles())
            {
               // 값 검출
               if (file == null)
               {
                  continue;
               }

               // Only the size of the largest matching file is kept; how many saves exist does not
               // matter.
               if (file.Name.Contains(m_strFile) && file.Name.Contains(m_strExtention) && iExternelSaveData < file.Length)
               {
                  iExternelSaveData = file.Length;
               }
            }
         }
      }
      catch (Exception)
      {
         // If either folder cannot be listed, the method returns before comparing and leaves the
         // loaded data as it is.
         return;
      }

      string sInternalPath = "/data/user/" + m_strAndroidUserNumber + "/" + CDefine.APP_PACKAGE_NAME + "/files";
      long iInternelSaveData = 0;

      try
      {
         DirectoryInfo dir = new DirectoryInfo(sInternalPath);

         if (dir.Exists)
         {
            foreach (FileInfo file in dir.GetFiles())
            {
               // 값 검출
               if (file == null)
               {
                  continue;
               }

               if (file.Name.Contains(m_strFile) && file.Name.Contains(m_strExtention) && iInternelSaveData < file.Length)
               {
                  iInternelSaveData = file.Length;
               }
            }
         }
      }
      catch (Exception)
      {
         return;
      }

      // Equal sizes, or a larger internal file, leave everything unchanged.
      if (iInternelSaveData < iExternelSaveData)
      {
         m_bExistSaveData = false;
         LoadFile(false, null, null);
      }
   }

   /// <summary>
   /// Shows an empty popup while waiting, marks the pending action as load and requests a network
   /// check; the load itself starts in NetworkStateCheckOK.
   /// </summary>
   private void LoadFromCloud()
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, cLang.pUI);
      m_eFileMenu = e_FileMenu.load;


      AndroidManager.Instance.requestCheckNetworkState("File");
   }

   /// <summary>
   /// Bytes last queued by SaveToCloud; they stay here so a retried save sends them again.
   /// </summary>
   private byte[] m_data;
   /// <summary>
   /// A null argument keeps the bytes queued earlier, which NetworkStateCheckTry relies on when it
   /// retries a save.
   /// </summary>
   private void SaveToCloud(byte[] data)
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, cLang.pUI);

      if (data != null)
      {
         // Array.Resize on a null array allocates a new one, so the first call also works.
         Array.Resize(ref m_data, data.Length);
         Buffer.BlockCopy(data, 0, m_data, 0, data.Length);
      }
      m_eFileMenu = e_FileMenu.save;
      AndroidManager.Instance.requestCheckNetworkState("File");
   }

   /// <summary>
   /// Stores a non-empty string in m_strCloud and starts the same network-check path as
   /// SaveToCloud; the bytes that NetworkStateCheckOK sends still come from m_data.
   /// </summary>
   void iOSSaveToCloud(string strCloud)
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(cLang.GetText(10006045), cLang.pUI);

      if (string.IsNullOrEmpty(strCloud) == false)
         m_strCloud = strCloud;
      m_eFileMenu = e_FileMenu.save;
      AndroidManager.Instance.requestCheckNetworkState("File");
   }

   /// <summary>
   /// Retry entry for the network check: it starts again whichever action m_eFileMenu holds.
   /// </summary>
   public void NetworkStateCheckTry()
   {
      switch (m_eFileMenu)
      {
         case e_FileMenu.load:
            LoadFromCloud();
            break;
         case e_FileMenu.save:
            SaveToCloud(null);
            break;
      }
   }

   /// <summary>
   /// Runs when the network is available and performs the pending action on slot iCloudSlot, read
   /// through the singleton.
   /// </summary>
   public void NetworkStateCheckOK()
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(cLang.GetText(10006045), cLang.pUI);

      cLang.pUI.PopupDelayNetworkStateCheckOK();

      switch (m_eFileMenu)
      {
         case e_FileMenu.load:
            // The loaded bytes arrive later in OnStateLoaded, or in OnStateConflict, and are
            // handled according to m_eCloudLoadType.
            AndroidManager.Instance.SetGoogleApiClientLoad(CSingleton<CFileControl>.Instance.iCloudSlot);
            break;
         case e_FileMenu.save:
            {
               // A save needs both a signed-in social user and queued bytes; otherwise the waiting
               // popup is closed and error [102] is shown.
               if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() && m_data != null)
               {
                  // Bytes are turned into text with the platform default encoding, the same
                  // encoding the transfer branch of OnStateLoaded uses to produce them.
                  AndroidManager.Instance.SetGoogleApiClientSave(CSingleton<CFileControl>.Instance.iCloudSlot, System.Text.Encoding.Default.GetString(m_data));
               }
               else
               {
                  cLang.pUI.EH_btn_popup_empty();
                  cLang.pUI.PopupDelayNetworkStateCheckOKStop();

                  CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[102]"), null, "RemovePopupUI", cLang.pUI);
               }
            }

            break;
      }
   }

   #region OnStateLoaded
   /// <summary>
   /// Callback for a finished slot read. It closes the waiting popup, parses the data as XML or, if
   /// that fails, decrypts it and parses again, then acts by m_eCloudLoadType: preShowData collects
   /// slot summaries, loadData loads the game, checkData confirms a save, and the two migrate types
   /// check and rewrite the migration flag.
   /// </summary>
   public void OnStateLoaded( bool success, int slot, byte[] data )
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

      cLang.pUI.EH_btn_popup_empty();
      cLang.pUI.PopupDelayNetworkStateCheckOKStop();

      switch (m_eCloudLoadType)
      {
         case e_CloudLoadType.preShowData:
            if (success)
            {
               // An empty slot ends the pass at once and adds nothing to the slot list.
               if (data == null || data.Length == 0)
               {
                  m_bLoadCompleteCloud = true;
                  CompletePreShowCloudData();
               }
               else
               {
                  XmlDocument XD = new XmlDocument();
                  // A null resolver stops the parser from fetching external resources referenced
                  // by the data.
                  XD.XmlResolver = null;

                  try
                  {
                     XD.Load(new MemoryStream(data));
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);

                     // 신버전 암호화 진행 후 저장 불가한 경우 기존 암호화 복호화 진행
                     try
                     {
                        // Older data is decrypted with a key tied to the file name save1.lkt, then
                        // parsed again.
                        string path = "save" + (byte)1 + ".lkt";
                        Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(path)));
                        // RemoveAll clears anything the failed first load left in the document
                        // before the second Load.
                        XD.RemoveAll();
                        XD.Load(xmlfile);
                     }
                     catch (Exception e1)
                     {
                        CDefine.DebugLog(e1.Message);
                        CompletePreShowCloudData();
                        break;
                     }
                  }

                  try
                  {
                     string strInner = string.Empty;

                     XmlElement XE_Root = XD.DocumentElement;

                     // 캐릭터
                     XmlElement XE_LoadEum = XE_Root["hero"];

                     // 세이브 관련
                     XmlElement XE_HeroStat = XE_LoadEum["save"];
                     XmlAttributeCollection XE_All_HeroStat = XE_HeroStat.Attributes;

                     // 세이브 타임, Facebook 여부에 따라 불러들일 슬롯 정보가 달라질 수 있음.
                     cCloudData newData = new cCloudData();
                     newData.iSlot = slot;

                     // Without a dtSaveTime attribute the current time is used, in the format
                     // yyMMddHHmmss: twelve digits, two each for year, month, day, hour, minute
                     // and second.
                     string strDatetime = DateTime.Now.ToString("yyMMddHHmmss");
                     strInner = "dtSaveTime";
                     if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                     {
                        // 시간 입력
                        strDatetime = XE_All_HeroStat[strInner].Value;
                     }
                     // ParseExact throws on any other format; the catch below then ends the pass
                     // through CompletePreShowCloudData.
                     newData.dateTime = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);

                     // 디바이스 ID
                     strInner = "DeviceID";
                     if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                     {
                        newData.strUserID = XE_All_HeroStat[strInner].Value;
                     }

                     // 리스트 추가
                     m_lstCloudData.Add(newData);

                     // Each slot read successfully advances the counter; with MAX_CLOUD_SLOT at 1,
                     // the first slot finishes the pass.
                     m_iCloudSelectSlot++;

                     if (m_iCloudSelectSlot < MAX_CLOUD_SLOT)
                     {
                        m_eCloudLoadType = e_CloudLoadType.preShowData;
                        LoadFromCloud();
                     }
                     else
                     {
                        m_bLoadCompleteCloud = true;
                        CompletePreShowCloudData();
                     }
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);
                     CompletePreShowCloudData();
                     break;
                  }
               }
            }
            else
            {
               // A failed read shows error [103]; m_bLoadCompleteCloud is left unchanged.
               CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[103]"), null, "RemovePopupUI", cLang.pUI);
               Debug.LogWarning("Failed to load from cloud. Network problems?");
            }

            break;
         case e_CloudLoadType.loadData:
            if (success)
            {
               if (data == null || data.Length == 0)
               {
                  // An empty slot only sets the save-exists flag; no game data is loaded.
                  m_bExistSaveData = true;
               }
               else
               {
                  XmlDocument XD = new XmlDocument();
                  XD.XmlResolver = null;

                  try
                  {
                     XD.Load(new MemoryStream(data));
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);

                     // 신버전 암호화 진행 후 저장 불가한 경우 기존 암호화 복호화 진행
                     try
                     {
                        string path = "save" + (byte)1 + ".lkt";
                        Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(path)));
                        XD.RemoveAll();
                        XD.Load(xmlfile);
                     }
                     catch (Exception e1)
                     {
                        CDefine.DebugLog(e1.Message);
                        // When neither plain nor decrypted parsing works, error [201] is shown and
                        // nothing is loaded.
                        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[201]"), null, "RemovePopupUI", cLang.pUI);
                        break;
                     }
                  }

                  // The parsed document is passed as the third argument, so LoadFile reads from
                  // the XML rather than from raw bytes.
                  LoadFile(true, null, XD);
                  CompleteCloudLoad(10000284);
               }
            }
            else
            {
               CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[104]"), null, "RemovePopupUI", cLang.pUI);

               Debug.LogWarning("Failed to load from cloud. Network problems?");
            }
            break;

         // Reached through OnStateSaved after a successful save; it reads the slot back to check
         // that the slot belongs to this save and to record its time.
         case e_CloudLoadType.checkData:
            if (success)
            {
               // Missing or empty data goes straight to CheckCloudLoadCount.
               if (data != null && data.Length != 0)
               {
                  XmlDocument XD = new XmlDocument();
                  XD.XmlResolver = null;

                  try
                  {
                     XD.Load(new MemoryStream(data));
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);

                     // 신버전 암호화 진행 후 저장 불가한 경우 기존 암호화 복호화 진행
                     try
                     {
                        string path = "save" + (byte)1 + ".lkt";
                        Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(path)));
                        XD.RemoveAll();
                        XD.Load(xmlfile);
                     }
                     catch (Exception e1)
                     {
                        CDefine.DebugLog(e1.Message);
                        CheckCloudLoadCount();
                     }
                  }

                  try
                  {
                     string strInner = string.Empty;

                     XmlElement XE_Root = XD.DocumentElement;

                     // 캐릭터
                     XmlElement XE_LoadEum = XE_Root["hero"];

                     // 세이브 관련
                     XmlElement XE_HeroStat = XE_LoadEum["save"];
                     XmlAttributeCollection XE_All_HeroStat = XE_HeroStat.Attributes;

                     // 실제 서버 데이터와 wccode가 다르면 세이브하지 않음 (튜토리얼 중에 계정 넘어오는 경우 생김 방지
                     int iWccode = 0;

                     strInner = "iSaveID";
                     if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                     {
                        iWccode = int.Parse(XE_All_HeroStat[strInner].Value);
                     }

                     // Example: m_iSaveID 5 and a stored iSaveID of 7 abandon the confirmation; a
                     // missing attribute counts as 0.
                     if (m_iSaveID != iWccode)
                     {
                        CheckCloudLoadCount();
                        break;
                     }

                     string strDatetime = DateTime.Now.ToString("yyMMddHHmmss");
                     strInner = "dtSaveTime";
                     if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                     {
                        // 시간 입력
                        strDatetime = XE_All_HeroStat[strInner].Value;
                     }

                     // 오버라이딩
                     if (slot < m_lstCloudData.Count)
                     {
                        // Only the time of an existing entry is replaced; DeviceID is stored only
                        // when a new entry is appended below.
                        m_lstCloudData[slot].dateTime = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);
                     }
                     else // 추가
                     {
                        // 스크립트 오류는 나지 않았지만 뭔가 이상한 슬롯이 참조됨
                        cCloudData newData = new cCloudData();
                        newData.iSlot = slot;
                        newData.dateTime = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);

                        strInner = "DeviceID";
                        if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                        {
                           newData.strUserID = XE_All_HeroStat[strInner].Value;
                        }

                        m_lstCloudData.Add(newData);
                     }

                     // Reached only after the save IDs matched and the time was recorded.
                     CompleteCloudSave();
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);
                     CheckCloudLoadCount();
                     break;
                  }
               }
               else
               {
                  CheckCloudLoadCount();
               }
            }
            else
            {
               // After a failed read the pending action goes back to save, so NetworkStateCheckTry
               // would resend the queued bytes.
               m_eFileMenu = e_FileMenu.save;

               CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[107]"), null, "RemovePopupUI", cLang.pUI);

               Debug.LogWarning("Failed to load from cloud. Network problems?");
            }
            break;

         // Reads the bCloudMigrate attribute under mainData/mainValue. Only the value 1 counts as
         // already migrated; any other value, a missing attribute or an empty slot leads to the
         // transfer step.
         case e_CloudLoadType.checkMigrateData:

            bool bCloudMigrate = false;

            if (success)
            {
               if (data != null && data.Length != 0)
               {
                  XmlDocument XD = new XmlDocument();
                  XD.XmlResolver = null;

                  try
                  {
                     XD.Load(new MemoryStream(data));
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);

                     string path = "save" + (byte)1 + ".lkt";
                     Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(path)));
                     XD.RemoveAll();
                     XD.Load(xmlfile);
                  }

                  string strInner = string.Empty;

                  XmlElement XE_Root = XD.DocumentElement;

                  // 메인 데이터 관련
                  XmlElement XE_MainData = XE_Root["mainData"];

                  // 메인 설정 관련
                  XmlElement XE_MainValue = XE_MainData["mainValue"];
                  XmlAttributeCollection XE_All_MainValue = XE_MainValue.Attributes;

                  strInner = "bCloudMigrate";
                  if (XE_All_MainValue[strInner] != null && XE_All_MainValue[strInner].Value != string.Empty)
                  {
                     bCloudMigrate = byte.Parse(XE_All_MainValue[strInner].Value) == 1;
                  }
               }

               if (bCloudMigrate == true)
               {
                  CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;
                  // Already migrated: the flag is saved locally and the player sees a message.
                  SaveFile(false, true);

                  CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.GetText(10008590), null, "RemovePopupUI", cLang.pUI);
               }
               else
               {
                  m_eCloudLoadType = e_CloudLoadType.transferMigrateData;
                  // Not migrated yet: the slot is read again, this time in transfer mode.
                  LoadFromCloud();
               }
            }
            else
            {
               // A failed read repeats the same check by loading again.
               m_eCloudLoadType = e_CloudLoadType.checkMigrateData;
               LoadFromCloud();
            }
            break;

         // Rewrites the slot with bCloudMigrate set to 1 and records the slot's save time.
         case e_CloudLoadType.transferMigrateData:

            if (success)
            {
               if (data != null && data.Length != 0)
               {
                  XmlDocument XD = new XmlDocument();
                  XD.XmlResolver = null;

                  try
                  {
                     XD.Load(new MemoryStream(data));
                  }
                  catch (Exception e)
                  {
                     CDefine.DebugLog(e.Message);

                     string path = "save" + (byte)1 + ".lkt";
                     Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(data, "linktown" + Path.GetFileName(path)));
                     XD.RemoveAll();
                     XD.Load(xmlfile);
                  }

                  XmlElement XE_Root = XD.DocumentElement;

                  #region mainData
                  {
                     // 메인 데이터 관련
                     XmlElement XE_MainData = XE_Root["mainData"];

                     // 메인 설정 관련
                     XmlElement XE_MainValue = XE_MainData["mainValue"];
                     XmlAttributeCollection XE_All_MainValue = XE_MainValue.Attributes;

                     CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;
                     // The flag is written into the loaded document itself, so the copy sent back
                     // below carries it.
                     XE_MainValue.SetAttribute("bCloudMigrate", CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate ? "1" : "0");
                  }
                  #endregion mainData


                  // The local save comes first; then the changed document is queued for the cloud,
                  // and that upload finishes later in OnStateSaved.
                  SaveFile(false, true);

                  // 연결된 슬롯에 덮어씀(세이브 슬롯이 아님!!)
                  // 복호화 된 채로 저장됨
                  // 서버에서 암호화 한 건 복호화 하게 함
                  SaveToCloud(Encoding.Default.GetBytes(XD.OuterXml));

                  {
                     string strInner = string.Empty;

                     // 캐릭터
                     XmlElement XE_LoadEum = XE_Root["hero"];

                     // 세이브 관련
                     XmlElement XE_HeroStat = XE_LoadEum["save"];
                     XmlAttributeCollection XE_All_HeroStat = XE_HeroStat.Attributes;

                     string strDatetime = DateTime.Now.ToString("yyMMddHHmmss");
                     strInner = "dtSaveTime";
                     // Same time fallback as the other branches; the slot list update below
                     // follows the checkData rules.
                     if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                     {
                        // 시간 입력
                        strDatetime = XE_All_HeroStat[strInner].Value;
                     }

                     // 오버라이딩
                     if (slot < m_lstCloudData.Count)
                     {
                        m_lstCloudData[slot].dateTime = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);
                     }
                     else // 추가
                     {
                        cCloudData newData = new cCloudData();
                        newData.iSlot = slot;
                        newData.dateTime = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);

                        strInner = "DeviceID";
                        if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
                        {
                           newData.strUserID = XE_All_HeroStat[strInner].Value;
                        }

                        m_lstCloudData.Add(newData);
                     }
                  }

               }
               else
               {
                  // An empty slot has nothing to transfer, so only the flag is set and a local
                  // save is made with the first argument true.
                  CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate = true;
                  SaveFile(true, false);
               }
            }
            else
            {
               m_eCloudLoadType = e_CloudLoadType.transferMigrateData;
               LoadFromCloud();
            }
            break;
      }
   }

   /// <summary>
   /// Conflict resolver for the cloud API. Both sides are parsed, as plain XML or after decryption, and their dtSaveTime values are
   /// compared. The newer copy is loaded into the game immediately and returned as the resolved
   /// data.
   /// </summary>
   public byte[] OnStateConflict( int slot, byte[] local, byte[] server )
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

      cLang.pUI.EH_btn_popup_empty();
      cLang.pUI.PopupDelayNetworkStateCheckOKStop();

      // A side that is null keeps new DateTime(), year 1, which formats as 010101000000, the
      // number 10101000000, so any side that is present wins.
      DateTime dtLocal = new DateTime(), dtServer = new DateTime();

      #region Local
      if (local != null)
      {
         string path = "save" + (byte)(1) + ".lkt";
         XmlDocument XD = new XmlDocument();
         XD.XmlResolver = null;
         try
         {
            XD.Load(new MemoryStream(local));
         }
         catch (Exception)
         {
            Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(local, "linktown" + Path.GetFileName(path)));
            XD.RemoveAll();
            XD.Load(xmlfile);
         }

         string strInner = string.Empty;

         XmlElement XE_Root = XD.DocumentElement;

         // 캐릭터
         XmlElement XE_LoadEum = XE_Root["hero"];

         // 세이브 관련
         XmlElement XE_HeroStat = XE_LoadEum["save"];
         XmlAttributeCollection XE_All_HeroStat = XE_HeroStat.Attributes;

         // If dtSaveTime is missing, this side gets the current time and therefore looks newest.
         string strDatetime = DateTime.Now.ToString("yyMMddHHmmss");
         strInner = "dtSaveTime";
         if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
         {
            // 시간 입력
            strDatetime = XE_All_HeroStat[strInner].Value;
         }

         dtLocal = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);
      }
      #endregion Local

      #region Server
      if (server != null)
      {
         string path = "save" + (byte)(1) + ".lkt";
         XmlDocument XD = new XmlDocument();
         XD.XmlResolver = null;
         try
         {
            XD.Load(new MemoryStream(server));
         }
         catch (Exception)
         {
            Stream xmlfile = new MemoryStream(CEncryptor.DecryptByteToByte(server, "linktown" + Path.GetFileName(path)));
            XD.RemoveAll();
            XD.Load(xmlfile);
         }

         string strInner = string.Empty;

         XmlElement XE_Root = XD.DocumentElement;

         // 캐릭터
         XmlElement XE_LoadEum = XE_Root["hero"];

         // 세이브 관련
         XmlElement XE_HeroStat = XE_LoadEum["save"];
         XmlAttributeCollection XE_All_HeroStat = XE_HeroStat.Attributes;

         string strDatetime = DateTime.Now.ToString("yyMMddHHmmss");
         strInner = "dtSaveTime";
         if (XE_All_HeroStat[strInner] != null && XE_All_HeroStat[strInner].Value != string.Empty)
         {
            // 시간 입력
            strDatetime = XE_All_HeroStat[strInner].Value;
         }

         dtServer = DateTime.ParseExact(strDatetime, "yyMMddHHmmss", null);
      }
      #endregion Server

      // 로컬이 구형
      if (long.Parse(dtLocal.ToString("yyMMddHHmmss")) <= long.Parse(dtServer.ToString("yyMMddHHmmss")))
      {
         // 바로 착용
         if (server != null) LoadFile(true, server, null);

         // Ties go to the server copy because the comparison uses <=. When both sides are null,
         // null is returned and nothing is loaded.
         return server;
      }
      // 서버가 구형
      else
      {
         // The local copy is newer: it is loaded and returned, so the cloud API keeps it.
         if (local != null) LoadFile(true, local, null);

         return local;
      }
   }

   /// <summary>
   /// Callback for a finished slot write: error [108] on failure; on success an optional read-back
   /// of the slot and the completion of a migration transfer.
   /// </summary>
   public void OnStateSaved( bool success, int slot )
   {
      CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      cLang.pUI.EH_btn_popup_empty();
      cLang.pUI.PopupDelayNetworkStateCheckOKStop();

      if (!success)
      {
         CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.pUI.SbString(cLang.GetText(10006028), "[108]"), null, "RemovePopupUI", cLang.pUI);
         Debug.LogWarning("Failed to save state to the cloud.");
      }
      else
      {
         if (m_bSaveToCloud == true)
         {
            // NetworkStateCheckOK is called directly, without a new network check, so the
            // read-back lands in the checkData branch of OnStateLoaded.
            m_iCloudLoadCount = 1;
            m_eCloudLoadType = e_CloudLoadType.checkData;
            m_eFileMenu = e_FileMenu.load;
            NetworkStateCheckOK();
         }

         // The block above sets m_eCloudLoadType to checkData whenever m_bSaveToCloud is true, so
         // this branch runs only when m_bSaveToCloud is false.
         if (m_eCloudLoadType == e_CloudLoadType.transferMigrateData)
         {
            m_bLoadCompleteCloud = true;
            CompleteCloudSave();
         }
      }
   }
   #endregion OnStateLoaded
}
