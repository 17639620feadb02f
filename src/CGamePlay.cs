/*
 * Unity component that hosts game play. It waits until the map control reports the selected
 * round's scene as loaded, then creates CGameMain, sets fog from the graphics option, initializes
 * game-play state and the managers, and starts each manager's LoadFromFile as a coroutine. Each
 * frame in play state it runs CGameMain.Update, except that on rotation maps, while certain popups
 * are open, it halts units instead. FixedUpdate drives the camera manager only after every manager
 * reports loaded. OnGUI draws a full-screen overlay whose alpha follows the mode set by
 * BackTextureColor. CGameMain reads that alpha going below zero as the signal to start the game
 * clock.
 */
using UnityEngine;

public class CGamePlay : MonoBehaviour
{
    public enum e_BackColorMode
    {
        fadeIn = 0,
        fadeOut,
        black,
    }

    /// <summary>
    /// Overlay opacity. Fade-in can set it above 1 so it takes longer to count down to zero; a
    /// negative value marks the fade as finished.
    /// </summary>
    public float m_fAlpha;
    /// <summary>
    /// Multiplies deltaTime to set the fade rate. For example, 2.3 at accelerator 1 needs about 2.3
    /// seconds of decrements.
    /// </summary>
    float m_fAccelerator = 1f;
	public Texture2D textureBlack;
    public float TEST_VALUE1 = -1.25f;
    public float TEST_VALUE2;
    public float TEST_VALUE3 = 1.0f;
    public float TEST_VALUE4 = 8.0f;
    public float TEST_VALUE5 = -1.25f;
    public float TEST_VALUE6;
    public float TEST_VALUE7;
    public float TEST_VALUE8 = 11.0f;
    public float TEST_VALUE9 = 40;
    public float TEST_VALUE10 = 40;
    public float TEST_VALUE11;
    public float TEST_VALUE12;
    public float TEST_VALUE13;
    public float TEST_VALUE14;
    public float TEST_VALUE15;
    public float TEST_VALUE16;
    public float TEST_VALUE17;
    public float TEST_VALUE18;
    public float TEST_VALUE19;
    public float TEST_VALUE20;
    public float TEST_VALUE21;
    public float TEST_VALUE22;
    public float TEST_VALUE23;
    public float TEST_VALUE24;
    public float TEST_VALUE25;
    public float TEST_VALUE26;
    public float TEST_VALUE27;
    public float TEST_VALUE28;
    public float TEST_VALUE29;
    public float TEST_VALUE30;

	public static CGamePlay Instance
	{
		get { return CSingletonMono<CGamePlay>.Instance; }
	}

	CGameMain m_pGameMain = null;
	/// <summary>
	/// Set once this component is being destroyed. It is exposed through GetOnDestroyManager.
	/// </summary>
	bool m_bOnDestroyManager = false;
Color m_colorBack;
e_BackColorMode m_eBackColorMode;
    /// <summary>
    /// Once true, fade-in no longer swaps the loading panels for the play HUD.
    /// </summary>
    public bool bLoadingPanel;
    /// <summary>
    /// Guards the one-time setup in Update. Until the scene is ready, setup is retried every frame.
    /// </summary>
    bool m_bInitialize = false;

	void OnDestroy()
	{
		m_bOnDestroyManager = true;

		// Tears down every manager through CGameMain before dropping the reference.
		if ( m_pGameMain != null )
		{
            m_pGameMain.OnDestroy();
            m_pGameMain = null;
		}
	}

	void Awake()
	{
	}

	void Start()
	{
    }

	void LoadFromFileManager()
	{
		CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);

