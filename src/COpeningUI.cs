/*
 * Plays a scripted opening scene from talk entries that the tutorial control supplies, keyed by
 * step number. Each step runs through NextProcess, which shows a speech box and starts the shared
 * CMessageProcess typing its text. It also runs a numbered action (fades, effects, sounds, delayed
 * animation coroutines) and, when the background atlas changes, swaps the background and places
 * actors. Update moves to the next step when the talk's delay ends, or on a touch once the text is
 * fully shown; a touch while text is still typing reveals the rest of the text instead. Running
 * out of steps or pressing skip logs tutorial completion and calls EH_btn_GoMain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class COpeningUI : CUI
{
    /// <summary>
    /// Time.time after which UpdateProcess advances on its own; each advance sets it to now plus
    /// the new talk's fDelay, so with fDelay 3 at time 10 the next automatic step comes after 13.
    /// </summary>
    float m_fUpdateProcessTime = 0;
    /// <summary>
    /// Local Euler angles given to each unit's shadow sprite in LoadCharacter, tilting it 70
    /// degrees on X.
    /// </summary>
    Vector3 m_v3ShadowAngle = new Vector3(70f, 0, 0);
    /// <summary>
    /// Previous and current talk are compared in NextProcess to hide the old talk box, decide
    /// whether to clear the message, and detect a background change.
    /// </summary>
    stTalk m_sPrevTalk;
    stTalk m_sNowTalk;
    /// <summary>
    /// Typewriter text state shared by NextTalk, Update and the talk case of NextProcess.
    /// </summary>
    CMessageProcess m_pMessageProcess = new CMessageProcess();
    /// <summary>
    /// Filled in Awake; NextProcess walks keys 1, 2, 3 and so on, and the first missing key ends
    /// the scene, so step numbers must be consecutive.
    /// </summary>
    Dictionary<int, stTalk> m_dicTalk = null;
    /// <summary>
    /// Starts at 0 so the forced UpdateProcess call in Start loads step 1.
    /// </summary>
    int m_iProcess = 0;
    /// <summary>
    /// Units cached by actor id; action cases index ids 0, 1, 102 and 103 directly, so those actors
    /// must already have been loaded by CharacterOn or the lookup throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, CUnit> m_DicUnit = new Dictionary<int, CUnit>();
    /// <summary>
    /// Actor ids tried on every background change; each id is combined with the talk's strPos to
    /// name a position UI, and only ids whose position UI is active appear.
    /// </summary>
    int[] m_arrActor = new int[] { 0, 1/*예나*/, 4/*하루*/, 5/*예람*/, 8/*무니*/, 10/*정부*/, 101/*오프닝일러스트1*/, 102/*오프닝일러스트2*/, 103/*오프닝일러스트3*/, 104};

	/// <summary>
	/// Releases the visuals this scene registered with the visual manager before the base class
	/// teardown.
	/// </summary>
	void OnDestroy() 
    {
        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
        pVisualManager.OffSetUseVisual();
        pVisualManager.UpdateNotUseTimeRemoveVisual(0);

        baseOnDestroy();
	}

    /// <summary>
    /// Order matters: the client must be initialised before any Control lookup, and m_dicTalk must
    /// be set here because Start immediately reads it through UpdateProcess.
    /// </summary>
    void Awake()
	{
        m_strThisScene = CDefine.strSceneOpening;
        CSingleton<CClient>.Instance.Init();
		InitUI();
		Init3DUI();
        CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        m_dicTalk = pTutorialControl.GetTalk();
	}

    // Use this for initialization
    void Start() 
    {
        // Forced so step 1 starts at once instead of waiting for m_fUpdateProcessTime.
        UpdateProcess(true);

        // Routes clicks on the skip button to EH_btn_Opening_skip on this object.
        EditButtonLinkScript("Btt_opening_skip", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_opening_skip", "EH_btn_Opening_skip", UIButtonMessage.Trigger.OnClick);
    }
    /// <summary>
    /// Logs the same two completion events as the natural end in NextProcess, so skipping counts as
    /// finishing the tutorial.
    /// </summary>
    void EH_btn_Opening_skip()
    {
		CSingleton<CClient>.Instance.TrackEvent("EVENT_NAME_COMPLETED_TUTORIAL", "SUCCESS", string.Empty, string.Empty, 1);
		CSingleton<CClient>.Instance.TrackEvent("fb_mobile_tutorial_completion", "SUCCESS", string.Empty, string.Empty, 1);
        EH_btn_GoMain();
	}

    // Update is called once per frame
    void Update()
    {
        // The client updates before this scene's UI and step logic each frame.
        CSingleton<CClient>.Instance.Update();

        UpdateUI();
        // The timer may advance a step here, and a touch below can advance another one in the same
        // frame.
        UpdateProcess();

        if (m_pMessageProcess == null) return;

        // A touch while text is still typing drains UpdateMessage until it returns false, showing
        // the whole line, and returns without advancing; a second touch then moves on. For a
        // 40-character line with 10 shown, the first tap shows all 40 and the second tap loads the
        // next step.
        if (CSingleton<CInput>.Instance.Touch)
        {
            if (NextTalk() == false)
            {
                while (m_pMessageProcess.UpdateMessage() == true)
                {
                }
                return;
            }
            // The timer is restarted after a touch advance so UpdateProcess does not step again
            // immediately on the old deadline.
            NextProcess();
            m_fUpdateProcessTime = Time.time + m_sNowTalk.fDelay;
        }
        else
        {
            // Without touch, text is revealed one update at a time, paced by the message's period
            // timer.
            if (m_pMessageProcess.pPeriodUpdate.IsNowUpdateTime())
            {
                m_pMessageProcess.UpdateMessage();
            }
        }
    }
    /// <summary>
    /// Besides the timed advance, runs per-frame behaviour for actions 6 and 11, which keeps
    /// running for as long as that talk stays current.
    /// </summary>
    void UpdateProcess(bool bForce = false)
    {
        if (m_fUpdateProcessTime < Time.time || bForce)
        {
            NextProcess();
            m_fUpdateProcessTime = Time.time + m_sNowTalk.fDelay;
        }

        switch (m_sNowTalk.iActionNo)
        {
            // Keeps unit 102 turning toward the target that the SetTargetRotation coroutines
            // started in NextProcess case 6 set.
            case 6:
                m_DicUnit[102].pMove.TargetRotation(m_DicUnit[102].pVisual.pTransform);
                break;
            // Moves units 0 and 1 each frame, both at 1 unit per second in local X, one drifting
            // +0.2 and the other -0.2 in Z so they spread apart; at 60 frames per second X grows
            // by about 0.0167 per frame. This matches the rotation targets set in NextProcess case
            // 11.
            case 11:
                {
                    m_DicUnit[0].SetMoveSpeed(1);
                    m_DicUnit[0].SetMoveX(1);
                    m_DicUnit[0].SetMoveZ(1);
                    m_DicUnit[1].SetMoveSpeed(1);
                    m_DicUnit[1].SetMoveX(1);
                    m_DicUnit[1].SetMoveZ(1);
                    m_DicUnit[0].pMove.TargetRotation(m_DicUnit[0].pVisual.pTransform);
                    m_DicUnit[1].pMove.TargetRotation(m_DicUnit[1].pVisual.pTransform);
                    Vector3 v3Pos = m_DicUnit[0].pVisual.pTransform.localPosition;
                    v3Pos.x += Time.deltaTime * 1f;
                    v3Pos.z += Time.deltaTime * 0.2f;
                    m_DicUnit[0].pVisual.pTransform.localPosition = v3Pos;
                    v3Pos = m_DicUnit[1].pVisual.pTransform.localPosition;
                    v3Pos.x += Time.deltaTime * 1f;
                    v3Pos.z += Time.deltaTime * -0.2f;
                    m_DicUnit[1].pVisual.pTransform.localPosition = v3Pos;

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_pc_run", true);
                }
                break;
            default:
                break;
        }
    }
    bool NextTalk()
    {
        if (m_pMessageProcess == null) return false;

        // Counts as finished when the reveal count equals the text length or is one short; for a
        // 20-character text, counts 19 and 20 return true and 18 returns false.
        if (m_pMessageProcess.iTextCount == m_pMessageProcess.strText.Length ||
            m_pMessageProcess.iTextCount + 1 == m_pMessageProcess.strText.Length)
        {
            // A missing or hidden label also gives false, so a touch then drains the message
            // instead of advancing.
            if (m_pMessageProcess.pUILabel != null &&
               m_pMessageProcess.pUILabel.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
    void NextProcess()
    {
        // Incremented before the lookup, so a missing key ends the scene rather than repeating a
        // step.
        m_iProcess++;
        m_sPrevTalk = m_sNowTalk;
        if (m_dicTalk.ContainsKey(m_iProcess) == true)
        {
            m_sNowTalk = m_dicTalk[m_iProcess];
        }
        else
        {
            // 이벤트 CA 전환.
		CSingleton<CClient>.Instance.TrackEvent("EVENT_NAME_COMPLETED_TUTORIAL", "SUCCESS", string.Empty, string.Empty, 1);
		CSingleton<CClient>.Instance.TrackEvent("fb_mobile_tutorial_completion", "SUCCESS", string.Empty, string.Empty, 1);

            // After this call m_sNowTalk keeps its old value and nothing else below runs for this
            // step.
            EH_btn_GoMain();
            return;
        }

        // The old box is always hidden first; when the new talk uses the same box, the talk case
        // below shows it again.
        if (string.IsNullOrEmpty(m_sPrevTalk.strTalkBox) == false)
            ActiveUI(m_sPrevTalk.strTalkBox, false);

        switch (m_sNowTalk.eAction)
        {
            // Fills the talk box's name label, text label and face sprite, then restarts the
            // typewriter on the text label.
            case stTalk.e_Action.talk:
                {
                    // 말풍선.
                    CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    ActiveUI(m_sNowTalk.strTalkBox, true);

                    Component pTalkBoxUI = GetUI(m_sNowTalk.strTalkBox);
                    // The talk box must contain children with these exact names, or Find returns
                    // null and the chain throws.
                    Component pUILabelActor = pTalkBoxUI.transform.Find("txt_opening_name_ex").GetComponent(typeof(UILabel));
                    (pUILabelActor as UILabel).text = pLangControl.GetText(m_sNowTalk.iNameCode);

                    Component pMessageBackground = pTalkBoxUI.transform.Find("txt_opening_ex").GetComponent(typeof(UILabel));

                    (pMessageBackground as UILabel).text = pLangControl.GetText(m_sNowTalk.iTextCode);

                    Component pFaceSprite = pTalkBoxUI.transform.Find("sprite_opening_ex_face").GetComponent(typeof(UISprite));
                    EditUISprite(string.Empty, m_sNowTalk.strBGSprite, (pFaceSprite as UISprite).gameObject);
                    // The message is cleared only when the speech box changes, so consecutive
                    // lines in one box are not cleared.
                    if (m_sPrevTalk.strTalkBox != m_sNowTalk.strTalkBox)
                    {
                        m_pMessageProcess.ClearMessage();
                    }

                    m_pMessageProcess.SetFontInterval(210, 16, 4);
                    m_pMessageProcess.pUILabel = pMessageBackground as UILabel;
                    // The full text set on the label above is blanked so the typewriter reveals it
                    // from nothing.
                    m_pMessageProcess.pUILabel.text = string.Empty;

                    m_pMessageProcess.textParent = m_pMessageProcess.pUILabel.transform.parent;
                    // The full text is kept in strText and iTextCount is reset to 0, so NextTalk
                    // reports unfinished until the reveal catches up.
                    m_pMessageProcess.strText = pLangControl.GetText(m_sNowTalk.iTextCode);
                    m_pMessageProcess.iTextCount = 0;
                    m_pMessageProcess.ResetMessageText();
                    m_pMessageProcess.pMessageText = m_pMessageProcess.GetEmptyMessageText();

                    m_pMessageProcess.btProgresLine = 1;
                    m_pMessageProcess.btSystemProgresLine = 0;
                    m_pMessageProcess.SetBackSpriteAutoScaleHeight(false);
                }
                break;
            default:
                break;
        }

        // One-shot setup for each numbered action; the SetAnimState and SetTargetRotation
        // coroutines take their first argument as a wait in seconds before acting.
        switch (m_sNowTalk.iActionNo)
        {
            case 1:
                {
                    CSingleton<CGlobalUI>.Instance.iOpeningBGM = 1;
                    AddFadeUI("black_fade_bg", 0f, 1f, false);
                }
                break;
            case 2:
                {
                    ActiveUI("fireBall03", true, true, 1f);
                    ActiveUI("effect_fireball", false, true, 2.1f);
                    ActiveUI("Fx_explode", true, true, 2f);
                    AddFadeUI("white_fade_bg", 2f, 1f, true);
                    AddFadeUI("white_fade_bg", 4f, 1f, false);
               

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_fireball", 1f);
                    pSoundControl.Play("Fx_boom01", 2f);

                    // Particle render queue adjustments for the new effects are started as
                    // coroutines next to their activation.
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "fireBall03", 10));
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "Fx_explode", 10));
                }
                break;
            case 3:
                {
                    CSingleton<CGlobalUI>.Instance.iOpeningBGM = 3;
                    ActiveUI("FX_lightning", true);
                    ActiveUI("effect_flame", true);
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "FX_lightning", 10));
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "effect_flame", 10));

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("Fx_lightning_boom");
                }
                break;
            case 4:
                {
                    // Both main units are pushed into Idle through the retrying coroutine so the
                    // state holds even if something else changes it.
                    StartCoroutine(SetAnimState(0f, m_DicUnit[0], CAnimatorController.e_State.Idle));
                    StartCoroutine(SetAnimState(0f, m_DicUnit[1], CAnimatorController.e_State.Idle));
                }
                break;
            case 5:
                {
                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_Boss_pop");
                }
                break;
            // Timeline for unit 102: it turns at 0.5 s and attacks at 0.8 s, unit 103 dies at 1.6
            // s, and unit 102 turns back at 2 s, while UpdateProcess case 6 keeps turning it
            // toward the current target each frame.
            case 6:
                {
                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);

                    StartCoroutine(SetTargetRotation(0.5f, m_DicUnit[102], new Vector3(1, 0, 1)));
                    StartCoroutine(SetAnimState(0.8f, m_DicUnit[102], CAnimatorController.e_State.Attack));
                    pSoundControl.Play("fx_Boss_attack", 0.8f);

                    ActiveUI("Hit_normal_001", true, true, 1.5f);
                    pSoundControl.Play("Fx_critical", 1.5f);
                    pSoundControl.Play("mon_Skullmong_die", 1.6f);
                    StartCoroutine(SetAnimState(1.6f, m_DicUnit[103], CAnimatorController.e_State.Die));
                    StartCoroutine(SetTargetRotation(2f, m_DicUnit[102], new Vector3(-0.8f, 0f, -1.3f)));

                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "Hit_normal_001", 10));
                }
                break;
            case 7:
                {
                    ActiveUI("FX_lightning", false);
                    ActiveUI("effect_flame", false);
                    ActiveUI("FX_lightming_trail", true);
                    ActiveUI("FX_lightming_trail2", true);
                    ActiveUI("FX_lightming_boom", true);

                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "FX_lightming_trail", 10));
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "FX_lightming_trail2", 10));
                    StartCoroutine(SetParticleRenderQ(0f, "opening01_bg", "FX_lightming_boom", 10));

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("Fx_shoot_lightning");
                }
                break;
            case 8:
                {
                    ActiveUI("white_fade_bg", true);
                    AddFadeUI("white_fade_bg", 0f, 1f, true);
                    ActiveUI("FX_lightming_trail", false);
                    ActiveUI("FX_lightming_trail2", false);
                    ActiveUI("FX_lightming_boom", false);
                }
                break;
            case 9:
                {
                    CSingleton<CGlobalUI>.Instance.iOpeningBGM = 4;
                    AddFadeUI("white_fade_bg", 0f, 1f, false);
                    ActiveUI("effect_flame", true);
                }
                break;
            case 10:
                {
                    StartCoroutine(SetAnimState(0f, m_DicUnit[0], CAnimatorController.e_State.Idle));
                    StartCoroutine(SetAnimState(0f, m_DicUnit[1], CAnimatorController.e_State.Idle));
                }
                break;
            case 11:
                {
                    // Rotation targets match the per-frame drift in UpdateProcess case 11,
                    // slightly left and right of +X.
                    StartCoroutine(SetTargetRotation(0f, m_DicUnit[0], new Vector3(1, 0f, 0.2f)));
                    StartCoroutine(SetTargetRotation(0f, m_DicUnit[1], new Vector3(1, 0f, -0.2f)));

                    // The position lock is optional on a unit; when present it is stopped, which
                    // case 11 in UpdateProcess needs because it moves these units directly.
                    CLockPosition pLockPosition = (CLockPosition)m_DicUnit[0].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
                    if (pLockPosition != null)
                    {
                        pLockPosition.Stop();
                    }
                    pLockPosition = (CLockPosition)m_DicUnit[1].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
                    if (pLockPosition != null)
                    {
                        pLockPosition.Stop();
                    }

                    StartCoroutine(SetAnimState(0f, m_DicUnit[0], CAnimatorController.e_State.Idle));
                    StartCoroutine(SetAnimState(0f, m_DicUnit[1], CAnimatorController.e_State.Idle));
                }
                break;
            case 12:
                {
                    ActiveUI("black_fade_bg", true);
                    AddFadeUI("black_fade_bg", 0f, 1f, true);
                }
                break;
            case 101:
                {
                    CSingleton<CGlobalUI>.Instance.iOpeningBGM = 2;
                }
                break;
            case 102:
                {
                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_Boss_pop");
                }
                break;
            default:
                break;
        }

        // Compares atlas names, so consecutive talks on the same background skip the actor
        // placement entirely.
        if (m_sPrevTalk.strBGAtlas != m_sNowTalk.strBGAtlas)
        {
            if(string.IsNullOrEmpty(m_sNowTalk.strBGAtlas) == false)
                ActiveUI(m_sNowTalk.strBGAtlas, true);

            // Every actor id is tried, so actors with no active position UI on the new background
            // are hidden by CharacterOn.
            for (int iIndex = 0; iIndex < m_arrActor.Length; ++iIndex)
            {
                string strPos = SbString(m_sNowTalk.strPos, "_", m_arrActor[iIndex]);
                CharacterOn(m_arrActor[iIndex], strPos);
            }

            // 이전 BG atlas 를 꺼준다.
            if (string.IsNullOrEmpty(m_sPrevTalk.strBGAtlas) == false)
                ActiveUI(m_sPrevTalk.strBGAtlas, false);
        }
    }
    void EH_btn_skip()
    {
        Time.timeScale = 1f;
        EH_btn_GoMain();
    }
    /// <summary>
    /// Shows an actor at its position UI when that UI is active, loading it on first use; cached
    /// units are reparented there with zero local offset and the position's rotation. A unit whose
    /// position UI is inactive is only hidden and never loaded.
    /// </summary>
    void CharacterOn(int _iCharacter, string strPos)
    {
        if (GetActiveUI(strPos))
        {
            // 캐릭터 로드.
            if (m_DicUnit.ContainsKey(_iCharacter) == false)
            {
                LoadCharacter(_iCharacter, strPos);
            }
            else
            {
                m_DicUnit[_iCharacter].pVisual.pGameObject.SetActive(true);
                m_DicUnit[_iCharacter].pVisual.pTransform.parent = GetUI(strPos).gameObject.transform;
                m_DicUnit[_iCharacter].pVisual.pTransform.localPosition = Vector3.zero;
                m_DicUnit[_iCharacter].pVisual.pTransform.rotation = GetUI(strPos).gameObject.transform.rotation;

                if (m_DicUnit[_iCharacter].pObjectShadowVisual != null)
                {
                    // After reparenting, the shadow sprite's object is switched off and back on.
                    UISprite spriteShadow = (UISprite)m_DicUnit[_iCharacter].pObjectShadowVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
                    spriteShadow.gameObject.SetActive(false);
                    spriteShadow.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (m_DicUnit.ContainsKey(_iCharacter))
            {
                m_DicUnit[_iCharacter].pVisual.pGameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Builds the unit for an actor id. Ids with skins in the character info become user units
    /// using the first skin's model and the character scale; other ids are looked up as cards and
    /// become NPC units using the card model size. The unit is then parented to the position UI,
    /// scaled by 100 times the model size (1.2 gives 120), given a shadow and put on the 3D UI
    /// layer.
    /// </summary>
    void LoadCharacter(int _iCharacter, string strPos)
    {
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacter = pCharacterControl.GetCharacterInfo(_iCharacter);

        CUnit pUnit = null;
        string strModel = string.Empty;
        float fModelSize = 1f;
        if (sCharacter.dicSkin != null && sCharacter.dicSkin.Count > 0)
        {
            strModel = sCharacter.dicSkin[0].strModel;
            fModelSize = sCharacter.fScale;
            pUnit = CGlobalUI.MakeUserUnit(this, CSingleton<CClient>.Instance.pUser, Vector3.zero, strModel, _iCharacter);
        }
        else
        {
            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
            stCardInfo sCardMonster = pCardControl.GetCardInfo(_iCharacter);
            fModelSize = sCardMonster.fModelSize;
            pUnit = CGlobalUI.MakeNpcUnit(this, sCardMonster, Vector3.zero, sCardMonster.fModelSize);
        }

        // Whether or not the key existed, the entry ends up pointing at the new unit.
        if (m_DicUnit.ContainsKey(_iCharacter) == false)
        {
            m_DicUnit.Add(_iCharacter, pUnit);
        }
        m_DicUnit[_iCharacter] = pUnit;

        m_DicUnit[_iCharacter].pVisual.pTransform.parent = GetUI(strPos).gameObject.transform;
        m_DicUnit[_iCharacter].pVisual.pTransform.localPosition = Vector3.zero;
        m_DicUnit[_iCharacter].pVisual.pTransform.rotation = GetUI(strPos).gameObject.transform.rotation;
        SetLocalScale(m_DicUnit[_iCharacter].pVisual.pGameObject.name, 100f * fModelSize, m_DicUnit[_iCharacter].pVisual.pGameObject);

        // 그림자 visual.
        if (pUnit.pObjectShadowVisual == null)
        {
            CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
            pUnit.pObjectShadowVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_blackshadow", false);
            pUnit.pObjectShadowVisual.pGameObject.transform.parent = pUnit.pVisual.pGameObject.transform;

            UISprite spriteShadow = (UISprite)pUnit.pObjectShadowVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
            spriteShadow.transform.localEulerAngles = m_v3ShadowAngle;
            spriteShadow.depth = 1;

            pUnit.pObjectShadowVisual.pTransform.localPosition = Vector3.zero;
            pUnit.pObjectShadowVisual.pTransform.localScale = Vector3.one;
            if (pUnit.pObjectShadowVisual.pRotationToCamera == null)
            {
                pUnit.pObjectShadowVisual.pRotationToCamera = (CRotationToCamera)pUnit.pObjectShadowVisual.pGameObject.AddComponent(typeof(CRotationToCamera));
                pUnit.pObjectShadowVisual.pRotationToCamera.lookingCamera = (Camera)m_goCamera.GetComponent(typeof(Camera));
            }
        }

        SetLayer(string.Empty, 8/*"3DUI"layer number*/, true, m_DicUnit[_iCharacter].pVisual.pGameObject);

        // User units start in the Select animation; NPC units keep their default state.
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
        {
            StartCoroutine(SetAnimState(0f, pUnit, CAnimatorController.e_State.Select));
        }
    }
    /// <summary>
    /// After the delay, sets the state only if it differs, then restarts itself with zero delay to
    /// check again. It keeps reapplying the state on later checks until GetAnimState reports the
    /// target, then stops.
    /// </summary>
    IEnumerator SetAnimState(float fDelay, CUnit pUnit, CAnimatorController.e_State eState)
    {
        yield return new WaitForSeconds(fDelay);

        CAnimatorController.e_State eCurrentState = pUnit.GetAnimState();
        if (eCurrentState != eState)
        {
            pUnit.SetAnimState((int)eState);

            StartCoroutine(SetAnimState(0f, pUnit, eState)); // 혹시 갑자기 강제상태변화 위해서.
        }
    }
    /// <summary>
    /// After the delay, aims the unit from its current world position toward v3Target;
    /// UpdateProcess case 6 and case 11 then turn it each frame.
    /// </summary>
    IEnumerator SetTargetRotation(float fDelay, CUnit pUnit, Vector3 v3Target)
    {
        yield return new WaitForSeconds(fDelay);

        pUnit.SetTargetRotation(pUnit.pVisual.pTransform.position, v3Target, false);
    }
}
