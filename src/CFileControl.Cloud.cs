/*
 * Handles friend-chat persistence and the cloud save/load flow for the partial CFileControl class.
 * Chat logs are written as numbered XML files, either plain or encrypted with CBitcryptor
 * depending on m_strExtention. They are read back by walking m_lstFilePath after GetFileList and
 * taking the first entry that loads, with CEncryptor decryption as a fallback. Cloud requests work
 * through shared fields such as m_eCloudLoadType, m_eFileMenu, m_iCloudSelectSlot, m_bSaveToCloud
 * and m_bAutoSaveToCloud, which are set before LoadFromCloud or NetworkStateCheckOK is called.
 * Server replies arrive as JSON in callbacks such as ResponseDataCloudSave, which update the
 * cached slot lists and show popups; the logout methods reset this state.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System; using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using SimpleJSON;

public partial class CFileControl
{
    /// <summary>
    /// Pairs a file number with its FileInfo. LoadFriendChat reads these from m_lstFilePath and
    /// copies lNumber into m_lChatNumber, so the next chat save can use a higher number.
    /// </summary>
    public class cFilePath
    {
        public long lNumber;
        public FileInfo pFileInfo;

        public cFilePath(long _lNumber, FileInfo _pFileInfo)
        {
            lNumber = _lNumber;
            pFileInfo = _pFileInfo;
        }
    }

    /// <summary>
    /// One cloud save slot entry. dateTime defaults to the moment the object is created, and
    /// ResponseDataCloudSave overwrites it with the server save time when that time parses.
    /// </summary>
    public class cCloudData
    {
        public int iSlot;
        public DateTime dateTime = DateTime.Now;
        public string strUserID = string.Empty;

        public cCloudData()
        {

        }
    }

    private enum e_FileMenu
    {
        load = 0,
        save
    }

    public enum e_FileType
    {
        save = 0,
        chat
    }

    public enum e_LoginType
    {
        none = 0,
        google,
        guest
    }

    /// <summary>
    /// facebook is 1 and none is 100. demon has the same value as google, so a comparison against
    /// either one matches the same platform.
    /// </summary>
    public enum e_CloudPlatform
    {
        google = 0,
        facebook,
        none = 100,
        // The platform of the Google sign-in's email and game ID (the one a new account gets).
        demon = google,
    }

    /// <summary>
    /// Written into m_eCloudLoadType before a cloud request so that later handling knows which
    /// request is in flight. StartPreShowCloudData, SetCloudSelectSlot, CloudMigrate and
    /// CheckCloudLoadCount each set one of these values.
    /// </summary>
    public enum e_CloudLoadType
    {
        preShowData = 0,    // 프리쇼 데이터
        loadData = 1,       // 데이터 불러오기
        checkData = 2,       // 자동 데이터 불러오기
        checkMigrateData,    // 마이그레이션 데이터
        transferMigrateData, // 마이그레이션 데이터 불러오기
    }

    public enum e_PreShowDataUI
    {
        save = 0,
        load,
    }

    //-----------------------
    public bool bExistSaveData { get { return m_bExistSaveData; } set { m_bExistSaveData = value; } }
    public e_LoginType eLoginType { get { return m_eLoginType; } set { m_eLoginType = value; } }
    public e_CloudPlatform eCloudPlatform { get { return m_eCloudPlatform; } set { m_eCloudPlatform = value; } }
    public bool bLoadCompleteCloud { get { return m_bLoadCompleteCloud; } set { m_bLoadCompleteCloud = value; } }
    public bool bRecvCloudSlot { get { return m_bRecvCloudSlot; } set { m_bRecvCloudSlot = value; } }
    public int iCloudSlot { get { return m_iCloudSlot; } set { m_iCloudSlot = value; } }
    public string strCloudEmail { get { return m_strCloudEmail; } set { m_strCloudEmail = value; } }
    public string strCloudGameID { get { return m_strCloudGameID; } set { m_strCloudGameID = value; } }
    public string strUserID { get { return m_strUserID; } set { m_strUserID = value; } }
    public int iVersionCode { get { return m_iVersionCode; } }

    // 자동 클라우딩 체크시간
    public int iAutoCloudTime { get { return m_iAutoCloudTime; } set { m_iAutoCloudTime = value; } }


    //--------------------------------------------------------------------------------------------------
    //! @brief	친구 채팅 파일 로드
    //--------------------------------------------------------------------------------------------------
    public void LoadFriendChat()
    {
        // File names are appended directly to this string, so the trailing slash is required.
        string strDirectory = m_strAndroidFilePath + '/';
        XmlDocument pDoc = new XmlDocument();
        // With a null resolver, external resources referenced by a loaded document are not
        // fetched.
        pDoc.XmlResolver = null;
        bool bLoad = false;

        // 1. 파일 목록 가져오기
        GetFileList(strDirectory, e_FileType.chat);

        // 2. 파일 리스트를 확인하여 최신 파일을 가져온다.
        for (int i = 0; i < m_lstFilePath.Count; i++)
        {
            // Set for each candidate before it is tried. After the loop it holds the number of the
            // loaded file, or the number of the last entry tried if none loaded. SaveFriendChat
            // increments it to name the next file.
            m_lChatNumber = m_lstFilePath[i].lNumber;
            // In plain XML mode the first entry is loaded with no fallback, and an exception from
            // Load is not caught here.
            if (m_strExtention.Contains(".xml") == true)
            {
                pDoc.Load(strDirectory + m_lstFilePath[i].pFileInfo.Name);
                bLoad = true;
                break;
            }
            else
            {
                try
                {
                    // The key is a fixed prefix plus the file's own name, so the key depends on
                    // the file name.
                    System.IO.Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strDirectory + m_lstFilePath[i].pFileInfo.Name, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(m_lstFilePath[i].pFileInfo.Name)));
                    pDoc.Load(stream);
                }
                catch (SystemException)
                {
                    // 이전 암호화 방식으로 체크
                    try
                    {
                        // Second attempt uses CEncryptor with the same key. If this also throws,
                        // the entry is skipped and the next file is tried.
                        System.IO.Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strDirectory + m_lstFilePath[i].pFileInfo.Name, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(m_lstFilePath[i].pFileInfo.Name)));
                        pDoc.Load(stream);
                    }
                    catch (SystemException)
                    {
                        continue;
                    }
                }

                bLoad = true;
                break;
            }
        }

        // If there are no files, or every file failed to decrypt, friend chats are left unchanged.
        if (bLoad == false)
            return;

        string strKey = string.Empty;
        // 루트 엘리먼트 접근  
        XmlElement pRootElem = pDoc.DocumentElement;
        // 하위 노드들에 접근  
        XmlNodeList pNodes = pRootElem.ChildNodes;

        XmlAttributeCollection pAttri;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Only children named "friend" are read. Each of their child elements is one chat line
        // with lUserSeq and strChat attributes, matching what SaveFriendChat writes.
        for (int i = 0; i < pNodes.Count; i++)
        {
            switch (pNodes[i].Name)
            {
                case "friend":
                    {
                        XmlNodeList pNodeList = pNodes[i].ChildNodes;
                        pAttri = null;

                        for (int k = 0; k < pNodeList.Count; k++)
                        {
                            pAttri = pNodeList[k].Attributes;

                            long lUserSeq = 0;
                            string strChat = string.Empty;

                            strKey = "lUserSeq";
                            // A missing or empty lUserSeq stays 0. A non-numeric value makes
                            // long.Parse throw.
                            if (pAttri[strKey] != null && pAttri[strKey].Value != string.Empty)
                                lUserSeq = long.Parse(pAttri[strKey].Value);

                            strKey = "strChat";
                            if (pAttri[strKey] != null && pAttri[strKey].Value != string.Empty)
                                strChat = pAttri[strKey].Value;

                            // Chat lines for users that GetFriend does not return are dropped.
                            cFriend pFriend = pUserInfo.GetFriend(lUserSeq);

                            if (pFriend != null)
                                pFriend.AddChat(strChat);
                        }
                    }
                    break;
            }
        }

        pDoc.RemoveAll();
        pDoc = null;
    }


    //--------------------------------------------------------------------------------------------------
    //! @brief	친구 채팅 파일 저장
    //--------------------------------------------------------------------------------------------------
    public void SaveFriendChat()
    {
        // These two checks guard the singleton chain used below.
        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        if (CSingleton<CClient>.Instance.pUser.pUserInfo == null)
            return;

        XmlDocument pDoc = new XmlDocument();
        XmlDeclaration pXmlDeclaration = pDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
        pDoc.AppendChild(pXmlDeclaration);

        XmlElement pRootElem = pDoc.CreateElement("root");

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // All chats go under a single "friend" element, and each chat element repeats its friend's
        // lUserSeq. For example, two friends with 3 and 2 lines produce 5 chat elements.
        XmlElement pFriendElem = pDoc.CreateElement("friend");
        XmlElement pChatElem;
        for (int i = 0; i < pUserInfo.lstFriend.Count; i++)
        {
            cFriend pFriend = (cFriend)pUserInfo.lstFriend[i];

            if (pFriend == null)
                continue;

            for (int j = 0; j < pFriend.lstChat.Count; j++)
            {
                pChatElem = pDoc.CreateElement("chat");

                // A friend whose lUserSeq is 0 or less gets no lUserSeq attribute, and
                // LoadFriendChat then reads 0 for that line.
                if (pFriend.lUserSeq > 0)
                    pChatElem.SetAttribute("lUserSeq", pFriend.lUserSeq.ToString());

                if (!string.IsNullOrEmpty(pFriend.lstChat[j]))
                    pChatElem.SetAttribute("strChat", pFriend.lstChat[j]);

                pFriendElem.AppendChild(pChatElem);
            }
        }

        pRootElem.AppendChild(pFriendElem);

        pDoc.AppendChild(pRootElem);

        // Incrementing before building the name writes a new file rather than overwriting the one
        // that was loaded. The name is the user seq, then m_strChat, the number and
        // m_strExtention; for example, with user seq 123 and chat number 7, the file uses number
        // 8.
        m_lChatNumber++;
        string filename = CSingleton<CClient>.Instance.pUser.lUserSeq + m_strChat + m_lChatNumber + m_strExtention;

        string path = m_strAndroidFilePath + "/";

        if (m_strExtention.Contains(".xml") == true)
        {
            string strChat = path + filename;
            pDoc.Save(strChat);
        }
        else
        {
            string strChat = m_strAndroidFilePath + "/" + CSingleton<CClient>.Instance.pUser.lUserSeq + m_strChat + m_lChatNumber + m_strExtention;
            // The serialized XML text is encrypted to the same path the plain branch would use,
            // with the file-name-based key that LoadFriendChat expects.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(pDoc.OuterXml);
            CBitcryptor.EncryptByteToFile(bytes, strChat, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(strChat));
        }

        pDoc.RemoveAll();
        pDoc = null;

        // 3. 파일 삭제
        DeleteFile(path, e_FileType.chat);
    }



    //--------------------------------------------------------------------------------------------------
    //! @brief	클라우드 데이터 저장
    //--------------------------------------------------------------------------------------------------
    void ResponseDataReturnSave(string data)
    {
    }

    void ResponseDataCloudSave(string data)
    {
        // Cleared before parsing, so the flag is reset even if JSON parsing below throws.
        m_bSaveToCloud = false;
        CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pControl.pUI.EH_btn_popup_empty();

        int iResultCode = 0;
        byte btAuto = 0;
        string strSaveTime = string.Empty;

        // Walks two levels of the reply. Any entry with iResultCode supplies the result and
        // btAuto, and btAuto must then be parseable as a byte. Other entries are matched by
        // strSection, where DATA_INFO supplies strSaveTime. Later entries overwrite earlier ones.
        JSONNode node = JSON.Parse(data);
        for (int i = 0; i < node.Count; i++)
        {
            for (int j = 0; j < node[i].Count; j++)
            {
                if (node[i][j]["iResultCode"] != null)
                {
                    iResultCode = int.Parse(node[i][j]["iResultCode"]);
                    btAuto = byte.Parse(node[i][j]["btAuto"]);
                    continue;
                }

                switch (node[i][j]["strSection"])
                {
                    case "DATA_INFO":
                        strSaveTime = node[i][j]["strSaveTime"];
                        break;
                }
            }
        }

        // Only 1 counts as success. Any other value, including a reply with no iResultCode (left
        // at 0), takes the failure branch.
        if (iResultCode == 1)
        {
            List<cCloudData> lstCloudData = null;

            // Any platform other than google, including none, updates the Facebook list. demon
            // compares equal to google.
            if (m_eCloudPlatform == e_CloudPlatform.google)
            {
                lstCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
            }
            else
            {
                lstCloudData = CSingleton<CFileControl>.Instance.GetFacebookCloudData();
            }

            // The first cached entry receives the server time in the yyMMddHHmmss format, a
            // 12-digit string. An empty or malformed string falls back to DateTime.Now.
            if (0 < lstCloudData.Count)
            {
                try
                {
                    lstCloudData[0].dateTime = DateTime.ParseExact(strSaveTime, "yyMMddHHmmss", null);
                }
                catch
                {
                    lstCloudData[0].dateTime = DateTime.Now;
                }
            }
            else
            {
                // With an empty cache a slot-1 entry is created, so after a success reply the list
                // always holds at least one element.
                cCloudData cloudData = new cCloudData();

                cloudData.iSlot = 1;
                try
                {
                    cloudData.dateTime = DateTime.ParseExact(strSaveTime, "yyMMddHHmmss", null);
                }
                catch
                {
                    cloudData.dateTime = DateTime.Now;
                }
                cloudData.strUserID = "calmetro";

                lstCloudData.Add(cloudData);
            }

            // If btAuto is 0 the save was manual, and CompleteCloudSave shows its popup. Otherwise
            // a 3-second system message shows the save time and the cloud menu is refreshed. The
            // count check always passes after the block above.
            if (btAuto == 0)
            {
                CompleteCloudSave();
            }
            else if (0 < lstCloudData.Count)
            {
                CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                pMessageControl.Add(E_SYS_MESSAGE.centerItem, 3f, lstCloudData[0].dateTime.ToString() + " " + pControl.GetText(32100053), 0f);

                CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(false);
            }
        }
        else
        {
            // A failure shows a popup only for manual saves; failed auto saves produce nothing
            // here.
            if (btAuto == 0)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pControl.pUI.SbString(pControl.GetText(10006028), "[103]"), null, "RemovePopupUI", pControl.pUI);
            }
        }
    }

    /// <summary>
    /// Waits fDelay seconds of scaled time. A delay above 5 treats the save as done through
    /// OnStateSaved for m_iCloudSelectSlot; a shorter delay closes the popup and stops the network
    /// check. For example, 6 calls OnStateSaved, while 3 closes the popup.
    /// </summary>
    IEnumerator AmazonSaveToCloudPopupDelay(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        if (5f < fDelay)
        {
            OnStateSaved(true, m_iCloudSelectSlot);
        }
        else
        {
            CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            pControl.pUI.EH_btn_popup_empty();
            pControl.pUI.PopupDelayNetworkStateCheckOKStop();
        }
    }

    /// <summary>
    /// Signs out of Google only if the social user is authenticated. It then resets the Google
    /// cloud state to defaults (slot 1, empty email and game ID), persists it with SaveAccount, and
    /// refreshes the option UI label.
    /// </summary>
    public void onLogoutGoogle()
    {
        if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated())
        {
            AndroidManager.Instance.SetGoogleApiClientLogout();
        }

        CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pControl.pUI.RemovePopupUI("popup_set_ok_no(Clone)", true);

        m_eLoginType = CFileControl.e_LoginType.none;
        m_bLoadCompleteCloud = false;
        m_lstCloudData.Clear();
        m_bRecvCloudSlot = false;
        m_iCloudSlot = 1;
        m_strCloudEmail = string.Empty;
        m_strCloudGameID = string.Empty;

        SaveAccount();

        CChildUI pChildUI = pControl.pUI.GetChildUI(CChildUI.EChildID.option);
        if (pChildUI != null)
        {
            CChildOptionUI pChildOptionUI = pChildUI as CChildOptionUI;
            pChildOptionUI.SetTextGoogleLogin();
        }
    }

    /// <summary>
    /// Only the Facebook slot list is cleared; the login type and Google fields stay as they are.
    /// </summary>
    public void onLogoutFacebook()
    {
        if (CSingletonMono<FacebookManager2>.newInstance.IsLogin())
        {
            CSingletonMono<FacebookManager2>.newInstance.LogOut();
        }

        CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pControl.pUI.RemovePopupUI("popup_set_ok_no(Clone)", true);

        m_lstFacebookCloudData.Clear();

        CChildUI pChildUI = pControl.pUI.GetChildUI(CChildUI.EChildID.option);
        if (pChildUI != null)
        {
            CChildOptionUI pChildOptionUI = pChildUI as CChildOptionUI;
            pChildOptionUI.SetTextFacebookLogin();
        }
    }

    /// <summary>
    /// Auto saves return early, with no menu refresh or popup.
    /// </summary>
    public void CompleteCloudSave()
    {
        if (m_bAutoSaveToCloud == true)
            return;

        CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);

        CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pControl.GetText(10000283), null, "RemovePopupUI", pControl.pUI);
    }

    //--------------------------------------------------------------------------------------------------
    //! @brief	클라우드 데이터 로드
    //--------------------------------------------------------------------------------------------------
    public void CompleteCloudLoad(int iText = 10000284)
    {
        // Writes the loaded data to the local save before showing the popup, whose OK handler is
        // EH_btn_GoTitle. iText is the text ID shown, and callers may pass a different one.
        SaveFile(false, true);

        CLanguageControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pControl.GetText(iText), null, "EH_btn_GoTitle", pControl.pUI);
    }

    /// <summary>
    /// Starts a preview fetch by clearing the slot cache and the selection and tagging the load as
    /// preShowData. m_ePreShowDataUI records which menu CompletePreShowCloudData reopens.
    /// </summary>
    public void StartPreShowCloudData(e_PreShowDataUI ePreShowDataUI)
    {
        m_ePreShowDataUI = ePreShowDataUI;

        m_lstCloudData.Clear();

        m_iCloudSelectSlot = 0;

        m_eCloudLoadType = CFileControl.e_CloudLoadType.preShowData;

        LoadFromCloud();
    }

    /// <summary>
    /// Only records the choice and the load type; the load itself happens when a later request
    /// runs.
    /// </summary>
    public void SetCloudSelectSlot(int iSlot)
    {
        m_iCloudSelectSlot = iSlot;
        m_eCloudLoadType = CFileControl.e_CloudLoadType.loadData;
    }

    /// <summary>
    /// Returns the cached list itself, so ResponseDataCloudSave and callers edit the cache
    /// directly.
    /// </summary>
    public List<cCloudData> GetCloudData()
    {
        return m_lstCloudData;
    }

    public List<cCloudData> GetFacebookCloudData()
    {
        return m_lstFacebookCloudData;
    }

    /// <summary>
    /// Both cases open the cloud menu in the same way.
    /// </summary>
    public void CompletePreShowCloudData()
    {
        switch (m_ePreShowDataUI)
        {
            case e_PreShowDataUI.save:
                CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);
                break;

            case e_PreShowDataUI.load:
                CSingletonMono<LoginManager>.newInstance.PopupCloudMenu(true);
                break;
        }

    }

    /// <summary>
    /// Clears both save flags so the migration check is not treated as part of a save, then
    /// requests a load tagged checkMigrateData.
    /// </summary>
    public void CloudMigrate()
    {
        m_bSaveToCloud = false;
        m_bAutoSaveToCloud = false;

        m_eCloudLoadType = e_CloudLoadType.checkMigrateData;
        LoadFromCloud();
    }

    /// <summary>
    /// While not auto saving, retries the automatic check load: m_iCloudLoadCount values 0, 1 and 2
    /// each trigger a retry. At 3, or during an auto save, the slot is incremented and a cloudsave
    /// command is posted. ResponseCloudSave then continues with the save menu.
    /// </summary>
    private void CheckCloudLoadCount()
    {
        if ((m_bAutoSaveToCloud == false) && m_iCloudLoadCount < 3)
        {
            m_iCloudLoadCount++;

            m_eCloudLoadType = CFileControl.e_CloudLoadType.checkData;

            m_eFileMenu = e_FileMenu.load;

            NetworkStateCheckOK();
        }
        else
        {
            CSingleton<CFileControl>.Instance.iCloudSlot++;

            WWWForm form = new WWWForm();
            form.AddField("cmd", "cloudsave");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            form.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail);
            form.AddField("type", CDefine.iCloudType);
            form.AddField("slot", CSingleton<CFileControl>.Instance.iCloudSlot);
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseCloudSave, false, 90003, 0f));
        }
    }

    /// <summary>
    /// Ignores the reply body, switches the menu to save and re-runs the network check.
    /// </summary>
    private void ResponseCloudSave(string data)
    {
        m_eFileMenu = e_FileMenu.save;

        NetworkStateCheckOK();
    }

    public void SetSaveToReturn()
    {
        m_bSaveToReturn = true;
    }

    /// <summary>
    /// 자동저장 제한시간 체크
    /// </summary>
    /// <returns></returns>
    public int LimitAutoCloudTime()
    {
        // When no deadline is set (0) or auto save is off, returns the full period in seconds, so
        // 5 minutes gives 300. Otherwise returns the remaining seconds, truncated, which go
        // negative once the deadline has passed.
        if (m_fProcessAutoCloudTime == 0 || !CSingleton<CGlobalUI>.Instance.bCloudAutoSave)
        {
            return m_iAutoCloudTime * 60;
        }

        return (int)(m_fProcessAutoCloudTime - Time.unscaledTime);
    }

    /// <summary>
    /// 자동저장 제한시간 리셋
    /// </summary>
    public void ResetProcessAutoCloudTime()
    {
        // The deadline uses unscaled time, so changing timeScale does not affect the countdown.
        // For example, at 100 seconds with 5 minutes configured, the deadline is 400.
        m_fProcessAutoCloudTime = Time.unscaledTime + (m_iAutoCloudTime * 60);
    }
}
