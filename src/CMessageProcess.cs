/*
 * Types a message out one character per UpdateMessage call across a row of NGUI labels, with one
 * label for each run of text that shares a line and a color. The text string is edited in place as
 * it is consumed: inline codes ('#' plus a color letter, '@' plus a substitution letter) are
 * stripped, spaces are trimmed, and a hyphen may be inserted at a wrapped break. Each CMessageText
 * records its line, character length and pixel width, and those records, kept in list order, give
 * every label its text offset and horizontal position. Lines wrap on width or on '\n', and after a
 * page of lines the output pauses until a touch, then hides the earlier lines. An optional
 * background sprite is resized to the number of lines printed so far.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CMessageProcess
{
    public String strPrefabName = String.Empty;
    public CUnit pUnit = null; // 메모리 해제시 레퍼런스 정리
    public Vector3 v3UIPosition = Vector3.zero;

    String m_strText = String.Empty;    // 실제 저장된 텍스트
    byte m_btSystemProgresLine = 0;     // System.화면 유닛의 위치 때문에 m_btProgresLine 자동 증가량 정리를 위해 사용
    char m_cPrevColor;                  // 문장 분리되면서 기존 칼라적용전 칼라로 바인딩해두기 위한 변수
    byte m_btProgresLine = 0;           // 현재 진행중인 라인 체크
    int m_iTextCount = 0;               // 현재 출력중인 텍스트 체크
    /// <summary>
    /// Compared with the summed pixel widths of the labels on a line, not with a character count.
    /// </summary>
    public float MAX_LINE_WIDTH = 300f;              // 1줄의 가로 길이
    public float VERTICAL_INTERVAL = 15f;            // 1줄의 세로 길이
    /// <summary>
    /// Also sets the full height that BackSpriteAutoScale shrinks the background sprite from.
    /// </summary>
    public byte MAX_LINE_COUNT = 4;                  // 페이지 라인 갯수

    // 메시지 박스 백그라운드 자동 크기 조절을 위한 변수들
    public bool BACK_SPRITE_AUTO_SCALE_HEIGHT;   // 메시지 박스 백그라운드 자동 크기 조절 유무
    Vector3 m_v3BackSpritePosition = Vector3.zero;    // 기본값 저장해두기
    Vector2 m_v2BackSpriteSize = Vector2.zero;        // 기본값 저장해두기
    UISprite m_uiSprite;

    CMessageText m_pMessageText;            // 현재 진행중인 텍스트 정보 접근
    List<CMessageText> m_lstMessageText = new List<CMessageText>(); // 실제 텍스트 정보 컨테이너

    UILabel m_uiLabel;							    // 텍스트가 출력될 대상
    Transform m_textParent;						    // 텍스트가 출력될 부모(사운드 점검을 위해 Transform으로 저장)
    float m_fMaxWidth;							    // 텍스트 라벨 최대 가로 사이즈
    public float fEndTime;						    // 마지막 메시지 종료시간

    CPeriodUpdate m_pPeriodUpdate = new CPeriodUpdate(0);

    /// <summary>
    /// One text segment: bUse marks it taken until Reset, while iLength and fWidth feed the offset
    /// and position sums of the segments after it.
    /// </summary>
    public class CMessageText
    {
        public UILabel pUILabel;                    // 현재 텍스트
        public int iLength;                         // 현재 라인에 출력하는 텍스트의 길이
        public float fWidth;                        // 현재 라인에 출력하는 텍스트의 사이즈
        public bool bUse;                           // 현재 텍스트 사용여부
        public byte btLine;                         // 현재 라벨이 몇번째 라인에 있는지를 뜻함.

        public CMessageText()
        {
        }

        /// <summary> 문장을 보여줄 UI오브젝트를 리셋 </summary>
        public void Reset()
        {
            // Reactivating the label undoes any hiding by NextPage, and with btLine 0 and fWidth 0
            // the entry no longer adds to any line's width.
            if (this.pUILabel != null)
            {
                this.pUILabel.gameObject.SetActive(true);
                this.pUILabel.color = (Color.white);
                this.pUILabel.text = String.Empty;
                this.pUILabel.lineWidth = 0;
            }

            this.iLength = 0;
            this.fWidth = 0f;
            this.bUse = false;
            this.btLine = 0;
        }
    }

    ////////////////////////////////////////////////////////////////
    //
    // 생성자
    //
    ////////////////////////////////////////////////////////////////

    public CMessageProcess()
    {
    }

    /// <summary> 제거시 컨테이너 초기화</summary>
    public void OnDestroy()
    {
        // After this the list and the period updater are null, so no other method of this object
        // may be called.
        for (int i = 0; i < m_lstMessageText.Count; i++)
        {
            m_lstMessageText[i] = null;
        }
        m_lstMessageText.Clear(); m_lstMessageText = null;
        m_pPeriodUpdate = null;
    }

    /// <summary> 출력초반 값 세팅 </summary>
    public void ClearMessage(bool bDestroy = false)
    {
        // m_cPrevColor and m_pMessageText are left as they were.
        this.m_strText = String.Empty;
        this.m_btProgresLine = 0;
        this.m_btSystemProgresLine = 0;
        this.m_iTextCount = 0;

        this.ResetMessageText(bDestroy);
    }

    /// <summary> 출력중일때 텍스트를 지속적으로 갱신 </summary>
    public bool UpdateMessage()
    {
        // Each early return means nothing was shown this call: no text, every character already
        // shown, no current label, or a negative position.
        if (this.m_strText == null)
        {
            return false;
        }

        if (this.m_strText.Length <= this.m_iTextCount)
        {
            return false;
        }

        if (this.m_pMessageText.pUILabel == null)
        {
            return false;
        }

        if (this.m_iTextCount < 0)
        {
            return false;
        }

        bool bNextLine = false;
        // The break comes after the line's segments together grow wider than MAX_LINE_WIDTH, so
        // the overflowing character stays on the old line and the following one starts the new
        // line; e.g. with 300, a line totaling 305 pixels breaks on the next call.
        if ((this.MAX_LINE_WIDTH < this.GetProgresLineWidth()) || (this.m_strText[this.m_iTextCount] == '\n'))
        {
            if ((this.MAX_LINE_COUNT <= this.m_btProgresLine) && (this.m_btProgresLine % 2 == 0))
            {
                if (CSingleton<CInput>.Instance.eventTouch)
                {
                    this.m_btProgresLine++;
                    this.m_btProgresLine += this.m_btSystemProgresLine;
                    this.m_btSystemProgresLine = 0;

                    this.NextPage();
                }
                return false;
            }

            this.m_btProgresLine++;
            this.m_btProgresLine += this.m_btSystemProgresLine;
            this.m_btSystemProgresLine = 0;

            // For Korean, a break that falls between two non-space characters gets a '-' inserted
            // at the break point, which becomes the next character shown.
            COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            if (pOptionControl.eLang == COptionControl.E_LANG.LANG_KOR)
            {
                if ((this.m_iTextCount > 0) && (this.m_strText.Length >= this.m_iTextCount + 1) && (this.m_strText[this.m_iTextCount - 1] != ' ') && (this.m_strText[this.m_iTextCount] != ' ') && (this.m_strText[this.m_iTextCount] != '\n'))
                {
                    this.m_strText = this.m_strText.Insert(this.m_iTextCount, "-");

                    if (this.m_strText[this.m_iTextCount] == '\n')
                    {
                        this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
                    }
                    if (this.m_strText[this.m_iTextCount] == ' ')
                    {
                        this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
                    }
                }
            }

            // A newly built segment takes the old segment's color; MessageColor then reapplies the
            // last '#' code, so a color carries on across the wrap.
            this.m_pMessageText = this.GetEmptyMessageText(this.m_pMessageText);
            this.MessageColor(this.m_cPrevColor);

            bNextLine = true;

            // Resizes the background now that the line count has changed.
            this.BackSpriteAutoScale();
        }

        if (this.m_strText.Length == 0)
        {
            return false;
        }

        // Leading spaces are dropped only at the very start of the text (position 0, no break this
        // call), one per pass.
        while ((bNextLine == false) && (this.m_iTextCount == 0) && (this.m_strText.Length > this.m_iTextCount) && (this.m_strText[this.m_iTextCount] == ' '))
        {
            this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
        }

        if (this.m_strText.Length <= this.m_iTextCount)
        {
            return false;
        }

        // The '#' and the letter after it are removed and start a new segment, unless a break
        // already started one this call; e.g. "a#rbc" shows "a", then "bc" in red in a second
        // label.
        if (this.m_strText[this.m_iTextCount] == '#')
        {
            this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);

            if (bNextLine == false)
            {
                this.m_pMessageText = this.GetEmptyMessageText();
            }

            this.m_cPrevColor = this.m_strText[this.m_iTextCount];
            this.MessageColor(this.m_cPrevColor);

            this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);

            // After the code is removed, one of two adjacent spaces at the join is dropped so the
            // code leaves no double space.
            if (
                (this.m_iTextCount > 0)
                && (this.m_strText.Length > this.m_iTextCount)
                && (this.m_strText[this.m_iTextCount] == ' ')
                && (this.m_strText[this.m_iTextCount - 1] == ' '))
            {
                this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
            }
            if (
                (this.m_iTextCount > 0)
                && (this.m_strText.Length > this.m_iTextCount + 1)
                && (this.m_strText[this.m_iTextCount] == ' ')
                && (this.m_strText[this.m_iTextCount + 1] == ' '))
            {
                this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
            }
        }

        // Removals can shorten the text past the position; clamping to the last index shows the
        // final character instead of reading out of range.
        if (this.m_iTextCount >= this.m_strText.Length)
        {
            this.m_iTextCount = this.m_strText.Length - 1;
        }

        if (this.m_iTextCount < 0)
        {
            return false;
        }

        // '@n' becomes the user's trimmed name and '@c' the localized code name of the user's
        // current character. The text is inserted after the letter, then the letter is removed
        // too; any other letter is simply removed along with the '@'.
        if (this.m_strText[this.m_iTextCount] == '@')
        {
            this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);

            switch (this.m_strText[this.m_iTextCount])
            {
                case 'n':
                    this.m_strText = this.m_strText.Insert(this.m_iTextCount + 1, CSingleton<CClient>.Instance.pUser.pUserInfo.strName.Trim());
                    break;
                case 'c':
                    CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
                    stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);
                    CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    this.m_strText = this.m_strText.Insert(this.m_iTextCount + 1, pLanguageControl.GetText(sCharacterInfo.iCodeName));
                    break;
            }

            this.m_strText = this.m_strText.Remove(this.m_iTextCount, 1);
        }

        // The segment takes the current line, which GetNextLineWidth and GetProgresLineWidth match
        // on.
        this.m_pMessageText.btLine = this.m_btProgresLine;

        CDefine.v3Temp = this.m_uiLabel.transform.localPosition;
        CDefine.v3Temp.x += GetNextLineWidth(m_pMessageText);
        CDefine.v3Temp.y -= this.VERTICAL_INTERVAL * (this.m_pMessageText.btLine - 1);
        this.m_pMessageText.pUILabel.transform.localPosition = CDefine.v3Temp;

        // The segment's text starts where all earlier segments in the list end, so list order must
        // match the order the text was consumed; the label then shows from there through the
        // current character.
        int iProgresLengthCount = this.GetProgresLengthCount(m_pMessageText);

        this.m_iTextCount++;
        this.m_pMessageText.pUILabel.text = this.m_strText.Substring(iProgresLengthCount, this.m_iTextCount - iProgresLengthCount);


        this.m_pMessageText.iLength = this.m_iTextCount - iProgresLengthCount;
        // This width, read after the text update, is what the next line-width check uses.
        this.m_pMessageText.fWidth = this.m_pMessageText.pUILabel.width;

        return true;
    }

    /// <summary> 텍스트에 # 표시가 있다면 칼라로 간주하며 색상 변경 </summary>
    private void MessageColor(char c)
    {
        // Letters not listed leave the label unchanged; 'o' restores the base label's color, 'd'
        // doubles the scale and 'l' returns it to 1, while 'u' and 'z' are fixed RGB colors.
        switch (c)
        {
            case 'k':
                this.m_pMessageText.pUILabel.color = Color.black;
                break;
            case 'b':
                this.m_pMessageText.pUILabel.color = Color.blue;
                break;
            case 'c':
                this.m_pMessageText.pUILabel.color = Color.cyan;
                break;
            case 'g':
                this.m_pMessageText.pUILabel.color = Color.gray;
                break;
            case 'e':
                this.m_pMessageText.pUILabel.color = Color.green;
                break;
            case 'm':
                this.m_pMessageText.pUILabel.color = Color.magenta;
                break;
            case 'r':
                this.m_pMessageText.pUILabel.color = Color.red;
                break;
            case 'w':
                this.m_pMessageText.pUILabel.color = Color.white;
                break;
            case 'y':
                this.m_pMessageText.pUILabel.color = Color.yellow;
                break;
            case 'u':
                this.m_pMessageText.pUILabel.color = new Color(1.0f, 0.2745098f, 0.2745098f);
                break;
            case 'z':
                this.m_pMessageText.pUILabel.color = new Color(0.8588235f, 0.8078432f, 0.5176471f);
                break;
            case 'o':
                this.m_pMessageText.pUILabel.color = this.m_uiLabel.color;
                break;
            case 'd':
                this.m_pMessageText.pUILabel.transform.localScale = Vector3.one + Vector3.one;
                break;
            case 'l':
                this.m_pMessageText.pUILabel.transform.localScale = Vector3.one;
                break;

            default:
                break;
        }
    }

    /// <summary> CMessageProcess에 저장된 CMessageText갯수</summary>
    public int GetMessageTextCount()
    {
        return this.m_lstMessageText.Count;
    }

    /// <summary> CMessageText의 UILabel 리셋 </summary>
    public void ResetMessageText(bool bDestroy = false)
    {
        // With bDestroy, the label GameObjects are destroyed and the list emptied, so later
        // segments are built anew; without it the entries stay blanked, visible and unused, ready
        // for reuse.
        for (int i = 0; i < this.m_lstMessageText.Count; i++)
        {
            if ((bDestroy == true) && (m_lstMessageText[i].pUILabel != null))
            {
                GameObject.Destroy(m_lstMessageText[i].pUILabel.gameObject);
                m_lstMessageText[i].pUILabel = null;
            }

            this.m_lstMessageText[i].Reset();
        }

        if (bDestroy)
        {
            m_lstMessageText.Clear();
        }
    }

    /// <summary> 다음 신규 줄에 새로운 메시지 오브젝트를 할당 </summary>
    public CMessageText GetEmptyMessageText(CMessageText pSourceMessageText = null)
    {
        // Reuses the first unused entry, which keeps its reset state (white, empty). Only when
        // every entry is in use is a new label built under the text parent, copying the base label
        // and taking the source segment's color; the name suffix equals the list count.
        int i = 0;
        for (; i < this.m_lstMessageText.Count; i++)
        {
            if (this.m_lstMessageText[i].bUse == false)
            {
                this.m_lstMessageText[i].bUse = true;
                return this.m_lstMessageText[i];
            }
        }

        CMessageText pMessageText = new CMessageText();

        GameObject newObject = new GameObject("event_txt" + i);
        newObject.layer = 8;

        newObject.transform.parent = m_textParent.transform;
        newObject.transform.localRotation = m_uiLabel.transform.localRotation;
        newObject.transform.localScale = Vector3.one;
        newObject.transform.position = m_textParent.transform.position;

        pMessageText.pUILabel = (UILabel)newObject.AddComponent(typeof(UILabel));
        pMessageText.pUILabel.Copy(m_uiLabel);

        pMessageText.bUse = true;
        this.m_lstMessageText.Add(pMessageText);

        if ((pSourceMessageText != null) && (pSourceMessageText.pUILabel != null))
        {
            pMessageText.pUILabel.color = pSourceMessageText.pUILabel.color;
        }

        return pMessageText;
    }

    /// <summary> 해당 CMessageText까지 몇글자 진행됐는지 카운트 </summary>
    private int GetProgresLengthCount(CMessageText pMessageText)
    {
        // Sums iLength over the entries before the given one, which is that segment's start index
        // in m_strText; if the entry is absent, the total of all entries is returned.
        int iCount = 0;
        for (int i = 0; i < this.m_lstMessageText.Count; i++)
        {
            if (this.m_lstMessageText[i] == pMessageText)
            {
                return iCount;
            }

            iCount += this.m_lstMessageText[i].iLength;
        }
        return iCount;
    }

    /// <summary> 해당 CMessageText까지 몇pixel 진행됐는지 합산 </summary>
    private float GetNextLineWidth(CMessageText pMessageText)
    {
        // Only earlier entries on the same line count, so segments on one line sit side by side
        // from left to right.
        float fWidth = 0f;
        for (int i = 0; i < this.m_lstMessageText.Count; i++)
        {
            if (this.m_lstMessageText[i] == pMessageText)
            {
                return fWidth;
            }
            if (this.m_lstMessageText[i].btLine == pMessageText.btLine)
            {
                fWidth += this.m_lstMessageText[i].fWidth;
            }
        }
        return fWidth;
    }

    /// <summary> 현재 라인까지 몇pixel 진행됐는지 합산 </summary>
    private float GetProgresLineWidth()
    {
        // Includes the current segment, since it carries the current line number.
        float fWidth = 0f;
        for (int i = 0; i < this.m_lstMessageText.Count; i++)
        {
            if (this.m_lstMessageText[i].btLine == this.m_btProgresLine)
            {
                fWidth += this.m_lstMessageText[i].fWidth;
            }
        }
        return fWidth;
    }

    /// <summary> 다음 메시지 박스 화면으로 넘어갈때 이전 메시지 비활성화 </summary>
    private void NextPage()
    {
        // Acts only right after a paging touch has moved to an odd line above MAX_LINE_COUNT. It
        // hides in-use labels on earlier lines from the start of the list and stops at the first
        // entry that is unused or on the current line or later.
        if ((this.MAX_LINE_COUNT < this.m_btProgresLine) && (this.m_btProgresLine % 2 == 1))
        {
            for (int i = 0; i < this.m_lstMessageText.Count; i++)
            {
                if (this.m_lstMessageText[i].bUse && this.m_lstMessageText[i].btLine <= (this.m_btProgresLine - 1))
                {
                    this.m_lstMessageText[i].pUILabel.gameObject.SetActive(false);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary> 메시지 박스 자동 scale을 바인딩하면서 기본값 세팅해주기 </summary>
    public void SetBackSpriteAutoScaleHeight(bool bValue)
    {
        this.BACK_SPRITE_AUTO_SCALE_HEIGHT = bValue;

        // The sprite is the first UISprite under textParent, searched once, so textParent must be
        // set before this call; its position and size are captured only the first time and serve
        // as the full-height baseline.
        if (this.m_uiSprite == null)
        {
            this.m_uiSprite = (UISprite)this.textParent.GetComponentInChildren(typeof(UISprite));
            this.m_v3BackSpritePosition = this.m_uiSprite.transform.localPosition;
        }

        if (this.m_v2BackSpriteSize == Vector2.zero)
        {
            this.m_v2BackSpriteSize = this.m_uiSprite.localSize;
        }

        this.BackSpriteAutoScale();
    }

    /// <summary> 메시지 최종 출력 후 메시지 박스 자동 사이즈 조정(NGUI에는 AutoHeight기능이 없음) </summary>
    public void BackSpriteAutoScale()
    {
        if (this.BACK_SPRITE_AUTO_SCALE_HEIGHT)
        {
            this.m_uiSprite.transform.localPosition = this.m_v3BackSpritePosition;
            this.m_uiSprite.SetDimensions((int)this.m_v2BackSpriteSize.x, (int)this.m_v2BackSpriteSize.y);

            Vector3 v3Position = this.m_v3BackSpritePosition;
            Vector2 v2Scale = this.m_v2BackSpriteSize;
            byte btInterval = this.MAX_LINE_COUNT;
            // Number of lines not yet printed, floored at 0 so the byte cannot wrap once the line
            // count passes MAX_LINE_COUNT.
            btInterval -= Math.Min(btInterval, m_btProgresLine);      // 미출력된 라인 합산

            v3Position.y += this.VERTICAL_INTERVAL / 2.0f * btInterval;
            v2Scale.y -= this.VERTICAL_INTERVAL * btInterval;

            this.m_uiSprite.transform.localPosition = v3Position;
            this.m_uiSprite.SetDimensions((int)v2Scale.x, (int)v2Scale.y);
        }
    }

    /// <summary> 텍스트 라벨 출력 라인수 조정 </summary>
    public void SetFontInterval(float fWidth, float fHeight, byte btLineCount)
    {
        // These values drive wrapping, line spacing, paging and background sizing, and they take
        // effect on the next UpdateMessage or BackSpriteAutoScale call.
        this.MAX_LINE_WIDTH = fWidth;
        this.VERTICAL_INTERVAL = fHeight;
        this.MAX_LINE_COUNT = btLineCount;
    }

    /// <summary>
    /// ClearMessage also empties the text, so it has to run before this assignment, not after.
    /// </summary>
    public String strText
    {
        get
        {
            return this.m_strText;
        }
        set
        {
            this.m_strText = value;
        }
    }

    /// <summary>
    /// Index of the next character to show; after each shown character it is also the end of the
    /// visible text.
    /// </summary>
    public int iTextCount
    {
        get
        {
            return this.m_iTextCount;
        }
        set
        {
            this.m_iTextCount = value;
        }
    }

    public byte btProgresLine
    {
        get
        {
            return this.m_btProgresLine;
        }
        set
        {
            this.m_btProgresLine = value;
        }
    }
    public byte btSystemProgresLine
    {
        get
        {
            return this.m_btSystemProgresLine;
        }
        set
        {
            this.m_btSystemProgresLine = value;
        }
    }

    public CMessageText pMessageText
    {
        get
        {
            return this.m_pMessageText;
        }

        set
        {
            this.m_pMessageText = value;
        }
    }

    public List<CMessageText> lstMessageText
    {
        get
        {
            return this.m_lstMessageText;
        }

        set
        {
            this.m_lstMessageText = value;
        }
    }

    public UILabel pUILabel
    {
        get
        {
            return this.m_uiLabel;
        }

        set
        {
            this.m_uiLabel = value;
        }
    }

    public Transform textParent
    {
        get
        {
            return this.m_textParent;
        }

        set
        {
            this.m_textParent = value;
        }
    }

    public float fMaxWidth
    {
        get
        {
            return this.m_fMaxWidth;
        }

        set
        {
            this.m_fMaxWidth = value;
        }
    }

    /// <summary>
    /// Null until SetBackSpriteAutoScaleHeight has run.
    /// </summary>
    public UISprite uiSprite
    {
        get
        {
            return this.m_uiSprite;
        }
    }

    public CPeriodUpdate pPeriodUpdate
    {
        get
        {
            return m_pPeriodUpdate;
        }

        set
        {
            m_pPeriodUpdate = value;
        }
    }
}
