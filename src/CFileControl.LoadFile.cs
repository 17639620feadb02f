/*
 * Rebuilds the player's whole game state from one saved XML document, taken either from the first
 * usable local save file or from cloud data. LoadFile first picks a source: a supplied
 * XmlDocument, a cloud byte array tried against two decryptors and then as plain XML, or local
 * files walked in the order they sit in m_lstFilePath. For local files it then checks that the
 * save belongs to this device or to the signed-in cloud, game or provider account, and stops after
 * opening a popup if none match. It resets the current user, copies header attributes into global
 * UI state and this object's fields, and walks each top-level element by name to fill CUserInfo,
 * map, team, shop, mail and other records. Afterwards it rebuilds skill and equipment records from
 * the character info, applies defaults and a one-time stat step, and may queue a delayed mail and
 * write the save again.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public partial class CFileControl
{
    /// <summary>
    /// Prefix of every decryption key string in this file: each key is this constant followed by a
    /// bare file name, so cloud data uses the prefix plus save1.lkt and a local file uses the
    /// prefix plus its own name. Both decryptors receive the same key string, so the key does not
    /// say which format a blob is in. The nested try blocks below find that out by attempting each
    /// reader in turn and moving on when one throws.
    /// </summary>
    const string SAVE_CRYPT_PREFIX = "SAVE_CRYPT_KEY_PLACEHOLDER";

    // 파일 읽기 함수
    public void LoadFile(bool bLoadFromCloud = false, byte[] data = null, XmlDocument _Xmldoc = null)
    {
        // Local loads are skipped once any earlier call has set m_bExistSaveData, and that
        // includes a call that found no usable file or one whose save failed the ownership check.
        // Cloud loads pass this guard every time, so a cloud load can run after a local one and
        // overwrite the state already in memory with the cloud save's values.
        if (m_bExistSaveData == true && bLoadFromCloud == false)
        {
            return;
        }

        // Local save files are looked up in this directory. The trailing slash lets file names be
        // appended directly further down, as in strPath plus the file's Name, so the path must not
        // already end with a separator or the result would hold two.
        string strPath = m_strAndroidFilePath + '/';

        XmlDocument xmlDoc = new XmlDocument();
        // With XmlResolver set to null the document does not resolve external DTDs or entities
        // while loading, so only the bytes handed to Load are read. The same setting is repeated
        // for the fresh document made on the cloud path.
        xmlDoc.XmlResolver = null;

        if (bLoadFromCloud == true)
        {
            // A caller-supplied document takes priority over the byte array. Its nodes are read as
            // they are, with no decryption and no ownership check, and the resolver setting made
            // above does not apply to it because the whole object is replaced by the caller's one.
            if (_Xmldoc != null)
            {
                xmlDoc = _Xmldoc;
            }
            else
            {
                // 클라우드 데이터를 불러올 때.

                if (data == null || data.Length == 0)
                {
                    // No bytes were passed in, so the cloud fetch is started and this call returns
                    // at once. m_bExistSaveData stays unchanged and nothing in the current user is
                    // reset; reading only happens on a later call that supplies data or a
                    // document.
                    LoadFromCloud();
                    return;
                }

                // Builds the name save1.lkt, since the byte 1 becomes the text 1 through string
                // concatenation. Cloud data is decrypted with the key a local file of that name
                // would use, whichever local file it was originally written from, so the name
                // feeds only the key string and is never opened.
                string strNewSaveFile = "save" + (byte)1 + ".lkt";

                xmlDoc = new XmlDocument();
                // A fresh document replaces the one created above, and its resolver is cleared
                // again for the same reason as before. This document is then reused by all three
                // attempts below, since XmlDocument.Load replaces the previous content on each
                // successful call.
                xmlDoc.XmlResolver = null;

                try
                {
                    // The Bitcryptor format is tried first, then the Encryptor format, then plain
                    // XML as the cloud migration uploads it. A save in any of these loads.
                    Stream str = new MemoryStream(CBitcryptor.DecryptByteToByte(data, SAVE_CRYPT_PREFIX + Path.GetFileName(strNewSaveFile)));
                    // If a decryptor returns bytes that are not well-formed XML, Load throws an
                    // XmlException and control moves to the next catch. A blob that decrypts to
                    // unreadable bytes under the first scheme therefore still gets its second and
                    // third chance before the method gives up on it.
                    xmlDoc.Load(str);
                }
                catch
                {
                    try
                    {
                        // Same key string, second decryptor. It is reached when the first
                        // decryptor throws or yields bytes that do not parse as XML; the catch
                        // above takes every exception type, not only SystemException as the local
                        // path does.
                        Stream str = new MemoryStream(CEncryptor.DecryptByteToByte(data, SAVE_CRYPT_PREFIX + Path.GetFileName(strNewSaveFile)));
                        xmlDoc.Load(str);
                    }
                    catch
                    {
                        try
                        {
                            // Last attempt: the raw bytes are parsed as XML with no decryption at
                            // all, which accepts a save uploaded unencrypted. The stream is
                            // created inline and not kept in a variable.
                            xmlDoc.Load(new MemoryStream(data));
                        }
                        catch
                        {
                            // All three readings failed. The error is logged and the method
                            // returns before m_bExistSaveData is set and before AdminReset, so the
                            // game state already in memory is left exactly as it was.
                            Debug.LogError("Cloud save data could not be read.");
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Becomes true only when a file has been decrypted and parsed, or read as plain XML in
            // the editor branch. It decides between the normal load below and the early return for
            // a player with no save.
            bool bExistSaveFile = false;
            // Fills m_lstFilePath with the save-type files found under strPath. The loop below
            // takes them in list order and stops at the first one that loads, so that order
            // decides which save wins when several valid files exist.
            GetFileList(strPath, CFileControl.e_FileType.save);

            for (int i = 0; i < m_lstFilePath.Count; ++i)
            {
                // Recorded before any check, so after the loop m_lFileNumber holds the number of
                // the file that loaded or, if none did, the number of the last file examined,
                // including files skipped for being too small.
                m_lFileNumber = m_lstFilePath[i].lNumber;
                // Files under 5000 bytes are skipped before any decryption is tried. For example a
                // file of 4,999 bytes is passed over even if it would decrypt cleanly, while a
                // file of exactly 5000 bytes goes on to the format checks.
                if (m_lstFilePath[i].pFileInfo.Length < 5000)
                {
                    // 5kbytes 미만은 손상된 파일 혹은 에디터 상의 파일이므로 패스 합니다.
                    continue;
                }

                // When the configured extension contains .xml, the first file of 5000 bytes or
                // more is read as plain XML with no try block. A malformed file here throws out of
                // LoadFile instead of moving on to the next candidate the way the encrypted branch
                // does.
                if (m_strExtention.Contains(".xml"))
                {
                    // 에디터 전용
                    xmlDoc.Load(strPath + m_lstFilePath[i].pFileInfo.Name);
                    bExistSaveFile = true;
                    break;
                }

                try
                {
                    // Each local file is decrypted with a key built from its own name, so renaming
                    // a save file changes the key it is read with. Only SystemException and its
                    // subclasses are caught; XmlException and IOException both derive from it, so
                    // parse and file errors fall through to the second format.
                    Stream str = new MemoryStream(CBitcryptor.DecryptFileToByte(strPath + m_lstFilePath[i].pFileInfo.Name, SAVE_CRYPT_PREFIX + Path.GetFileName(m_lstFilePath[i].pFileInfo.Name)));
                    xmlDoc.Load(str);
                }
                catch (SystemException)
                {
                    try
                    {
                        // Second format for the same file and key. If it also throws, the file is
                        // abandoned and the loop continues with the next entry in m_lstFilePath;
                        // the document object may then be reloaded by that next file.
                        Stream str = new MemoryStream(CEncryptor.DecryptFileToByte(strPath + m_lstFilePath[i].pFileInfo.Name, SAVE_CRYPT_PREFIX + Path.GetFileName(m_lstFilePath[i].pFileInfo.Name)));
                        xmlDoc.Load(str);
                    }
                    catch (SystemException)
                    {
                        // 실패
                        continue;
                    }
                }

                // Reached only after one of the two decryptions produced a parsed document.
                // Breaking here means later files in the list are never opened, even if they would
                // also load.
                bExistSaveFile = true;
                break;
            }

            // 세이브를 모두 확인했는데 파일이 없을 때 신규로 만들어서 동작.
            if (bExistSaveFile == false)
            {
                // No candidate loaded, which is how a first run with no save is handled. The flag
                // is set so later local calls return at the guard, and the method returns before
                // AdminReset, so nothing in the current user is reset or changed.
                m_bExistSaveData = true;
                return;
            }
        }

        // Set before the ownership check below, so a local save that fails that check still blocks
        // further local loads for the rest of the session. Cloud loads set it here too.
        m_bExistSaveData = true;

        string strTag = string.Empty;

        // The root element's children are the top-level sections walked by the switch further
        // down; this list is also used to locate the header below.
        XmlElement xmlRoot = xmlDoc.DocumentElement;
        XmlNodeList xmlNodeList = xmlRoot.ChildNodes;

        // The header attributes come from the first child of the first child of the root.
        // XmlNodeList returns null for an index past its end, so a root with no children makes
        // xmlNodeList[0] null and this line throws.
        XmlNodeList xmlNodeListUser = xmlNodeList[0].ChildNodes;
        // xmlAttributeCollection is reused throughout the method: it holds these header attributes
        // until the section loop reassigns it for each element or child it reads, so any read
        // placed after a reassignment sees the new element's attributes.
        XmlAttributeCollection xmlAttributeCollection = xmlNodeListUser[0].Attributes;

        // The ownership check runs only for local files. Cloud data and caller-supplied documents
        // skip it entirely and go straight to AdminReset and the copy below.
        if (bLoadFromCloud == false)
        {

            // Starts as passing, so a save with no stored device ID, or an empty one, is accepted
            // without any of the account checks below.
            bool bIospDC = true; // iOS 장치 체크
            string strSaveDeviceID_iOS = string.Empty;
            string strAndroidPackageName = string.Empty;
            // Every attribute read in this method follows one pattern: build the name from the
            // e_Attribute member's text, test that the attribute exists, test that its value is
            // not an empty string, then parse and assign. A missing or empty attribute leaves the
            // target at its current value.
            strTag = CFileControl.e_Attribute.DeviceID.ToString();
            if (xmlAttributeCollection[strTag] != null)
            {
                if (xmlAttributeCollection[strTag].Value != string.Empty)
                {
                    strSaveDeviceID_iOS = xmlAttributeCollection[strTag].Value;
                }
            }
            strTag = CFileControl.e_Attribute.packageName.ToString();
            if (xmlAttributeCollection[strTag] != null)
            {
                if (xmlAttributeCollection[strTag].Value != string.Empty)
                {
                    strAndroidPackageName = xmlAttributeCollection[strTag].Value;
                }
            }

            // The stored device ID is decrypted with the text of the UserID enum member as its key
            // and compared with the current device ID held by CGlobalUI. Only a non-empty stored
            // value whose decrypted form differs leads into the account checks below.
            if (!string.IsNullOrEmpty(strSaveDeviceID_iOS) && ( 
                CEncryptor.DecryptStringToString(strSaveDeviceID_iOS, CFileControl.e_Attribute.UserID.ToString())!=CSingleton<CGlobalUI>.Instance.m_strDeviceID))
            {
                // Device mismatch. The save is still accepted if any one of the three account
                // identifiers read next matches the value held by the running session.
                bIospDC = false;

                //기기 코드는 확인이 실패했지만 gameid를 확인하여 판별.
                string strCloudEmail = string.Empty;
                string strCloudGameId = string.Empty;
                string strProviderUID = string.Empty;
                // Saved cloud email, game ID and provider UID are read from the same header
                // attributes as the device ID; any that are missing or empty stay empty strings.
                strTag = CFileControl.e_Attribute.strCloudEmail.ToString();
                if (xmlAttributeCollection[strTag] != null)
                {
                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                    {
                        strCloudEmail = xmlAttributeCollection[strTag].Value;
                    }
                }
                strTag = CFileControl.e_Attribute.strCloudGameID.ToString();
                if (xmlAttributeCollection[strTag] != null)
                {
                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                    {
                        strCloudGameId = xmlAttributeCollection[strTag].Value;
                    }
                }
                strTag = CFileControl.e_Attribute.strProviderUID.ToString();
                if (xmlAttributeCollection[strTag] != null)
                {
                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                    {
                        strProviderUID = xmlAttributeCollection[strTag].Value;
                    }
                }

                // Each comparison first requires the live value to be non-empty, so two empty
                // strings never count as a match. The checks run in order email, game ID, then
                // provider UID from FacebookManager2, and the first match sets bIospDC back to
                // true and ends the chain.
                if (!string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudEmail) && 
                    CSingleton<CFileControl>.Instance.strCloudEmail == strCloudEmail)
                {
                    bIospDC = true;
                }
                else if (!string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudGameID) &&
                        CSingleton<CFileControl>.Instance.strCloudGameID == strCloudGameId)
                {
                    bIospDC = true;
                }
                else if (!string.IsNullOrEmpty(CSingletonMono<FacebookManager2>.newInstance.m_strProviderUID) &&
                         CSingletonMono<FacebookManager2>.newInstance.m_strProviderUID == strProviderUID)
                {
                    bIospDC = true;
                }
            }

            // No identifier matched. A popup is opened with text 10000285 from the language table
            // and the string ApplicationQuit as an argument, and the method returns before
            // AdminReset, so nothing in memory has been replaced by this save.
            if (bIospDC == false)
            {
                CLanguageControl pCLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pCLanguageControl.GetText(10000285), null, "ApplicationQuit", pCLanguageControl.pUI);
                return;
            }
        }

        // From here on the save replaces the in-memory player. AdminReset runs on the current user
        // first, then each value found in the file is written over the result, and values absent
        // from the file keep whatever AdminReset left.
        CSingleton<CClient>.Instance.pUser.AdminReset();
        // info is captured once from the user present now and used for all writes below, even
        // after the userinfo section installs pUserNew as the client's user.
        CUserInfo info = CSingleton<CClient>.Instance.pUser.pUserInfo;

        //-------------------------------------------------------------------------------
        // 유저 정보
        //-------------------------------------------------------------------------------
        float fSaveTime = 0.0f;
        // float.Parse, double.Parse and the other number parsers in this method use the current
        // culture, so the decimal separator in the file has to match the number format of the
        // device that reads it or the parse throws.
        strTag = CFileControl.e_Attribute.fLocalPlayTime.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                fSaveTime = float.Parse(xmlAttributeCollection[strTag].Value);
            }
        }
        // Stored play time only raises the in-memory counter, never lowers it. With 120.5 in
        // memory and 300 in the file the result is 300, while 400 in memory stays 400 against the
        // same file.
        if (CSingleton<CGlobalUI>.Instance.fLocalPlayTime < fSaveTime)
        {
            //게임 플레이 종료 시.저장되지 않았던 시간 계산에 의해 정확히 파악 되지 않을 수도있음.
            //보정.
            CSingleton<CGlobalUI>.Instance.fLocalPlayTime = fSaveTime;
        }
        // dPlayTime and dGameTime are copied straight from the file, replacing what CGlobalUI
        // held, unlike fLocalPlayTime just above which keeps the larger of the two values.
        strTag = CFileControl.e_Attribute.dPlayTime.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                CSingleton<CGlobalUI>.Instance.dPlayTime = double.Parse(xmlAttributeCollection[strTag].Value);
            }
        }
        strTag = CFileControl.e_Attribute.dGameTime.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                CSingleton<CGlobalUI>.Instance.dGameTime = double.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        // iSelectMap, bCloudAutoSave, m_iSaveID, m_iVersionCode and m_eCloudPlatform all come from
        // the header element, not from the userinfo element read later in the loop.
        strTag = CFileControl.e_Attribute.SelectMap.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                CSingleton<CGlobalUI>.Instance.iSelectMap = int.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        // bool.Parse accepts True or False in any letter case, not the 1 and 0 used by the flag
        // attributes parsed with byte.Parse elsewhere in this file. Any other text throws.
        strTag = CFileControl.e_Attribute.bCloudAutoSave.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                CSingleton<CGlobalUI>.Instance.bCloudAutoSave = bool.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        // 저장 파일 구분                                                   
        strTag = CFileControl.e_Attribute.iSaveID.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                // m_iSaveID keeps its prior value when the attribute is absent. It is compared
                // with 1 at the end of the method to decide whether the delayed mail is sent and
                // the file written again.
                m_iSaveID = int.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        strTag = CFileControl.e_Attribute.VersionCode.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                // Version code stored in the save, compared at the end of the method with
                // ResourceSwitcher.GetCurrentVersionCode().
                m_iVersionCode = int.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        strTag = CFileControl.e_Attribute.m_eCloudPlatform.ToString();
        if (xmlAttributeCollection[strTag] != null)
        {
            if (xmlAttributeCollection[strTag].Value != string.Empty)
            {
                // Parsed as a byte and then cast, so the file holds the numeric value of the enum.
                // A value above 255 throws, while an in-range value with no named member is still
                // accepted by the cast.
                m_eCloudPlatform = (CFileControl.e_CloudPlatform)byte.Parse(xmlAttributeCollection[strTag].Value);
            }
        }

        // Looked up once and used by every team section, the opponent team in pvpInfo and the
        // training hunter section to ask whether a character index is active in the character
        // info.
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;

        // Each top-level element is handled by its name. Names not listed below match no case and
        // are ignored, and elements are processed in document order, which matters where one
        // section reads what an earlier one added.
        for (int i = 0; i < xmlNodeList.Count; ++i)
        {
            switch (xmlNodeList[i].Name)
            {
                #region userinfo
                case "userinfo":
                    {
                        // From here on the userinfo element's own attributes are read, replacing
                        // the header collection held since the ownership check.
                        xmlAttributeCollection = xmlNodeList[i].Attributes;

                        // Defaults to 0 if the attribute is missing, in which case 0 is the
                        // sequence passed to EditUserSeq and GetUser below.
                        long lSaveUserSeq = 0;
                        strTag = CFileControl.e_Attribute.lUserSeq.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                lSaveUserSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        CUserControl pUser = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;
                        // EditUserSeq receives the current user's sequence and the saved one, and
                        // the user is then fetched by the saved sequence. The result becomes both
                        // the client's pUser and the user passed to SetMyUser; info still refers
                        // to the CUserInfo taken before this swap.
                        pUser.EditUserSeq(CSingleton<CClient>.Instance.pUser.lUserSeq, lSaveUserSeq);

                        CUser pUserNew = pUser.GetUser(lSaveUserSeq);
                        CSingleton<CClient>.Instance.pUser = pUserNew;
                        CSingleton<CClient>.Instance.SetMyUser(pUserNew);

                        // The loaded sequence number, as text, is passed to the plugin's setUserId
                        // after the client's user has been replaced, so the sequence sent is the
                        // saved one rather than the one in memory before the load.
                        IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

                        strTag = CFileControl.e_Attribute.sHunterRank.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Int16.Parse limits this rank to -32768 through 32767; a larger
                                // stored value throws.
                                info.sHunterRank = Int16.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iReturnCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // The ints from here down are plain field writes; int.Parse
                                // accepts an optional sign, so a stored negative count is taken as
                                // it is.
                                info.iReturnCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iNowStage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iNowStage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iNowMaxStage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iNowMaxStage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTotalMaxStage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTotalMaxStage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iReceiveStageItem.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iReceiveStageItem = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iLife.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Life, cash, return and gold go through setter methods instead of
                                // direct assignment; the totals and high team power beside them
                                // are plain field writes.
                                info.SetLife(int.Parse(xmlAttributeCollection[strTag].Value));
                            }
                        }
                        strTag = CFileControl.e_Attribute.iCash.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Currency amounts are stored as decimal text and read back into
                                // the BigInteger type, so they are not limited by the range of
                                // long.
                                info.SetCash(new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value));
                            }
                        }
                        strTag = CFileControl.e_Attribute.iReturnStageGo.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iReturnStageGo = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.biReturn.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetReturn(new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value));
                            }
                        }
                        strTag = CFileControl.e_Attribute.biTotalReturn.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // biTotalReturn and biTotalGold are set directly, unlike the
                                // current return and gold just above, which go through SetReturn
                                // and SetGold.
                                info.biTotalReturn = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.biGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetGold(new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value));
                            }
                        }
                        strTag = CFileControl.e_Attribute.biTotalGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.biTotalGold = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.biHighTeamPower.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // biHighTeamPower is later tested after the loop: when
                                // iChangeValueSave is below 1 and this value is positive, it is
                                // recalculated.
                                info.biHighTeamPower = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.strName.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // The player name is taken as it is; an empty attribute keeps the
                                // name AdminReset left.
                                info.strName = xmlAttributeCollection[strTag].Value;
                            }
                        }
                        strTag = CFileControl.e_Attribute.iEmblem.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iEmblem = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iPrevEmblem.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iPrevEmblem = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.eFriendShow.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Enum-valued attributes are stored as their byte value, so
                                // eFriendShow 2 in the file becomes (cFriend.e_Show)2 here.
                                info.eFriendShow = (cFriend.e_Show)byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lSaveDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // These date keys are kept as long values. One of them,
                                // lReturnDateKey, is checked after the loop and replaced when it
                                // is at or below a fixed threshold.
                                info.lSaveDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lGlobalDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.lGlobalDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lLifeDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.lLifeDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lADTimeDateKey_1.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.lADTimeDateKey_1 = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lReturnDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.lReturnDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // info.iCharacterIndex is a user-level value, separate from the
                                // per-character iCharacterIndex attributes read in the characters,
                                // skills, equips and team sections.
                                info.iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.bFlagRename.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Flags saved as bytes count as true only for exactly 1. A value
                                // of 0, 2 or any other byte gives false, and text outside 0 to 255
                                // throws.
                                info.bFlagRename = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bFlagSelect.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bFlagSelect = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.btLoginGroup.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.btLoginGroup = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btLoginReward.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.btLoginReward = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iKillBoxCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iKillBoxCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iKillMonsterCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iKillMonsterCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iDungeonCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iDungeonCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iArenaCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iArenaCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iHellGateCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iHellGateCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iChaosCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iChaosCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.eArenaRank.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Arena rank is a byte cast to e_ArenaRank, the same layout used
                                // for the opponent's arena rank in pvpInfo.
                                info.eArenaRank = (e_ArenaRank)byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btReportType.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.btReportType = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        if (info.bFlagOpening == false)
                        {
                            strTag = CFileControl.e_Attribute.bFlagOpening.ToString();
                        }
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bFlagOpening = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bFlagReview.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bFlagReview = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bChangeGuildRaidFile.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            { 
                                info.bChangeGuildRaidFile = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.iCoreIndexKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // These round and point counters are plain int copies with no
                                // range applied here.
                                info.iCoreIndexKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iMaxGoldDungeonRound.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iMaxGoldDungeonRound = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iMaxExpDungeonRound.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iMaxExpDungeonRound = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iMaxIllusionDungeonRound.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iMaxIllusionDungeonRound = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.bTodayAdsGameSpeed.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bTodayAdsGameSpeed = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.iStageLoseCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iStageLoseCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lStageLosePopupDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.lStageLosePopupDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTotalPointChallenge.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTotalPointChallenge = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTotalPointIllusion.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTotalPointIllusion = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTotalPointBoss.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTotalPointBoss = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iRelricSummonFree.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iRelricSummonFree = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iComicIndex.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iComicIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iNewRaidStageIndex.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iNewRaidStageIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dAdTime2.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // The ad time values are doubles and go through double.Parse, so
                                // the culture rule noted for play time applies to them as well.
                                info.dAdTime2 = double.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dAdTime3.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.dAdTime3 = double.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dAdTime4.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.dAdTime4 = double.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dAdTime5.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.dAdTime5 = double.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.bGetGangDalf.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bGetGangDalf = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bGetGoblin.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bGetGoblin = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bCheck20191128.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bCheck20191128 = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.btMaxTrainingHunter.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // btMaxTrainingHunter is a byte, so a stored value above 255
                                // throws.
                                info.btMaxTrainingHunter = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                    
                        strTag = CFileControl.e_Attribute.bFirstShowPrivacyPanel.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bFirstShowPrivacyPanel = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bShowPrivacyPanel.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bShowPrivacyPanel = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.bReturnStageGo.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.bReturnStageGo = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                            }
                        }
                        strTag = CFileControl.e_Attribute.btSelectPveTeam.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // One stored value seeds both the selected and the reserved PvE
                                // team slot, so the two start out equal after every load.
                                info.btReservPveTeam = info.btSelectPveTeam = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iChangeValueSave.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // iChangeValueSave gates the one-time stat step after the loop: a
                                // save with 0 or no value triggers it, and the step then sets the
                                // field to 1.
                                info.iChangeValueSave = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.iFuryStartStage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iFuryStartStage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iAzitlvLimit.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iAzitlvLimit = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iHunterlvLimit.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iHunterlvLimit = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iMaxHunterLevel.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iMaxHunterLevel = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTeam1Stage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTeam1Stage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTeam2Stage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTeam2Stage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTeam3Stage.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.iTeam3Stage = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.eReturnTeam.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // eReturnTeam and eCoopCheck, like the other enums here, are
                                // stored as byte values and cast.
                                info.eReturnTeam = (e_returnTeam)byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.eCoopCheck.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.eCoopCheck = (e_CoopCheckType)byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        // Last userinfo field; the loop moves on to the next top-level element.
                        break;
                    }
                #endregion
                #region selectMapGuildRaid
                case "selectMapGuildRaid":
                    {
                        XmlNodeList xmlNodeListMap = xmlNodeList[i].ChildNodes;
                        // Guild raid map choices are stored through the map control, fetched with
                        // the CI_START_INIT identifier, not on CUserInfo.
                        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

                        xmlAttributeCollection = null;
                        for (int b = 0; b < xmlNodeListMap.Count; ++b)
                        {
                            xmlAttributeCollection = xmlNodeListMap[b].Attributes;
                            ushort usSaveZoneNo = 0;
                            int iSaveMapIndex = 0;

                            strTag = CFileControl.e_Attribute.usZoneNo.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // ushort.Parse accepts 0 through 65535 only; larger zone
                                    // numbers throw.
                                    usSaveZoneNo = ushort.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iMapIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveMapIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Only entries with a positive map index reach SetSelectMapGuildRaid,
                            // so a missing or zero index skips the child even when a zone number
                            // was read.
                            if (iSaveMapIndex > 0)
                            {
                                pMapControl.SetSelectMapGuildRaid(usSaveZoneNo, iSaveMapIndex);
                            }
                        }

                        break;
                    }
                #endregion
                #region characters
                case "characters":
                    {
                        XmlNodeList xmlNodeListChar = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        // Each child element describes one character; its index defaults to 0 when
                        // the attribute is absent.
                        for (int c = 0; c < xmlNodeListChar.Count; ++c)
                        {
                            xmlAttributeCollection = xmlNodeListChar[c].Attributes;
                            int iSaveCharacterIndex = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // 저장 목록에 캐릭터가 이미 존재한다면 생성하지 않음
                            if (info.GetCharacter(iSaveCharacterIndex) == null)
                            {
                                // A new CCharacter is built only for an index not already present.
                                // If the file lists index 12 twice, the first entry is kept and
                                // the second is skipped entirely, level and grade included.
                                CCharacter pCharacter = new CCharacter();
                                pCharacter.iCharacterIndex = iSaveCharacterIndex;

                                strTag = CFileControl.e_Attribute.iLevel.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        // Level goes through SetLevel, while experience and the
                                        // remaining stats are assigned directly after it.
                                        pCharacter.SetLevel(int.Parse(xmlAttributeCollection[strTag].Value));
                                    }
                                }
                                strTag = CFileControl.e_Attribute.iExperience.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.iExperience = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.bSelect.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        // bSelect is a byte flag: 1 marks the character as
                                        // selected, anything else clears it.
                                        pCharacter.bSelected = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                    }
                                }
                                strTag = CFileControl.e_Attribute.iSkin.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        // The saved skin also becomes the reserved skin, so iSkin
                                        // and iReservSkin are equal right after loading.
                                        pCharacter.iSkin = pCharacter.iReservSkin = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.btGrade.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.btGrade = byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.btGradePart.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.btGradePart = byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.btMastery.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.btMastery = byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.btMasterRank.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.btMasterRank = byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.iPotential.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.iPotential = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.iPotentialExp.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.iPotentialExp = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.dPlayTime.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pCharacter.dPlayTime = double.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }

                                // Added only after every attribute is set. The skills section
                                // checks membership through CheckCharacter, so it needs this call
                                // to have run first.
                                info.AddCharacter(pCharacter);
                            }
                        }
                        break;
                    }
                #endregion
                #region skills
                case "skills":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;

                            // Skill entries without a character index are skipped, since all the
                            // parsing below is nested inside this check.
                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    int iSaveCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);

                                    // Only characters already present receive skills. If a skills
                                    // element came before the characters element in the file, its
                                    // entries for characters not yet added would be dropped.
                                    if (info.CheckCharacter(iSaveCharacterIndex) == true)
                                    {
                                        CCharacter.cSkillInfo pCharacterSkillInfo = new CCharacter.cSkillInfo();

                                        strTag = CFileControl.e_Attribute.iIndex.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                pCharacterSkillInfo.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.btSlot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                pCharacterSkillInfo.btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.iSkillPower.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                // Skill power goes through SetSkillPower rather than
                                                // a field write.
                                                pCharacterSkillInfo.SetSkillPower(int.Parse(xmlAttributeCollection[strTag].Value));
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.eActive.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                pCharacterSkillInfo.eActive = (CCharacter.cSkillInfo.e_Active)byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // SetSkill receives the character index, the filled record
                                        // and byte 0. The post-processing after the loop later
                                        // rewrites eActive and iIndex of records at matching list
                                        // positions from the character's skill list.
                                        info.SetSkill(iSaveCharacterIndex, pCharacterSkillInfo, (byte)0);
                                    }
                                }
                            }
                        }
                        break;
                    }
                #endregion
                #region pets
                case "pets":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;
                            int iSaveNpcIndex = 0;

                            strTag = CFileControl.e_Attribute.iPetIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveNpcIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // A pet index already present is left alone, so the first entry for an
                            // index wins and later duplicates are ignored.
                            if (info.GetPet(iSaveNpcIndex) == null)
                            {
                                CPet pPet = new CPet();
                                pPet.iPetIndex = iSaveNpcIndex;

                                strTag = CFileControl.e_Attribute.iLevel.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pPet.SetLevel(int.Parse(xmlAttributeCollection[strTag].Value));
                                    }
                                }
                                strTag = CFileControl.e_Attribute.bSelect.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pPet.bSelected = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                    }
                                }
                                strTag = CFileControl.e_Attribute.bEquip.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pPet.bEquip = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                    }
                                }

                                // Caps level at 60 after SetLevel has run: a saved level 75 goes
                                // through SetLevel(75) and then iLevel is overwritten with 60,
                                // while a saved 42 is left as it is.
                                if (pPet.iLevel > 60)
                                {
                                    pPet.iLevel = 60;
                                }

                                // Added after the cap, so a pet stored through this path has
                                // iLevel of 60 or less.
                                info.AddPet(pPet);
                            }
                        }
                        break;
                    }
                #endregion
                #region skins
                case "skins":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;
                            int iSaveCharacterIndex = 0;
                            int iSaveSkinIndex = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iSkinIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveSkinIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // AddSkin is called for every child, even when both indexes fell back
                            // to 0 because their attributes were missing.
                            info.AddSkin(iSaveCharacterIndex, iSaveSkinIndex);
                        }
                        break;
                    }
                #endregion
                #region tutorial_none,tutorial_stage,tutorial_hunter_rank,tutorial_char_level,tutorial_char_count
                // All five tutorial categories share one handler and feed the same SaveMyTutorial
                // call; the element name only groups the entries in the file and is not passed on.
                case "tutorial_none":
                case "tutorial_stage":
                case "tutorial_hunter_rank":
                case "tutorial_char_level":
                case "tutorial_char_count":
                    {
                        XmlNodeList xmlNodeListTutorial = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTutorial.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTutorial[t].Attributes;
                            int iTutorial = 0;

                            strTag = CFileControl.e_Attribute.iTutorial.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iTutorial = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Zero or missing tutorial numbers are skipped.
                            if (iTutorial > 0)
                            {
                                info.SaveMyTutorial(iTutorial);
                            }
                        }
                        break;
                    }
                #endregion
                #region s_tutorial
                // Same shape as the tutorial lists, but the number comes from the no attribute and
                // is recorded through SaveSimpleTutorial.
                case "s_tutorial":
                    {
                        XmlNodeList xmlNodeListTutorial = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTutorial.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTutorial[t].Attributes;
                            int iNo = 0;

                            strTag = CFileControl.e_Attribute.no.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iNo = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Only positive numbers are recorded.
                            if (iNo > 0)
                            {
                                info.SaveSimpleTutorial(iNo);
                            }
                        }
                        break;
                    }
                #endregion
                #region challenge_reward,illusion_reward,boss_reward,pvp_reward,tournament_reward,time1_reward,time2_reward,time3_reward,time4_reward,time5_reward,time6_reward
                // Eleven reward lists share one loop; the element name is switched on again inside
                // to build the key passed to SaveDungeonReward.
                case "challenge_reward":
                case "illusion_reward":
                case "boss_reward":
                case "pvp_reward":
                case "tournament_reward":
                case "time1_reward":
                case "time2_reward":
                case "time3_reward":
                case "time4_reward":
                case "time5_reward":
                case "time6_reward":
                    {
                        XmlNodeList xmlNodeListDungeon = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int d = 0; d < xmlNodeListDungeon.Count; ++d)
                        {
                            xmlAttributeCollection = xmlNodeListDungeon[d].Attributes;
                            int iReward = 0;

                            strTag = CFileControl.e_Attribute.iReward.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iReward = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Zero or missing rewards are not stored.
                            if (iReward > 0)
                            {
                                switch (xmlNodeList[i].Name)
                                {
                                    case "challenge_reward":
                                        // For the first five names the key is the e_Type member's
                                        // name, such as challenge for challenge_reward.
                                        info.SaveDungeonReward(stMapInfo.e_Type.challenge.ToString(), iReward);
                                        break;
                                    case "illusion_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.illusion.ToString(), iReward);
                                        break;
                                    case "boss_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.boss.ToString(), iReward);
                                        break;
                                    case "pvp_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.pvp.ToString(), iReward);
                                        break;
                                    case "tournament_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.tournament.ToString(), iReward);
                                        break;
                                    case "time1_reward":
                                        // Time rewards append a digit to the enum name:
                                        // time1_reward gives e_Type.time.ToString() + 1, the
                                        // string time1, and time6_reward gives time6.
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 1, iReward);
                                        break;
                                    case "time2_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 2, iReward);
                                        break;
                                    case "time3_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 3, iReward);
                                        break;
                                    case "time4_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 4, iReward);
                                        break;
                                    case "time5_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 5, iReward);
                                        break;
                                    case "time6_reward":
                                        info.SaveDungeonReward(stMapInfo.e_Type.time.ToString() + 6, iReward);
                                        break;
                                }
                            }
                        }
                        break;
                    }
                #endregion
                #region clearmaps
                case "clearmaps":
                    {
                        XmlNodeList xmlNodeListClear = xmlNodeList[i].ChildNodes;
                        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

                        xmlAttributeCollection = null;
                        for (int d = 0; d < xmlNodeListClear.Count; ++d)
                        {
                            xmlAttributeCollection = xmlNodeListClear[d].Attributes;

                            // A fresh stClearMapInfo per child. Attributes not present leave its
                            // fields at their defaults, and the record is handed to the map
                            // control either way.
                            stClearMapInfo clearMapinfo = new stClearMapInfo();

                            strTag = CFileControl.e_Attribute.iMapIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iMapIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iClearCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iClearCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iDayTryCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iDayTryCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iDayResetCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iDayResetCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iDayRewardPartCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iDayRewardPartCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iScore.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iScore = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btMapResult.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // The file's btMapResult byte is cast to CUserInfo.e_MapResult
                                    // and stored as eMapResult.
                                    clearMapinfo.eMapResult = (CUserInfo.e_MapResult)byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iMaxRound.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.iMaxRound = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lClearTime.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.lClearTime = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bMapClear.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.bMapClear = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                }
                            }
                            strTag = CFileControl.e_Attribute.bSoloPlay.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    clearMapinfo.bSoloPlay = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                }
                            }

                            strTag = CFileControl.e_Attribute.dateTime.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // DateTime.Parse reads the text with the current culture, like
                                    // the numeric parsers.
                                    clearMapinfo.dateTime = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Every child, even one with no attributes, produces a SetClearMap
                            // call.
                            pMapControl.SetClearMap(clearMapinfo);
                        }
                        break;
                    }
                #endregion
                #region equips
                case "equips":
                    {
                        XmlNodeList xmlNodeListEquip = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListEquip.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListEquip[e].Attributes;

                            // These values are reset for each equipment element. iSaveSlot and
                            // iSaveRuneIndex are declared here too, so among one element's rune
                            // children, a child missing slot or runeindex reuses the previous rune
                            // child's value.
                            int iSaveCharacterIndex = 0;
                            int iSaveItemIndex = 0;
                            short sSaveUpgrade = 0;
                            short sSaveSmelt = 0;
                            int iSaveExperience = 0;
                            int iSaveSlot = 0;
                            int iSaveRuneIndex = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iItemIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btUpgrade.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // btUpgrade is read with Int16.Parse into a short, so values
                                    // up to 32767 are accepted.
                                    sSaveUpgrade = Int16.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.sSmelt.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    sSaveSmelt = Int16.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iExperience.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveExperience = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Creates or updates the upgrade record for this character and item,
                            // then fetches it back so the rune children below can be attached to
                            // it.
                            info.SetItemUpgrade(iSaveCharacterIndex, iSaveItemIndex, sSaveUpgrade, sSaveSmelt, iSaveExperience, (byte)0);
                            CCharacter.cItemUpgrade pCharacterItemUpgrade = info.GetItemUpgrade(iSaveCharacterIndex, iSaveItemIndex);

                            // Child elements of an equipment element are rune inlays. Reading them
                            // reassigns xmlAttributeCollection, after the element's own attributes
                            // have all been read above.
                            XmlNodeList xmlNodeListEquipInlay = xmlNodeListEquip[e].ChildNodes;

                            for (int k = 0; k < xmlNodeListEquipInlay.Count; ++k)
                            {
                                xmlAttributeCollection = xmlNodeListEquipInlay[k].Attributes;

                                strTag = CFileControl.e_Attribute.slot.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        iSaveSlot = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }

                                strTag = CFileControl.e_Attribute.runeindex.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        iSaveRuneIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }

                                // If GetItemUpgrade found no record, the rune values are read but
                                // not stored.
                                if (pCharacterItemUpgrade != null)
                                {
                                    pCharacterItemUpgrade.SetRuneInfo(iSaveSlot, iSaveRuneIndex);
                                }
                            }
                        }
                        break;
                    }
                #endregion
                #region items
                case "items":
                    {
                        XmlNodeList xmlNodeListItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeListItem.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeListItem[m].Attributes;

                            // Each item child becomes one AddItem call; missing attributes become
                            // 0 or false.
                            int iSaveItemIndex = 0;
                            byte btItemType = 0;
                            int iSaveItemCount = 0;
                            int iInfoIndex = 0;
                            int iRuneExp = 0;
                            byte btRuneLevel = 0;
                            bool bEquipRune = false;

                            strTag = CFileControl.e_Attribute.iItemIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btItemType.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btItemType = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iItemCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveItemCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iInfoIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iInfoIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iRuneExp.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iRuneExp = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btRuneLevel.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btRuneLevel = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bEquipRune.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    bEquipRune = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                }
                            }

                            // btItemType is cast to CItem.e_Type, and rune experience, level and
                            // equipped flag are passed for every item.
                            info.AddItem(iSaveItemIndex, (CItem.e_Type)btItemType, iSaveItemCount, iInfoIndex, iRuneExp, btRuneLevel, bEquipRune);
                        }
                        break;
                    }
                #endregion
                #region quests
                case "quests":
                    {
                        XmlNodeList xmlNodeListQuest = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int q = 0; q < xmlNodeListQuest.Count; ++q)
                        {
                            xmlAttributeCollection = xmlNodeListQuest[q].Attributes;

                            // One stQuestProcess is filled per child and passed to
                            // QuestProcessUpdate with false.
                            stQuestProcess quest = new stQuestProcess();

                            strTag = CFileControl.e_Attribute.iIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iDateKey.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iProcess.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // Progress goes through SetProcess while the other quest
                                    // fields are plain assignments.
                                    quest.SetProcess(int.Parse(xmlAttributeCollection[strTag].Value));
                                }
                            }
                            strTag = CFileControl.e_Attribute.iClearCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.iClearCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bClear.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.bClear = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                }
                            }
                            strTag = CFileControl.e_Attribute.bReward.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.bReward = byte.Parse(xmlAttributeCollection[strTag].Value) == 1;
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtRewardTime.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.dtRewardTime = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iPrevCash.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.iPrevCash = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iAfterCash.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    quest.iAfterCash = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            info.QuestProcessUpdate(quest, false);
                        }
                        break;
                    }
                #endregion
                #region buyitems
                case "buyitems":
                    {
                        XmlNodeList xmlNodeListItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int b = 0; b < xmlNodeListItem.Count; ++b)
                        {
                            xmlAttributeCollection = xmlNodeListItem[b].Attributes;
                            int iIndex = 0;

                            strTag = CFileControl.e_Attribute.iIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Indexes are appended without checks, so a missing attribute adds 0
                            // and repeated entries stay repeated.
                            info.lstBuyItem.Add(iIndex);
                        }

                        break;
                    }
                #endregion
                #region pveteams
                case "pveteams":
                    {
                        // Team elements carry the formation on the element itself and the members
                        // as children, so the attributes switch from the element to each child in
                        // turn.
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // The PvE team is loaded with true as the last argument of
                                // SetTeamFormation and AddTeamCharacter; every other team type
                                // below passes false.
                                info.SetTeamFormation(e_TeamType.pve, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), true);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Members are kept only if the character info for the index is active.
                            // The check uses pCharacterControl's info, not whether the user's own
                            // list holds the character.
                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                // The third constructor argument is 0 for every team member loaded
                                // in this method.
                                info.AddTeamCharacter(e_TeamType.pve, new cTeamCharacter(btSlot, iCharacterIndex, 0), true);
                            }
                        }
                        break;
                    }
                #endregion
                #region pve2teams
                // Second PvE team: same layout as pveteams, stored under e_TeamType.pve2 with
                // false as the last argument.
                case "pve2teams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.pve2, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            // Slot and index default to 0 for a child missing them; index 0 is
                            // then kept only if the info for index 0 is active.
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.pve2, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region pve3teams
                // Third PvE team, under e_TeamType.pve3.
                case "pve3teams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.pve3, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.pve3, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region pvpteams
                // The player's own PvP team; the opponent's PvP team is rebuilt separately in the
                // pvpInfo section.
                case "pvpteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.pvp, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.pvp, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region challengeteams
                // Challenge dungeon team, under e_TeamType.challenge.
                case "challengeteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.challenge, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.challenge, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region goldteams
                // Gold dungeon team, under e_TeamType.gold.
                case "goldteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.gold, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.gold, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region expteams
                // Experience dungeon team, under e_TeamType.exp.
                case "expteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.exp, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.exp, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region illusionteams
                // Illusion dungeon team, under e_TeamType.illusion.
                case "illusionteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.illusion, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.illusion, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region bossteams
                // Boss dungeon team, under e_TeamType.boss.
                case "bossteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.boss, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.boss, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region mirrorteams
                // Mirror team, under e_TeamType.mirror.
                case "mirrorteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.mirror, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.mirror, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region timeteams
                // One team under e_TeamType.time, separate from the numbered dungeon_time records
                // read further down.
                case "timeteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.time, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.time, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region weekteams
                // The element name weekteams maps to e_TeamType.day_of_week.
                case "weekteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.day_of_week, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }

                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.day_of_week, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region coopteams
                // The element name coopteams maps to e_TeamType.guild_coop.
                case "coopteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.guild_coop, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }
                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.guild_coop, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region tournamentteams
                // Tournament team, under e_TeamType.tournament.
                case "tournamentteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.tournament, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }
                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.tournament, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region newraidteams
                // The element name newraidteams maps to e_TeamType.guild_newraid.
                case "newraidteams":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                info.SetTeamFormation(e_TeamType.guild_newraid, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                            }
                        }
                        XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                        {
                            xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                            int iCharacterIndex = 0;
                            byte btSlot = 0;

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.AddTeamCharacter(e_TeamType.guild_newraid, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                            }
                        }
                        break;
                    }
                #endregion
                #region listLastselectmaps
                case "listLastselectmaps":
                    {
                        XmlNodeList xmlNodeListMap = xmlNodeList[i].ChildNodes;
                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeListMap.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeListMap[m].Attributes;
                            // eType defaults to normal and the date stays an empty string when
                            // absent; SetLastSelectMap receives the date as text, not parsed.
                            stMapInfo.e_Type eSaveType = stMapInfo.e_Type.normal;
                            int iSaveMap_Index = 0;
                            string strSaveDate = string.Empty;

                            strTag = CFileControl.e_Attribute.eType.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    eSaveType = (stMapInfo.e_Type)byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iMapIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iSaveMap_Index = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    strSaveDate = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            info.SetLastSelectMap(eSaveType, iSaveMap_Index, strSaveDate);
                        }
                        break;
                    }
                #endregion
                #region listPurchase
                // Stored order IDs are re-added one by one; a child without orderId adds an empty
                // string.
                case "listPurchase":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;

                            string strOrderId = string.Empty;

                            strTag = CFileControl.e_Attribute.orderId.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    strOrderId = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            info.AddPurchaseInfo(strOrderId);
                        }
                        break;
                    }
                #endregion
                #region listiOSPurchase
                // Same as listPurchase, but reads iOSPurchaseInfo into AddiOSPurchaseInfo.
                case "listiOSPurchase":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;

                            string strOrderId = string.Empty;

                            strTag = CFileControl.e_Attribute.iOSPurchaseInfo.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    strOrderId = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            info.AddiOSPurchaseInfo(strOrderId);
                        }
                        break;
                    }
                #endregion
                #region listNoneConsumePurchase
                // Same layout again, reading strNoneConsumePurchase into
                // AddNoneConsumePurchaseInfo.
                case "listNoneConsumePurchase":
                    {
                        XmlNodeList xmlNodeListInfo = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int n = 0; n < xmlNodeListInfo.Count; ++n)
                        {
                            xmlAttributeCollection = xmlNodeListInfo[n].Attributes;

                            string strProduct = string.Empty;

                            strTag = CFileControl.e_Attribute.strNoneConsumePurchase.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    strProduct = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            info.AddNoneConsumePurchaseInfo(strProduct);
                        }
                        break;
                    }
                #endregion
                #region dungeon_challenge,dungeon_boss, dungeon_time
                case "dungeon_challenge":
                case "dungeon_boss":
                case "dungeon_time0":
                case "dungeon_time1":
                case "dungeon_time2":
                case "dungeon_time3":
                case "dungeon_time4":
                case "dungeon_time5":
                case "dungeon_time6":
                case "dungeon_time7":
                case "dungeon_time8":
                case "dungeon_time9":
                case "dungeon_time10":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        // Defaults to the challenge record. dungeon_boss switches to the boss
                        // record, and any name containing dungeon_time selects an entry of
                        // lstDungeonTimeInfo.
                        cDungeonSaveInfo dungeonSaveInfo = info.pDungeonChallengeInfo;
                        if (xmlNodeList[i].Name == "dungeon_boss")
                        {
                            dungeonSaveInfo = info.pDungeonBossInfo;
                        }
                        else if (xmlNodeList[i].Name.Contains("dungeon_time"))
                        {
                            // The index is the text after the 12-character prefix dungeon_time:
                            // for dungeon_time10 that is Substring(12, 14 - 12), the string 10, so
                            // lstDungeonTimeInfo[10]; an index past the list's end throws.
                            dungeonSaveInfo = info.lstDungeonTimeInfo[int.Parse(xmlNodeList[i].Name.Substring("dungeon_time".Length, xmlNodeList[i].Name.Length - "dungeon_time".Length))];
                        }

                        // The dungeon element's own attributes go onto the selected record before
                        // its children are read.
                        strTag = CFileControl.e_Attribute.lYesterDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                dungeonSaveInfo.lYesterDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lTodayDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                dungeonSaveInfo.lTodayDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lTodayHourKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                dungeonSaveInfo.lTodayHourKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iYesterRound.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                dungeonSaveInfo.iYesterRound = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTodayRound.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                dungeonSaveInfo.iTodayRound = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        // Children named char and mon are appended to the record's lists and any
                        // other child name is skipped. Add appends, so entries already in the
                        // lists stay ahead of the loaded ones.
                        XmlNodeList xmlNodeListDungeon = xmlNodeList[i].ChildNodes;
                        for (int d = 0; d < xmlNodeListDungeon.Count; ++d)
                        {
                            xmlAttributeCollection = xmlNodeListDungeon[d].Attributes;

                            switch (xmlNodeListDungeon[d].Name)
                            {
                                case "char":
                                    {
                                        cDungeonSaveInfo.cChar charInfo = new cDungeonSaveInfo.cChar();

                                        strTag = CFileControl.e_Attribute.iIndex.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                charInfo.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.biHP.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                charInfo.biHP = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.bDied.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                // bDied is a byte flag, 1 meaning died.
                                                charInfo.bDied = (byte.Parse(xmlAttributeCollection[strTag].Value) == 1);
                                            }
                                        }

                                        dungeonSaveInfo.lstChar.Add(charInfo);
                                        break;
                                    }
                                case "mon":
                                    {
                                        cDungeonSaveInfo.cMon monInfo = new cDungeonSaveInfo.cMon();

                                        strTag = CFileControl.e_Attribute.iIndex.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.biHP.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.biHP = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.biMaxHP.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.biMaxHP = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.posX.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                // Position components are parsed one by one into
                                                // v3Pos; a missing component keeps the value the new
                                                // cMon started with.
                                                monInfo.v3Pos.x = float.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.posY.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.v3Pos.y = float.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.posZ.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.v3Pos.z = float.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.bDied.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                monInfo.bDied = (byte.Parse(xmlAttributeCollection[strTag].Value) == 1);
                                            }
                                        }

                                        dungeonSaveInfo.lstMon.Add(monInfo);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                #endregion
                #region pvpInfo

                case "pvpInfo":
                    {
                        // PvP opponent data is restored only from local files; cloud loads skip
                        // the whole element.
                        if (bLoadFromCloud == false)
                        {
                            xmlAttributeCollection = xmlNodeList[i].Attributes;

                            strTag = CFileControl.e_Attribute.iEnemyPvpKey.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // Written through the client's current pUser, which after the
                                    // userinfo section is the user fetched by the saved sequence,
                                    // not through the info local.
                                    CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iEnemyPvpKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.l3v3UserSeq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // l3v3UserSeq goes to the game mode object, not to user info.
                                    CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lEnemySeq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            strTag = CFileControl.e_Attribute.lUserSeq.ToString();
                            long lUser1Seq = 0;
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lUser1Seq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // An opponent user is rebuilt only when the element names a non-zero
                            // user sequence.
                            if (lUser1Seq != 0)
                            {
                                CUserControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;
                                CUser pUser = new CUser();

                                // The same lUserSeq attribute is read again, this time into the
                                // new CUser.
                                strTag = CFileControl.e_Attribute.lUserSeq.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pUser.lUserSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.eFriendType.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pUser.eFriendType = (CUser.e_FriendType)byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.strName.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pUser.pUserInfo.strName = xmlAttributeCollection[strTag].Value;
                                    }
                                }
                                strTag = CFileControl.e_Attribute.iEmblem.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pUser.pUserInfo.iEmblem = int.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.eArenaRank.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        pUser.pUserInfo.eArenaRank = (e_ArenaRank)byte.Parse(xmlAttributeCollection[strTag].Value);
                                    }
                                }
                                strTag = CFileControl.e_Attribute.eTeamFormation.ToString();
                                if (xmlAttributeCollection[strTag] != null)
                                {
                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                    {
                                        // Formation for the opponent's PvP team, with false as the
                                        // last argument, like the player's non-PvE teams.
                                        pUser.pUserInfo.SetTeamFormation(e_TeamType.pvp, (e_TeamFormation)byte.Parse(xmlAttributeCollection[strTag].Value), false);
                                    }
                                }

                                // btPVPTeam is set to 1 for the rebuilt opponent whatever the file
                                // holds.
                                pUser.pUserInfo.btPVPTeam = 1;

                                XmlNodeList xmlNodeListTeam = xmlNodeList[i].ChildNodes;
                                xmlAttributeCollection = null;
                                for (int t = 0; t < xmlNodeListTeam.Count; ++t)
                                {
                                    xmlAttributeCollection = xmlNodeListTeam[t].Attributes;
                                    // Child pvpteam elements give the opponent's team members, and
                                    // character elements give bot characters with stored combat
                                    // stats; other child names are skipped.
                                    switch (xmlNodeListTeam[t].Name)
                                    {
                                        case "pvpteam":
                                            {
                                                int iCharacterIndex = 0;
                                                byte btSlot = 0;

                                                strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSlot.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }

                                                // Same active check as the player's own teams.
                                                stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
                                                if (characterInfo.bActive == true)
                                                {
                                                    pUser.pUserInfo.AddTeamCharacter(e_TeamType.pvp, new cTeamCharacter(btSlot, iCharacterIndex, 0), false);
                                                }
                                                break;
                                            }
                                        case "character":
                                            {
                                                // A bot copy of an opponent character: grade and
                                                // mastery come from the file, the skin is set
                                                // without a reserved skin, and the combat numbers go
                                                // into pPlayerInfo.
                                                CCharacter pEnemy = new CCharacter();

                                                strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iSkin.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.iSkin = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btGrade.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.btGrade = byte.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btMastery.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.btMastery = byte.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btMasterRank.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.btMasterRank = byte.Parse(xmlAttributeCollection[strTag].Value);
                                                    }                                                  
                                                }
                                                strTag = CFileControl.e_Attribute.biBotAttack.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.biBotAttack = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.biBotDefence.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.biBotDefence = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.biBotMaxHP.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.biBotMaxHP = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotCriticalPercent.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotCriticalPercent = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotCriticalAttack.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotCriticalAttack = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotAttackSpeed.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotAttackSpeed = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotMoveSpeed.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotMoveSpeed = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotDefencePenetrate.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotDefencePenetrate = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.iBotDefenceMastery.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.pPlayerInfo.iBotDefenceMastery = int.Parse(xmlAttributeCollection[strTag].Value);
                                                    }
                                                }

                                                strTag = CFileControl.e_Attribute.btSkill1.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        // Skill power attributes map to fixed slots:
                                                        // btSkill1 to slot 1, btSkill2 to 2, btSkill5 to 5,
                                                        // btSkill11 to 11, btSkill21 to 21 and btSkill25 to
                                                        // 25. Each is parsed as int.
                                                        pEnemy.SetSkillPowerAtSlot(1, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSkill2.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.SetSkillPowerAtSlot(2, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSkill5.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.SetSkillPowerAtSlot(5, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSkill11.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.SetSkillPowerAtSlot(11, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSkill21.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.SetSkillPowerAtSlot(21, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }
                                                strTag = CFileControl.e_Attribute.btSkill25.ToString();
                                                if (xmlAttributeCollection[strTag] != null)
                                                {
                                                    if (xmlAttributeCollection[strTag].Value != string.Empty)
                                                    {
                                                        pEnemy.SetSkillPowerAtSlot(25, int.Parse(xmlAttributeCollection[strTag].Value));
                                                    }
                                                }

                                                // Marked as a bot before being added to the opponent
                                                // user.
                                                pEnemy.pPlayerInfo.bBot = true;
                                                pUser.pUserInfo.AddCharacter(pEnemy);

                                                pControl.AddUser(pUser);
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                        
                        break;
                    }
                #endregion
                #region shopInfo
                case "shopInfo":
                    {
                        xmlAttributeCollection = xmlNodeList[i].Attributes;
                        // Counters and timers are read from the shopInfo element's attributes
                        // directly into the user's shop record; the children then fill its
                        // dictionaries.
                        cShopSaveInfo shopSaveInfo = info.pShopSaveInfo;

                        strTag = CFileControl.e_Attribute.iTodayRubyToGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iTodayRubyToGold = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iTodayRubyToLife.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iTodayRubyToLife = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btRubyToGoldCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btRubyToGoldCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btRubyToLifeCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btRubyToLifeCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btExchangeRubyToLifeCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btExchangeRubyToLifeCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btExchangeRubyToGoldCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btExchangeRubyToGoldCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btExchangeAutoClearCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btExchangeAutoClearCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.btExchangeHardResetCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btExchangeHardResetCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.iFreeGachaGoldKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iFreeGachaGoldKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iFreeGachaRubyKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iFreeGachaRubyKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dtFreeGachaGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // Free gacha times are parsed as DateTime, with the matching byte
                                // counts stored beside them.
                                shopSaveInfo.dtFreeGachaGold = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btFreeGachaGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btFreeGachaGold = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dtFreeGachaRuby.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.dtFreeGachaRuby = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btFreeGachaRuby.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btFreeGachaRuby = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.btGachaGoldCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btGachaGoldCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btGachaRubyCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btGachaRubyCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.lGachaCharacterDateKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.lGachaCharacterDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iGachaCharacterCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iGachaCharacterCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iGachaCharacterRewardCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iGachaCharacterRewardCount = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.iFreeCoreGoldKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iFreeCoreGoldKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.iFreeCoreRubyKey.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.iFreeCoreRubyKey = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dtFreeCoreGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.dtFreeCoreGold = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btFreeCoreGold.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btFreeCoreGold = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.dtFreeCoreRuby.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.dtFreeCoreRuby = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btFreeCoreRuby.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btFreeCoreRuby = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        strTag = CFileControl.e_Attribute.btCoreGoldCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btCoreGoldCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.btCoreRubyCount.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                shopSaveInfo.btCoreRubyCount = byte.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }

                        // These scratch values are declared once for all shop children, so a child
                        // missing an attribute reuses the value left by the previous child, not 0.
                        byte btSlot = 0;
                        int iIndex = 0;
                        int iDateKey = 0;
                        int iCount = 0;
                        long lDateKey = 0;

                        XmlNodeList xmlNodeListShopInfo = xmlNodeList[i].ChildNodes;
                        for (int s = 0; s < xmlNodeListShopInfo.Count; ++s)
                        {
                            xmlAttributeCollection = xmlNodeListShopInfo[s].Attributes;

                            switch (xmlNodeListShopInfo[s].Name)
                            {
                                case "shopgold":
                                    {
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // Dictionary.Add throws ArgumentException for a key
                                        // already present, and nothing here catches it; each slot
                                        // appears once per shop dictionary.
                                        shopSaveInfo.dicShopGold.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "shopruby":
                                    {
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopRuby.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "shophoner":
                                    {
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopHoner.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "shopwinner":
                                    {
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopWinner.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "shopchallenge":
                                    {
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopChallenge.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "shopresetcount":
                                    {
                                        // shopresetcount uses the key attribute, not slot, for its
                                        // byte key.
                                        strTag = CFileControl.e_Attribute.key.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.count.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopResetcount.Add(btSlot, iCount);
                                        break;
                                    }
                                case "shopresettime":
                                    {
                                        strTag = CFileControl.e_Attribute.key.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.time.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                // shopresettime reads the time attribute into
                                                // lDateKey.
                                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicShopResetTime.Add(btSlot, lDateKey);
                                        break;
                                    }
                                case "dailyevent":
                                    {
                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // dailyevent maps an event index to an int date key.
                                        shopSaveInfo.dicDailyEvent.Add(iIndex, iDateKey);
                                        break;
                                    }
                                case "specialevent":
                                    {
                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.count.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // specialevent stores a count per index.
                                        shopSaveInfo.dicSpecialEvent.Add(iIndex, iCount);
                                        break;
                                    }
                                case "specialreward":
                                    {
                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicSpecialReward.Add(iIndex, iDateKey);
                                        break;
                                    }
                                case "specialdate":
                                    {
                                        strTag = CFileControl.e_Attribute.datekey.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // specialdate groups indexes by date key: children with
                                        // datekey 5 and indexes 3 then 8 give one entry whose list
                                        // holds 3 then 8.
                                        if (shopSaveInfo.dicSpecialDate.ContainsKey(iDateKey) == false)
                                        {
                                            shopSaveInfo.dicSpecialDate.Add(iDateKey, new List<int>());
                                        }

                                        shopSaveInfo.dicSpecialDate[iDateKey].Add(iIndex);
                                        break;
                                    }
                                case "shoptab":
                                    {
                                        cShopTab shopTab = new cShopTab();

                                        strTag = CFileControl.e_Attribute.section.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                shopTab.iSection = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.itemindex.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                shopTab.iItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.itemcount.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                shopTab.iItemCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.slot.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                shopTab.btSlot = byte.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.price.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                shopTab.iPrice = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // Shop tabs are grouped by section in file order, and each
                                        // section's list is created on first use.
                                        if (shopSaveInfo.dicShopTab.ContainsKey(shopTab.iSection) == false)
                                        {
                                            shopSaveInfo.dicShopTab.Add(shopTab.iSection, new List<cShopTab>());
                                        }

                                        shopSaveInfo.dicShopTab[shopTab.iSection].Add(shopTab);
                                        break;
                                    }
                                case "shoprandom":
                                    {
                                        stRandom random = new stRandom();

                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                random.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.key.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                random.iKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.count.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                random.iCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        // Random shop entries are keyed by their own iIndex, with
                                        // the whole struct stored as the value.
                                        shopSaveInfo.dicRandom.Add(random.iIndex, random);
                                        break;
                                    }
                                case "specialpackage":
                                    {
                                        strTag = CFileControl.e_Attribute.index.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }
                                        strTag = CFileControl.e_Attribute.key.ToString();
                                        if (xmlAttributeCollection[strTag] != null)
                                        {
                                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                                            {
                                                // specialpackage reads the key attribute into
                                                // iDateKey.
                                                iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                            }
                                        }

                                        shopSaveInfo.dicSpecialPackage.Add(iIndex, iDateKey);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                    #endregion
                #region listMail
                case "listMail":
                    {
                        XmlNodeList xmlNodeListMail = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeListMail.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeListMail[m].Attributes;
                            // One stMailInfo per child, handed to AddMail; missing attributes
                            // leave default values.
                            stMailInfo mail = new stMailInfo();

                            strTag = CFileControl.e_Attribute.lMailSeq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.lMailSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.title.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.strTitle = xmlAttributeCollection[strTag].Value;
                                }
                            }
                            strTag = CFileControl.e_Attribute.code.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // The code attribute fills iTitle, the numeric title beside
                                    // the text title read just above.
                                    mail.iTitle = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.enddate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.dtEndDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtReceiveDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.dtReceiveDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.itemindex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.iItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.itemcount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // Mail item counts use BigInteger, unlike the int counts of
                                    // items and shop tabs.
                                    mail.iItemCount = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btItemType.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.btItemType = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.check.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // check, receive and bServerTime2 are parsed with bool.Parse,
                                    // so they must read True or False.
                                    mail.bCheck = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.receive.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.bReceive = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bServerTime2.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.bServerTime2 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iDateKey.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.iDateKey = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btDateType.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    mail.btDateType = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            info.AddMail(mail);
                        }
                        break;
                    }
                    #endregion
                #region listLiveItem
                case "listLiveItem":
                    {
                        XmlNodeList xmlNodeListLiveItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int l = 0; l < xmlNodeListLiveItem.Count; ++l)
                        {
                            xmlAttributeCollection = xmlNodeListLiveItem[l].Attributes;
                            // Live items are appended directly to info.lstLiveItem without a
                            // method call; dates go through DateTime.Parse.
                            stLiveItem liveItem = new stLiveItem();

                            strTag = CFileControl.e_Attribute.fItemValue.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // fItemValue uses float.Parse with the current culture.
                                    liveItem.fItemValue = float.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.strComment.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.strComment = xmlAttributeCollection[strTag].Value;
                                }
                            }
                            strTag = CFileControl.e_Attribute.eSection.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.eSection = (stLiveItem.e_Section)byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.eLiveType.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.eLiveType = (stLiveItem.e_LiveType)byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtUseDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.dtUseDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtEndDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.dtEndDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtServerDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.dtServerDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtClientEndDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.dtClientEndDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iSecond.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.iSecond = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iCodeName.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.iCodeName = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iCodeExplain.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.iCodeExplain = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.strIcon.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    liveItem.strIcon = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            info.lstLiveItem.Add(liveItem);
                        }
                        break;
                    }
                #endregion
                #region firstbuyevents
                case "firstbuyevents":
                    {
                        XmlNodeList xmlNodeListEvent = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListEvent.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListEvent[e].Attributes;
                            int iShopIndex = 0;

                            strTag = CFileControl.e_Attribute.shopindex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iShopIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Shop index 0 or missing is skipped; duplicates are appended again.
                            if (iShopIndex != 0)
                            {
                                info.lstFirstBuyEvent.Add(iShopIndex);
                            }
                        }
                        break;
                    }
                #endregion
                #region lstDiceRecord
                case "lstDiceRecord":
                    {
                        XmlNodeList xmlNodeListDiceRecord = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListDiceRecord.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListDiceRecord[e].Attributes;
                            int iIndex = 0;

                            strTag = CFileControl.e_Attribute.index.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Index 0 or missing is skipped; duplicates are kept.
                            if (iIndex != 0)
                            {
                                info.lstDiceRecord.Add(iIndex);
                            }
                        }
                        break;
                    }
                #endregion
                #region BuyPackageOnlyOneItem
                case "BuyPackageOnlyOneItem":
                    {
                        XmlNodeList xmlNodeListPackageOneItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListPackageOneItem.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListPackageOneItem[e].Attributes;
                            int iShopIndex = 0;
                            long lDate = 0;

                            strTag = CFileControl.e_Attribute.iShopIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iShopIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lDate = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            if (iShopIndex != 0)
                            {
                                // A missing key is first added with 0 and then overwritten, so the
                                // last child for an index wins: entries (7, 100) then (7, 250)
                                // leave 250.
                                if (info.dicBuyPackageOnlyOneItem.ContainsKey(iShopIndex) == false)
                                {
                                    info.dicBuyPackageOnlyOneItem.Add(iShopIndex, 0);
                                }

                                info.dicBuyPackageOnlyOneItem[iShopIndex] = lDate;
                            }
                        }
                        break;
                    }
                #endregion
                #region BuyPackageSpecialItem
                case "BuyPackageSpecialItem":
                    {
                        XmlNodeList xmlNodeListPackageSpecialItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListPackageSpecialItem.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListPackageSpecialItem[e].Attributes;
                            int iShopIndex = 0;
                            long lDate = 0;

                            strTag = CFileControl.e_Attribute.iShopIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iShopIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lDate = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            if (iShopIndex != 0)
                            {
                                // Same last-entry-wins rule as BuyPackageOnlyOneItem.
                                if (info.dicBuyPackageSpecialItem.ContainsKey(iShopIndex) == false)
                                {
                                    info.dicBuyPackageSpecialItem.Add(iShopIndex, 0);
                                }

                                info.dicBuyPackageSpecialItem[iShopIndex] = lDate;
                            }
                        }
                        break;
                    }
                #endregion
                #region BuyPackageDayItem
                case "BuyPackageDayItem":
                    {
                        XmlNodeList xmlNodeListPackageDayItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListPackageDayItem.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListPackageDayItem[e].Attributes;
                            int iShopIndex = 0;
                            long lDate = 0;

                            strTag = CFileControl.e_Attribute.iShopIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iShopIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lDate = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            if (iShopIndex != 0)
                            {
                                // Same last-entry-wins rule again.
                                if (info.dicBuyPackageDayItem.ContainsKey(iShopIndex) == false)
                                {
                                    info.dicBuyPackageDayItem.Add(iShopIndex, 0);
                                }

                                info.dicBuyPackageDayItem[iShopIndex] = lDate;
                            }
                        }
                        break;
                    }
                #endregion
                #region BuyPackageDayDate
                case "BuyPackageDayDate":
                    {
                        XmlNodeList xmlNodeListPackageDayItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListPackageDayItem.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListPackageDayItem[e].Attributes;
                            int iShopIndex = 0;
                            // Starts at m_dtEmptyTime, so a child without dtDate stores that
                            // value.
                            DateTime dtDate = m_dtEmptyTime;

                            strTag = CFileControl.e_Attribute.iShopIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    iShopIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    dtDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            if (iShopIndex != 0)
                            {
                                // Add or overwrite, so here too the last child for an index wins.
                                if (info.dicBuyPackageDayDate.ContainsKey(iShopIndex) == false)
                                {
                                    info.dicBuyPackageDayDate.Add(iShopIndex, dtDate);
                                }
                                else
                                {
                                    info.dicBuyPackageDayDate[iShopIndex] = dtDate;
                                }
                            }
                        }
                        break;
                    }
                #endregion
                #region lstEventEntry
                case "lstEventEntry":
                    {
                        XmlNodeList xmlNodeListEvent = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListEvent.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListEvent[e].Attributes;
                            stEventEntry entry = new stEventEntry();

                            strTag = CFileControl.e_Attribute.iEventIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    entry.iEventIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iItemIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    entry.iItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iEntryCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    entry.iEntryCount = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Event entries are appended with no duplicate check.
                            info.lstEventEntry.Add(entry);
                        }
                        break;
                    }
                #endregion
                #region lstTrainingHunter
                case "lstTrainingHunter":
                    {
                        XmlNodeList xmlNodeListHunter = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListHunter.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListHunter[e].Attributes;
                            cTrainingHunter trainingHunter = new cTrainingHunter();

                            strTag = CFileControl.e_Attribute.iSlot.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    trainingHunter.iSlot = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    trainingHunter.iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.fTime.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    trainingHunter.fTime = float.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Training hunters whose character index is not active in the
                            // character info are dropped.
                            stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(trainingHunter.iCharacterIndex);
                            if (characterInfo.bActive == true)
                            {
                                info.lstTrainingHunter.Add(trainingHunter);
                            }
                        }
                        break;
                    }
                #endregion
                #region lstTrainingItem
                case "lstTrainingItem":
                    {
                        XmlNodeList xmlNodeListItem = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeListItem.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeListItem[e].Attributes;
                            cTrainingItem trainingItem = new cTrainingItem();

                            strTag = CFileControl.e_Attribute.iItemIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    trainingItem.iItemIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.biItemCount.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    // The item count goes through SetItemCount with a BigInteger
                                    // read from decimal text.
                                    trainingItem.SetItemCount(new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value));
                                }
                            }

                            info.lstTrainingItem.Add(trainingItem);
                        }
                        break;
                    }
                #endregion

                //친구 소환서 사용 정보
                #region dicFriendSummonUse
                case "dicFriendSummonUse":
                    {
                        XmlNodeList xmlNodeList_FriendSummonUse = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeList_FriendSummonUse.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeList_FriendSummonUse[e].Attributes;
                            long lUserSeq = 0;
                            long lDateKey = 0;

                            strTag = CFileControl.e_Attribute.lUserSeq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lUserSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.lDateKey.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Unlike the package dictionaries, the first entry for a user sequence
                            // wins and later duplicates are ignored.
                            if (info.dicFriendSummonUse.ContainsKey(lUserSeq) == false)
                            {
                                info.dicFriendSummonUse.Add(lUserSeq, lDateKey);
                            }
                        }
                        break;
                    }
                #endregion

                #region lstGuildRaidUserSeq

                case "lstGuildRaidUserSeq":
                    {
                        XmlNodeList xmlNodeList_GuildRaidUserSeq = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int e = 0; e < xmlNodeList_GuildRaidUserSeq.Count; ++e)
                        {
                            xmlAttributeCollection = xmlNodeList_GuildRaidUserSeq[e].Attributes;
                            long lUserSeq = 0;

                            strTag = CFileControl.e_Attribute.seq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    lUserSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // Zero or missing sequences are skipped.
                            if (lUserSeq != 0)
                            {
                                info.GuildRaidUserSeqAdd(lUserSeq);
                            }
                        }
                        break;
                    }

                #endregion

                #region lReturnStageGoKey
                case "lReturnStageGoKey":
                {
                    XmlNodeList xmlNodeListReturnStageGoKey = xmlNodeList[i].ChildNodes;
                    xmlAttributeCollection = null;
                    for (int s = 0; s < xmlNodeListReturnStageGoKey.Count; ++s)
                    {
                        xmlAttributeCollection = xmlNodeListReturnStageGoKey[s].Attributes;
                        int iSlot = 0;
                        long lDateKey = 0;

                        strTag = CFileControl.e_Attribute.slot.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                iSlot = int.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        strTag = CFileControl.e_Attribute.seq.ToString();
                        if (xmlAttributeCollection[strTag] != null)
                        {
                            if (xmlAttributeCollection[strTag].Value != string.Empty)
                            {
                                // The seq attribute holds the date key for this slot.
                                lDateKey = long.Parse(xmlAttributeCollection[strTag].Value);
                            }
                        }
                        // Slots outside the array are ignored: with an array of length 3, for
                        // example, slots 0 to 2 are written while 3 or -1 are skipped.
                        if (iSlot >= 0 && iSlot < info.lReturnStageGoKey.Length)
                        { 
                            info.lReturnStageGoKey[iSlot] = lDateKey;
                        }
                    }
                    break;
                }
                #endregion
                #region listMagoResetRecord
                case "listMagoResetRecord":
                    {
                        XmlNodeList xmlNodeListMagoResetRecord = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeListMagoResetRecord.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeListMagoResetRecord[m].Attributes;
                            // One record per child, handed to AddMagoResetRecord.
                            cMagoResetRecord record = new cMagoResetRecord();

                            strTag = CFileControl.e_Attribute.iCharacterIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.iCharacterIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btGrade.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.btGrade = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btMastery.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.btMastery = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btMasterRank.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.btMasterRank = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iOblivion.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.iOblivion = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iPriceOblivion.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.iPriceOblivion = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iAfterOblivion.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.iAfterOblivion = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.biMago.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.biMago = new ScottGarland.BigInteger(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iVersion.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.iVersion = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    record.dtDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            info.AddMagoResetRecord(record);
                        }
                        break;
                    }

                #endregion
                #region listUserChat
                case "listUserChat":
                    {
                        XmlNodeList xmlNodeListUserChat = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeListUserChat.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeListUserChat[m].Attributes;
                            cGuild.stGuildChat chat = new cGuild.stGuildChat();

                            strTag = CFileControl.e_Attribute.dtDate.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    chat.dtDate = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.strMessage.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    chat.strMessage = xmlAttributeCollection[strTag].Value;
                                }
                            }

                            // Each chat line is handed to AddUserChat.
                            info.AddUserChat(chat);
                        }
                        break;
                    }
                #endregion

                #region listUserReservePair
                case "listUserReservePair":
                    {
                        XmlNodeList xmlNodeList_ReservePair = xmlNodeList[i].ChildNodes;

                        xmlAttributeCollection = null;
                        for (int m = 0; m < xmlNodeList_ReservePair.Count; ++m)
                        {
                            xmlAttributeCollection = xmlNodeList_ReservePair[m].Attributes;
                            // Each pair's client fields are filled from the file.
                            cGuild.cReservePair pair = new cGuild.cReservePair();

                            strTag = CFileControl.e_Attribute.lSeq.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.lSeq = long.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.iIndex.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.iIndex = int.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.dtTime.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.dtTime = DateTime.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bAfterNoon.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bAfterNoon = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btHour.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.btHour = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.btMinute.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.btMinute = byte.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat0.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat0 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat1.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat1 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat2.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat2 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat3.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat3 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat4.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat4 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat5.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat5 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }
                            strTag = CFileControl.e_Attribute.bRepeat6.ToString();
                            if (xmlAttributeCollection[strTag] != null)
                            {
                                if (xmlAttributeCollection[strTag].Value != string.Empty)
                                {
                                    pair.client.bRepeat6 = bool.Parse(xmlAttributeCollection[strTag].Value);
                                }
                            }

                            // ClientToServer is called once the client fields are set and before
                            // the pair joins lstUserReservePair.
                            pair.ClientToServer();
                            info.lstUserReservePair.Add(pair);
                        }
                        break;
                    }
                    #endregion

            }
        }

        // Post-processing begins; the item control supplies the equip info read below.
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        // Runs after every section, so it sees characters added by the characters section as well
        // as any the user already had after AdminReset.
        for (int n = 0; n < info.lstCharacter.Count; ++n)
        {
            CCharacter character = info.lstCharacter[n];
            if (character == null)
                continue;

            // Characters with no skill list in their info are skipped for both the skill step and
            // the equipment step below.
            if (character.sCharacterInfo.lstSkill == null)
                continue;

            // Walks the character's skill list by position. A saved skill at the same position
            // keeps its slot and power but has eActive and iIndex rewritten; positions beyond the
            // saved list get a new skill.
            for (byte s = 0; s < character.sCharacterInfo.lstSkill.Count; ++s)
            {
                if (s < character.lstSkillInfo.Count)
                {
                    CCharacter.cSkillInfo skill = character.lstSkillInfo[s];
                    // Entries starting with a are active skills whose index is the rest of the
                    // string, so a1203 gives active 1203; any other entry is parsed whole as
                    // passive, so 507 gives passive 507. An empty entry makes [0] throw.
                    if (character.sCharacterInfo.lstSkill[s][0] == 'a')
                    {
                        skill.eActive = CCharacter.cSkillInfo.e_Active.active;
                        skill.iIndex = int.Parse(character.sCharacterInfo.lstSkill[s].Substring(1, character.sCharacterInfo.lstSkill[s].Length - 1));
                    }
                    else
                    {
                        skill.eActive = CCharacter.cSkillInfo.e_Active.passive;
                        skill.iIndex = int.Parse(character.sCharacterInfo.lstSkill[s]);
                    }
                }
                else
                {
                    // Created for a position the saved list lacks.
                    CCharacter.cSkillInfo skill = new CCharacter.cSkillInfo();
                    if (character.sCharacterInfo.lstSkill[s][0] == 'a')
                    {
                        skill.eActive = CCharacter.cSkillInfo.e_Active.active;
                        skill.iIndex = int.Parse(character.sCharacterInfo.lstSkill[s].Substring(1, character.sCharacterInfo.lstSkill[s].Length - 1));
                    }
                    else
                    {
                        skill.eActive = CCharacter.cSkillInfo.e_Active.passive;
                        skill.iIndex = int.Parse(character.sCharacterInfo.lstSkill[s]);
                    }
                    // New skills take position plus one as slot and power 1 for the first two
                    // positions, 0 after: with four listed skills and two saved, positions 2 and 3
                    // become slots 3 and 4 with power 0.
                    skill.btSlot = (byte)(s + 1);
                    skill.SetSkillPower(s <= 1 ? 1 : 0);

                    character.SetSkill(skill);
                }
            }

            // Each equip definition with a non-zero index whose owner is this character is
            // examined.
            foreach (int itemindex in pItemControl.dicEquipInfo.Keys)
            {
                if (pItemControl.dicEquipInfo.ContainsKey(itemindex) == true)
                {
                    stEquipInfo equipInfo = pItemControl.dicEquipInfo[itemindex];

                    if (equipInfo.iIndex == 0)
                    {
                        continue;
                    }
                    if (equipInfo.iCharacter != character.iCharacterIndex)
                    {
                        continue;
                    }

                    // upgrade 정보가 없다면 생성해준다.
                    CCharacter.cItemUpgrade pCharacterItemUpgrade = info.GetItemUpgrade(character.iCharacterIndex, equipInfo.eItemPart);
                    // GetItemUpgrade looks up by item part; if nothing is found, SetItemUpgrade
                    // creates a record from the equip index with zero upgrade, smelt and
                    // experience, and the lookup is repeated.
                    if (pCharacterItemUpgrade == null)
                    {
                        info.SetItemUpgrade(character.iCharacterIndex, equipInfo.iIndex, 0, 0, 0, 0);
                    }

                    pCharacterItemUpgrade = info.GetItemUpgrade(character.iCharacterIndex, equipInfo.eItemPart);
                    if (pCharacterItemUpgrade != null)
                    {
                        // Parts other than weapon, armor, glove and shoes keep the levelupWeapon
                        // default.
                        CQuestControl.e_Action eAction = CQuestControl.e_Action.levelupWeapon;
                        switch (pCharacterItemUpgrade.sEquipInfo.eItemT_Part)
                        {
                            case CItem.e_ItemPart.weapon:
                                eAction = CQuestControl.e_Action.levelupWeapon;
                                break;
                            case CItem.e_ItemPart.armor:
                                eAction = CQuestControl.e_Action.levelupArmor;
                                break;
                            case CItem.e_ItemPart.glove:
                                eAction = CQuestControl.e_Action.levelupGlove;
                                break;
                            case CItem.e_ItemPart.shoes:
                                eAction = CQuestControl.e_Action.levelupShoes;
                                break;
                        }

                        // One quest progress call per matching equip definition, made on every
                        // load.
                        info.QuestProcess(eAction, 1, 0, character.iCharacterIndex);
                    }
                }
            }
        }


        // A save with emblem 0 or no emblem gets 200000, and iPrevEmblem is then copied from it,
        // so a save lacking both ends with both at 200000.
        if (info.iEmblem == 0)
        {
            info.iEmblem = 200000;
        }

        if (info.iPrevEmblem == 0)
        {
            info.iPrevEmblem = info.iEmblem;
        }

        // Date keys are yyyyMMddHHmmss values held as long, so numeric order matches time order. A
        // key at or below this threshold, including 0 when the attribute was absent, is replaced
        // with the current real time in that format.
        if(info.lReturnDateKey <= 20170801125959)
        {
            //타임 시간 패치하기 전에 세이브된 데이터.
           DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetRealTime();
           // Formatting with yyyyMMddHHmmss gives a 14-digit number, with year, month, day, hour,
           // minute and second run together.
           info.lReturnDateKey = long.Parse(dtNow.ToString("yyyyMMddHHmmss"));
        }

        // Runs while iChangeValueSave is below 1 and then sets it to 1, so a file holding 1 skips
        // it. The high team power is recalculated only if it is positive.
        if (info.iChangeValueSave < 1)
        {
            if (info.biHighTeamPower > 0)
            {
                info.ResetStatsPoint(false, true);
                ScottGarland.BigInteger bi = info.GetHightTeamPower();
                info.biHighTeamPower = bi;
            }
            info.iChangeValueSave = 1;
        }
        // Runs on every load, after the one-time step.
        info.ResetStatsPoint(true, true);   //인게임 로드 초기.

        // 데이터 정리
        xmlDoc.RemoveAll();
        // The document's nodes are removed and the local reference dropped once every value has
        // been copied out.
        xmlDoc = null;

        //상품별지급지연.
        if (1 < m_iSaveID&& m_iVersionCode < ResourceSwitcher.GetCurrentVersionCode())
        {
            // Reached when m_iSaveID is above 1 and the save's version code is below the current
            // one: save ID 2 with stored code 150 and current code 151 qualifies, while save ID 1
            // never does.
            CLanguageControl pCLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            DateTime dtRealServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
            // The mail's date is three days after the real server time.
            DateTime dtDelay = dtRealServerTime.AddDays(3);
            info.SendMail(0, string.Empty, 899999, 100, dtDelay, 20001728, 0,false,0,0); // 보상 기간 +3일.
            // The save is written right after the mail is queued, with false passed to SaveFile.
            SaveFile(false);
        }
    }

}
