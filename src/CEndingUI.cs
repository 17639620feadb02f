/*
 * Runs the ending scene. Start scrolls an ending text up the screen, then a staff credits label,
 * and stores the height at which the credits end. Update checks the credits label every frame. A
 * touch before that height toggles playback between normal and 4x speed. Once the height is
 * reached, the scene resets time scale, switches the background music and loads the main scene
 * after 4 seconds. A touch after that goes to the title instead. The skip button is shown only
 * when map 10490 has been cleared more than once.
 */
using UnityEngine;

public class CEndingUI : CUI
{
    /// <summary>
    /// Local y the staff label must reach. Start sets it to the label's starting y plus its scroll
    /// distance, and Update compares against it every frame.
    /// </summary>
    private float m_fStaffEndPos = 0f;
    /// <summary>
    /// Set when the staff label first reaches its end height, so the music switch and scene load
    /// run only once.
    /// </summary>
    private bool bRewardNext = false;

    void OnDestroy()
    {
        baseOnDestroy();
    }

    void Awake()
    {
        m_strThisScene = CDefine.strSceneEnding;

        CSingleton<CClient>.Instance.Init();

        InitUI();
        Init3DUI();
    }

    private void Start()
    {
        CMapControl zMapCTRL = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        int iMapID = 10490;

        int iMapClearCount = zMapCTRL.GetCountClearMap(iMapID);

        ActiveUI("Btt_skip", (iMapClearCount > 1));

        UILabel zEnding = (UILabel)GetUI("txt_ending");
        UILabel zStaff = (UILabel)GetUI("txt_staff");

        // Each label's distance is its own height plus the resolution height. The staff distance
        // is then reduced by half the screen height and 30, so the staff end position is that much
        // lower.
        float fEndingEndPos = zEnding.height + CDefine.v2Resolution.y;
        float fStaffEndPos = (zStaff.height + CDefine.v2Resolution.y) - (Screen.height / 2) - 30f;

        // The third argument scales with label height at 0.04 per unit, so a 2000-high label gets
        // 80. The staff label's second argument is that same value plus 1.
        AddMovingUI("txt_ending", 0.5f, zEnding.height * 0.04f, E_MOVING_UI_POSITION.E_TOP_CENTER, fEndingEndPos);
        AddFadeUI("txt_ending", zEnding.height * 0.04f);

        AddMovingUI("txt_staff", (zEnding.height * 0.04f) + 1f, zStaff.height * 0.04f, E_MOVING_UI_POSITION.E_TOP_CENTER, fStaffEndPos);

        m_fStaffEndPos = GetLocalPosition("txt_staff").y + fStaffEndPos;
    }

    // Update is called once per frame
    void Update()
    {
        CSingleton<CClient>.Instance.Update();

        UpdateUI();

        if (GetUI("txt_staff") != null && bRewardNext == false)
        {            
            if (GetUI("txt_staff").transform.localPosition.y >= m_fStaffEndPos)
            {
                bRewardNext = true;

                // Time.timeScale carries over between scenes, so a 4x value left by the touch
                // toggle must be reset before loading.
                Time.timeScale = 1f;
                
                CDefine.strSceneMain = "main_ver2";

                //노래 강제 변경
                CSoundControl zSound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                zSound.strCurrentListMainBGM = CDefine.strListMainBGM;
                // Takes the last entry of the new list as the main track.
                zSound.strMainBGM = zSound.strCurrentListMainBGM[zSound.strCurrentListMainBGM.Length - 1];

                StartCoroutine(LoadScene(CDefine.strSceneMain, 4f));
            }            
        }        

        if (CSingleton<CInput>.Instance.Touch)
        {            
            if (GetUI("txt_staff") != null)
            {                
                if (GetUI("txt_staff").transform.localPosition.y < m_fStaffEndPos)
                {
                    // Any scale below 4 becomes 4, and 4 goes back to 1.
                    if (Time.timeScale < 4f)
                        Time.timeScale = 4f;
                    else
                        Time.timeScale = 1f;
                }
                else
                {
                    Time.timeScale = 1f;

                    EH_btn_GoTitle();
                }
            }
        }
    }

    #region NGUI 이벤트 함수
    void EH_btn_skip()
    {
        // Resets speed so a 4x fast-forward does not carry into the main scene.
        Time.timeScale = 1f;

        EH_btn_GoMain();
    }
    #endregion
}
