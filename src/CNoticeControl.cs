/*
 * Fetches notice and event lists as JSON, turns them into in-memory records and builds UI popups
 * from them. RequestNotice and RequestEvent are coroutines that wait on a WWW request they are
 * given. On success each replaces its list, starts a texture load for every image it finds, and
 * sets the load flag that SetNoticeData checks. DownloadNoticeTexture looks for a texture in a
 * memory dictionary, then in a disk folder, then downloads it, and every path ends by pushing the
 * texture to the UI element named by the image key. The Show methods read the lists and the
 * dictionary, so images not loaded yet are left out of a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

using System.Text.RegularExpressions;
using System.IO;

public class CNoticeControl : CControl
{
    public struct stNoticeImage
    {
        public string strImageUrl;
        public string strImageKey;
    }

    /// <summary>
    /// Disk cache folder for images. Files are named by the last segment of their URL, and
    /// DownloadNoticeImage creates the folder on its first write.
    /// </summary>
    protected static readonly string RESOURCE_PATH = Application.persistentDataPath + "/image_notice/";

    string note;
    public struct stWebNotice
    {
        public string title;
        public string summary;
        public string content;
        public string strdate;
        public List<stNoticeImage> lstImage;
    }

    public struct stWebEvent
    {
        public string title;
        public string strStartDate;
        public string strEndDate;
        public string strSummary;
        public string strImageKey;
    }

    public bool bWebEventLoad = false;
    public bool bWebNoticeLoad = false;
    public List<stWebNotice> m_lstWebNotice = new List<stWebNotice>();
    /// <summary>
    /// Texture cache keyed by image file name without extension, shared by notice images and event
    /// banners; two URLs that end in the same file stem map to one entry.
    /// </summary>
    Dictionary<string, Texture2D> m_dicNoticeImage = new Dictionary<string, Texture2D>();


    public List<stWebEvent> m_lstWebEvent = new List<stWebEvent>();


    /// <summary>
    /// The Active methods only set these flags and iActiveIndex; nothing in this class reads them.
    /// </summary>
    public bool bActiveNotice = false;
    public bool bActiveNoticeList = false;
    public bool bActiveEvent = false;
    public bool bActiveEventList = false;
    /// <summary>
    /// Shared by ActiveNotice and ActiveEvent, so whichever of the two is called last decides the
    /// index.
    /// </summary>
    public int iActiveIndex = 0;

    public bool bCurrentActiveNotice = false;

    public CNoticeControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {

    }

    public override void OnDestroy()
    {

    }

    public override void Init()
    {

    }

    public override IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete() == true)
        {
            yield break;
        }

        TryLoadFromFile();

        LoadFromFileComplete();
    }

    public override void Update()
    {
    }

    public void ActivateWebView(string strLoadUrl)
    {
        
    }

    public void ShowWebView()
    {
        
    }

    public void DeactivateWebView()
    {
        pUI.RemovePopupUI("popup_notice", true);
    }

    private void ProcessMessages()
    {
        
    }

    public void init()
    {
        
    }

    public void ActiveNoticeList()
    {
        bActiveNoticeList = true;
    }

    public void ActiveEventList()
    {
        bActiveEventList = true;
    }

    public void ActiveNotice(int iIndex=0)
    {
        bActiveNotice = true;
        iActiveIndex = iIndex;
    }

    public void ActiveEvent(int iIndex = 0)
    {
        bActiveEvent = true;
        iActiveIndex = iIndex;
    }

    public void ActiveInWebNotice()
    {
        string baseurl = "https://game.nanoo.so/BattleSquad";

        this.ActivateWebView(baseurl);
        this.ShowWebView();
    }
  
    /// <summary>
    /// Calls the setup only for lists whose flag is still false. The flags turn true only after a
    /// successful response, so a failed fetch is tried again on the next call.
    /// </summary>
    public void SetNoticeData()
    {
        if (!bWebNoticeLoad)
            SetWebNotice();
        if (!bWebEventLoad)
            SetWebEvent();
    }


    void SetWebNotice()
    {
    }

    void SetWebEvent()
    {
    }

    IEnumerator RequestNotice(WWW www)
    {
        yield return www;
        // On a request error the method ends without touching the list or the flag, so any earlier
        // data is kept.
        if (www.error == null)
        {
            // Cleared before refilling, so a second successful response replaces the list instead
            // of appending to it.
            m_lstWebNotice.Clear();

            JSONNode rootNode = JSON.Parse(www.text);

            // The loop count comes from listCnt, not from the length of noticeList.
            int iListCnt = int.Parse((string)rootNode["listCnt"]);
            if (iListCnt > 0)
            {
                // Matches an img tag and captures its quoted src value in group IMG; for
                // src='img/pic.png' the URL is img/pic.png and the key is pic.
                string strPattern = "<img\\b[^\\<\\>]+?\\bsrc\\s*=\\s*[\"'](?<IMG>.+?)[\"'][^\\<\\>]*?\\>";
                Regex mRegex = new Regex(strPattern);


                for (int i = 0; i < iListCnt; i++)
                {
                    stWebNotice sNotice = new stWebNotice();
                    sNotice.title = (string)rootNode["noticeList"][i]["noticeTitle"];
                    sNotice.summary = (string)rootNode["noticeList"][i]["noticeSummary"];
                    string content = (string)rootNode["noticeList"][i]["noticeContents"];
                    sNotice.strdate = (string)rootNode["noticeList"][i]["noticeDate"];

                    MatchCollection mCol = mRegex.Matches(content);

                    sNotice.lstImage = new List<stNoticeImage>();
                    if (mCol.Count > 0)
                    {
                        foreach (Match match in mCol)
                        {
                            stNoticeImage sImage = new stNoticeImage();
                            sImage.strImageUrl = match.Groups["IMG"].Value;
                            sImage.strImageKey = Path.GetFileNameWithoutExtension(sImage.strImageUrl);
                            sNotice.lstImage.Add(sImage);
                            // Loading starts for each image as soon as it is found, so its texture
                            // may already be cached when a popup opens.
                            DownloadNoticeTexture(sImage.strImageKey, sImage.strImageUrl);
                        }
                    }

                    // Strips all tags and literal "&nbsp" from the content for plain-label
                    // display. Images were pulled out before this step, so removing the tags loses
                    // nothing.
                    sNotice.content = Regex.Replace(content, @"<(.|\n)*?>|&nbsp", string.Empty);

                    m_lstWebNotice.Add(sNotice);
                }
            }
            // Set even when listCnt is 0, so an empty list still counts as loaded.
            bWebNoticeLoad = true;
        }
    }

    IEnumerator RequestEvent(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            m_lstWebEvent.Clear();

            JSONNode rootNode = JSON.Parse(www.text);

            int iListCnt = int.Parse( (string)rootNode["listCnt"]);
            if (iListCnt > 0)
            {
                for (int i = 0; i < iListCnt; i++)
                {
                    stWebEvent sEvent = new stWebEvent();
                    sEvent.title = (string)rootNode["eventList"][i]["eventTitle"];
                    sEvent.strStartDate = (string)rootNode["eventList"][i]["eventSDate"];
                    sEvent.strEndDate = (string)rootNode["eventList"][i]["eventEDate"];
                    sEvent.strSummary = (string)rootNode["eventList"][i]["eventSummary"];

                    string strBanner = (string)rootNode["eventList"][i]["eventBanner"];

                    stNoticeImage sImage = new stNoticeImage();
                    sImage.strImageUrl = strBanner;
                    // Each event has one banner, keyed the same way as notice images. The key is
                    // stored so that ShowEventPopup can find the texture.
                    sImage.strImageKey = Path.GetFileNameWithoutExtension(sImage.strImageUrl);
                    DownloadNoticeTexture(sImage.strImageKey, sImage.strImageUrl);
                    sEvent.strImageKey = sImage.strImageKey;

                    m_lstWebEvent.Add(sEvent);
                }
            }
            bWebEventLoad = true;
        }
    }

    /// <summary>
    /// strUI is both the cache key and the name of the UI element the texture is pushed to. A null
    /// or empty key or URL, or a missing UI, returns without loading anything.
    /// </summary>
    public void DownloadNoticeTexture(string strUI, string strUrl)
    {
        if (string.IsNullOrEmpty(strUI))
        {
            return;
        }

        if (string.IsNullOrEmpty(strUrl))
        {
            return;
        }

        if (pUI == null)
        {
            return;
        }

        // A memory hit reapplies the cached texture and skips both the disk and the network.
        if(m_dicNoticeImage.ContainsKey(strUI))
        {
            pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);
            return;
        }

        string strFilename = System.IO.Path.GetFileName(strUrl);
        if (System.IO.File.Exists(RESOURCE_PATH + strFilename))
        {
            byte[] pBytes = System.IO.File.ReadAllBytes(RESOURCE_PATH + strFilename);
            // The first load into a 1x1 texture only reveals the image size. A second texture of
            // that size is then made, loaded from the same bytes and cached.
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(pBytes);
            texture = new Texture2D(texture.width, texture.height);
            texture.LoadImage(pBytes);
            m_dicNoticeImage.Add(strUI, texture);
            pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);
            return;
        }

        // Found in neither cache, so the image is downloaded in a coroutine run by pUI, which
        // caches and applies the texture when it is done.
        pUI.StartCoroutine(DownloadNoticeImage(strUI, strUrl));
    }

    IEnumerator DownloadNoticeImage(string strUI, string strUrl)
    {
        using (WWW wwwUrl = new WWW(strUrl))
        {
            // Polls once per frame until the request ends.
            while (!wwwUrl.isDone)
            {
                yield return null;
            }

            // On error nothing is cached, so a later call for the same key tries the download
            // again.
            if (wwwUrl.error != null)
            {
                CDefine.DebugLog("---Download error: " + strUrl);
            }
            else
            {
                if (!System.IO.Directory.Exists(RESOURCE_PATH))
                {
                    System.IO.Directory.CreateDirectory(RESOURCE_PATH);
                }

                string strFilename = System.IO.Path.GetFileName(strUrl);
                // The raw downloaded bytes are saved, so a later session finds the file on disk
                // and skips the network.
                System.IO.File.WriteAllBytes(RESOURCE_PATH + strFilename, wwwUrl.bytes);

                Texture2D texture = new Texture2D(wwwUrl.texture.width, wwwUrl.texture.height);
                texture.LoadImage(wwwUrl.bytes);                
                m_dicNoticeImage.Add(strUI, texture);

                pUI.EditUITexture(strUI, m_dicNoticeImage[strUI]);
            }
        }
    }

    /// <summary>
    /// Builds the detail popup for one notice. The popup and its close button are made for any
    /// index; the title, text and images are added only when iIndex is within m_lstWebNotice.
    /// </summary>
    public void ShowNoticePopup(int iIndex=0  )
    {
        GameObject objPopup_notice = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice"));
        pUI.AddDynamicUI(objPopup_notice.transform, "Anchor", string.Empty);
        pUI.AddPopupUI("popup_notice(Clone)", CChildUI.EChildID.none);

        pUI.EditButtonLinkScript("Btt_notice_close", pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_notice_close", "EH_btn_Notice_close", UIButtonMessage.Trigger.OnClick);

        if(iIndex < m_lstWebNotice.Count)
        {
            GameObject objGrid_Notice_Element = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_title_element"));
            pUI.AddDynamicUI(objGrid_Notice_Element.transform, "notice_item_element", string.Empty);

            pUI.EditUILabelText("txt_notice_title", m_lstWebNotice[iIndex].title);

            pUI.EditUILabelText("txt_notice_date", m_lstWebNotice[iIndex].strdate);

            // The title element's detail button gets a new label and is wired to the EH_btn_Notice
            // handler.
            pUI.EditUILabelText("txt_ok_detail", "목록보기");

            pUI.EditButtonLinkFunction("Btt_ok_detail", "EH_btn_Notice", UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_ok_detail", pUI, UIButtonMessage.Trigger.OnClick);


            pUI.SetLocalPosition("notice_title_element(Clone)", new Vector3(-3.0f, 147f, 3f));

            GameObject objNotice_Txt = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_txt"));
            pUI.AddDynamicUI(objNotice_Txt.transform, "notice_item_element", "content");


            // Element names carry the suffix passed to AddDynamicUI, such as content here and the
            // image index below.
            pUI.EditUILabelText("notice_txt(Clone)content", m_lstWebNotice[iIndex].content);
            pUI.SetUIWidgetSize("notice_txt(Clone)content", new Vector3(16, 16, 1));
            pUI.SetLocalPosition("notice_txt(Clone)content", new Vector3(-338, 107, 0));

            // fPosY is the running height of the content, starting below the text label with a gap
            // of 50.
            float fPosY = pUI.GetUILabelHeight("notice_txt(Clone)content");
            fPosY += 50;
            for (int x = 0; x < m_lstWebNotice[iIndex].lstImage.Count; x++)
            {
                GameObject objNotice_Pic = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_pic"));
                pUI.AddDynamicUI(objNotice_Pic.transform, "notice_item_element", x.ToString());

                // An image whose texture is not cached yet is skipped and takes no space.
                if (m_dicNoticeImage.ContainsKey(m_lstWebNotice[iIndex].lstImage[x].strImageKey))
                {
                    Texture2D tTexture = m_dicNoticeImage[m_lstWebNotice[iIndex].lstImage[x].strImageKey];
                    pUI.EditUITexture("notice_pic(Clone)" + x, tTexture);
                    
                    pUI.SetUIWidgetSize("notice_pic(Clone)" + x, new Vector2(tTexture.width, tTexture.height));
                    // Each image is centered half its height below fPosY, measured down from a
                    // base y of 147, and then fPosY moves past it plus 10. For a label 200 high,
                    // fPosY starts at 250; a 100-high image is centered at 147 - 300 = -153 and
                    // fPosY becomes 360. Height / 2 is integer division, so a 101-high image uses
                    // 50.
                    pUI.SetLocalPosition("notice_pic(Clone)" + x, new Vector3(-3, 147 - (fPosY + (tTexture.height / 2)), 0 ));
                    fPosY = fPosY + tTexture.height + 10;
                }
            }

            GameObject element_item_parent = pUI.GetUI("notice_item_element").gameObject;
            BoxCollider collider = (BoxCollider)element_item_parent.GetComponent(typeof(BoxCollider));

            // The collider takes the full content height and its center moves down by half of it,
            // so it spans from the top of the content to its end; with fPosY at 360 the center y
            // is -180.
            collider.size = new Vector3(collider.size.x, fPosY,-2);
            collider.center = new Vector3(collider.center.x, -fPosY/2, collider.center.z);  
        }


        pUI.SetUIGridRepositionNow("notice_grid", true);
    }

    /// <summary>
    /// Builds one title row per notice in the grid. Each row's names carry the index i as a suffix,
    /// and SetUIData stores i on that row's detail button for the EH_btn_Detail handler.
    /// </summary>
    private void ShowNoticeListPopup()
    {
        GameObject objPopup_notice = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice_list"));
        pUI.AddDynamicUI(objPopup_notice.transform, "Anchor", string.Empty);
        pUI.AddPopupUI("popup_notice_list(Clone)", CChildUI.EChildID.none);

        pUI.EditButtonLinkScript("Btt_notice_close", pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_notice_close", "EH_btn_Notice_close", UIButtonMessage.Trigger.OnClick);


        for (int i = 0; i < m_lstWebNotice.Count; i++)
        {
            GameObject objGrid_Notice_Element = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/notice_title_element"));
            pUI.AddDynamicUI(objGrid_Notice_Element.transform, "notice_grid", i.ToString());

            pUI.EditUILabelText("txt_notice_title" + i, m_lstWebNotice[i].title);

            pUI.EditUILabelText("txt_notice_date" + i, m_lstWebNotice[i].strdate);

            pUI.EditButtonLinkFunction("Btt_ok_detail" + i, "EH_btn_Detail", UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_ok_detail" + i, pUI, UIButtonMessage.Trigger.OnClick);

            pUI.SetUIData("Btt_ok_detail" + i, i, UIButtonMessage.Trigger.OnClick);
        }

        pUI.SetUIGridRepositionNow("notice_grid", true);
    }

    /// <summary>
    /// The event popup is built only for a valid index, and the banner is applied only if its
    /// texture is already in the cache.
    /// </summary>
    public void ShowEventPopup(int iIndex = 0)
    {
        if (iIndex < m_lstWebEvent.Count)
        {
            GameObject objPopup_notice = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_notice_list"));
            pUI.AddDynamicUI(objPopup_notice.transform, "Anchor", string.Empty);
            // Registered by the instance's own name, which Unity gives the (Clone) suffix on
            // Instantiate.
            pUI.AddPopupUI(objPopup_notice.transform.name, CChildUI.EChildID.none);

            pUI.EditButtonLinkScript("Btt_event_close", pUI, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_event_close", "EH_btn_Event_close", UIButtonMessage.Trigger.OnClick);

            if (m_dicNoticeImage.ContainsKey(m_lstWebEvent[iIndex].strImageKey))
            {
                Texture2D tTexture = m_dicNoticeImage[m_lstWebEvent[iIndex].strImageKey];
                pUI.EditUITexture("popup_bg_event", tTexture);
            }
        }
    }
}