		// Starts at index 0, so CGameMain's own LoadFromFile runs and counts itself. This must run
		// after m_pGameMain exists, because Manager returns null before that.
		for ( int i = 0; i < pGameMain.lstManager.Count; ++i )
		{
			StartCoroutine(pGameMain.lstManager[i].LoadFromFile());
		}
	}

	void Update()
	{
        if (m_bInitialize == false)
        {
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            if (pMapControl == null)
            {
                return;
            }
			// Setup waits until the selected round's scene has finished loading.
			if ( pMapControl.IsGamePlaySceneLoadComplete(CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false )
			{
				return;
			}

			m_bInitialize	= true;

			CSoundControl pSoundControl	= (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.strGamePlayBGM	= string.Empty;

            m_pGameMain = new CGameMain(CManager.EManagerID.MI_GAME_MAIN, 0);

            COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            switch(pOptionControl.eGraphic)
            {
                case COptionControl.E_GRAPHIC.GRAPHIC_HIGH:     RenderSettings.fog = true;  break;
                case COptionControl.E_GRAPHIC.GRAPHIC_NORMAL:
                case COptionControl.E_GRAPHIC.GRAPHIC_LOW:      RenderSettings.fog = false;  break;
            }
			
			// State is initialized before the managers' Init runs, in the order written.
			CSingleton<CState>.Instance.InitGamePlayState();
			
			m_pGameMain.Init();
			
			// File loading starts only after every manager has been initialized.
			LoadFromFileManager( );
        }

		if ( CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY
			&& m_pGameMain != null )
		{
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            // On rotation maps during the first loading pass, open attention, privacy or daily
            // popups pause play. When the option UI is present, that check is skipped and the
            // update proceeds.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation && CSingleton<CGlobalUI>.Instance.iGameLoadingCount <= 1)
            {
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				if(pUIManager.pGamePlayUI.GetUI ("demong_option_set(Clone)") == null)
				{
	                if (pUIManager.pGamePlayUI.GetUI("popup_attention_Panel(Clone)") != null ||
	                    pUIManager.pGamePlayUI.GetUI("popup_privacy_Panel(Clone)") != null ||
	                    pUIManager.pGamePlayUI.GetUI("popup_daily_panel(Clone)_daily") != null)
	                {
	                    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
	                    for (int i = 0; i < pUnitManager.lstUnit.Count; ++i )
	                    {
							CUnit pUnit = pUnitManager.lstUnit[i];
							if (pUnit == null)
								continue;

							if (pUnit.pMove == null)
								continue;

	                        // Zeroes each unit's speed and direction, pushes the values into the
	                        // unit, and sets it idle. The return then skips CGameMain.Update for
	                        // this frame.
	                        pUnit.pMove.fSpeed = 0.0f;
	                        pUnit.pMove.fFollowTime = 0.0f;
	                        pUnit.pMove.v2Direction = Vector2.zero;

	                        pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
	                        pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
	                        pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);

	                        pUnit.Idle(false);
	                    }
	                    return;
	                }
				}
            }

			m_pGameMain.Update();
		}
	}

	void FixedUpdate()
	{
		// The camera is driven only once the scene is loaded, CGameMain exists, and every manager
		// has reported loaded.
		CMapControl pMapControl	= (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        if (pMapControl == null)
        {
			return;
		}
		
		if ( pMapControl.IsGamePlaySceneLoadComplete(CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false )
		{
			return;
		}
		if ( m_pGameMain == null )
		{
			return;
		}

		if ( m_pGameMain.IsManagerLoadComplete() == false )
		{
			return;
		}
		
		CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		// The camera manager's LateUpdate is called from FixedUpdate, so it runs at the physics
		// rate.
		pCameraManager.LateUpdate();
	}

	void LateUpdate()
	{
	}

	void OnBecameVisible()
	{
	}

	void OnBecameInvisible()
	{
	}

	void OnGUI()
	{
		if(m_pGameMain == null)
			return;
		
		if(m_pGameMain.IsManagerLoadComplete())
		{
			CUIManager pUIManager	= (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			switch(m_eBackColorMode)
			{
			case e_BackColorMode.fadeIn:
				CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
				// Fade-in waits for camera movement. The first time, it swaps the loading panels
				// for the play HUD and sets alpha to 2.3. Alpha then drops by deltaTime times the
				// accelerator on each OnGUI call, and OnGUI can run more than once per frame.
				if(pCameraManager.GetCameraMovement() == true)
				{
					if(bLoadingPanel == false)
					{
						pUIManager.pGamePlayUI.RemoveDynamicUI("Loading_chaos_Panel(Clone)", true);
						pUIManager.pGamePlayUI.RemoveDynamicUI("Loading_PvP_Panel(Clone)", true);
						pUIManager.pGamePlayUI.RemoveDynamicUI("Loading_Panel(Clone)", true);
						
						pUIManager.pGamePlayUI.ActiveUI("play_base_set(Clone)", true, false);
				        pUIManager.pGamePlayUI.ActiveUI("play_chaos_base_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_dungeon_base_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_hellgate_base_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_guild_raid_base_set(Clone)", true, false);
						
						pUIManager.pGamePlayUI.ActiveUI("play_pvp_base_set(Clone)", true, false);
						
						pUIManager.pGamePlayUI.ActiveUI("play_stick_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_dungeon_stick_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_chaos_stick_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("play_guild_raid_stick_set(Clone)", true, false);
						pUIManager.pGamePlayUI.ActiveUI("popup_kamcord_Panel(Clone)", true, false);
						bLoadingPanel = true;
						m_fAlpha = 2.3f;
					}
					m_fAlpha -= Time.deltaTime * m_fAccelerator;
				}
				break;
			case e_BackColorMode.fadeOut:
				// Fade-out raises alpha toward 1 for pure black or white, and toward 0.6 for any
				// other colour.
				if(m_colorBack == Color.black || m_colorBack == Color.white)
				{
					if(m_fAlpha < 1f)
						m_fAlpha += Time.deltaTime * m_fAccelerator;
				}
				else
				{
					if(m_fAlpha < 0.6f)
						m_fAlpha += Time.deltaTime * m_fAccelerator;
				}
				break;
			case e_BackColorMode.black:
				break;
			}

			if(m_fAlpha > 0)
			{
				// The previous GUI colour is saved and restored so later GUI drawing is not tinted
				// by the overlay alpha.
				Color colorGUI = GUI.color;
				Color clTexture = colorGUI;
				clTexture.a = m_fAlpha;
				GUI.color = clTexture;
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), textureBlack);
				GUI.color = colorGUI;
			}
		}
	}

	public void BackTextureColor( Color color, e_BackColorMode eBackColorMode, float fAccelerator = 1.0f)
	{
		m_colorBack = color;
		// Fills every pixel of textureBlack with the colour. SetPixels requires the texture to be
		// readable.
		Color[] bgColors = new Color[(textureBlack.width * textureBlack.height)];
		for(int i = 0 ; i < bgColors.Length ; i++)
		{
			bgColors[i] = color;
		}
		textureBlack.SetPixels(0, 0, textureBlack.width, textureBlack.height, bgColors);
		textureBlack.Apply();

		m_eBackColorMode	= eBackColorMode;
		m_fAccelerator	= fAccelerator;

		switch(eBackColorMode)
		{
		case e_BackColorMode.fadeIn:
			// Fade-in starts at 0.6 for gray and at 1.3 otherwise. Fade-out starts from
			// transparent, and black mode holds at fully opaque.
			if(color == Color.gray)
				m_fAlpha = 0.6f;
			else
				m_fAlpha = 1.3f;
			break;
		case e_BackColorMode.fadeOut:
			m_fAlpha = 0f;
			break;
		case e_BackColorMode.black:
			m_fAlpha = 1f;
			break;
		}
	}

	public float fAlpha
	{
		get { return m_fAlpha; }
	}

    public CManager Manager(CManager.EManagerID eManagerID)
    {
        // Returns null before setup, and callers here cast the result directly.
        if (IsInit() == false)
        {
            return null;
        }
        return m_pGameMain.Manager(eManagerID);
    }

    public bool IsInit()
    {
        if (m_pGameMain == null)
        {
            return false;
        }
        return true;
    }

    public bool GetOnDestroyManager()
    {
        return m_bOnDestroyManager;
    }
}
