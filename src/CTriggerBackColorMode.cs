/*
 * Changes the game-play background colour. Start loads a dot texture for black, gray or white into
 * CGamePlay's textureBlack; any other colour leaves that texture as it was. With a check round of
 * 0, the colour is applied at once in Start. Otherwise Update polls the map control each frame
 * until the scene load for that round is reported complete, then applies the colour exactly once.
 */
using UnityEngine;

public class CTriggerBackColorMode : CTrigger
{
    Color m_color;
    CGamePlay.e_BackColorMode m_eMode;
    float m_fAccelerator;
    bool m_bProcess;
    /// <summary>
    /// The constructor always overwrites this value, and its parameter defaults to 0, meaning
    /// "apply immediately".
    /// </summary>
    int m_iCheckRound = 1;

    public CTriggerBackColorMode(float fStartTime, float fDurationTime, Color color, CGamePlay.e_BackColorMode eMode, float fAccelerator = 1.0f, int iCheckRound = 0) : base(fStartTime, fDurationTime)
    {
        m_color = color;
        m_eMode = eMode;
        m_fAccelerator = fAccelerator;
        m_iCheckRound = iCheckRound;
    }

    public override void Start()
    {
        if (m_color == Color.black)
        {
            Object pObject = ResourceSwitcher.Load("Prefabs/Atlas/blackDot", typeof(Texture2D));
            CSingletonMono<CGamePlay>.Instance.textureBlack = (Texture2D)pObject;
        }
        else if (m_color == Color.gray)
        {
            Object pObject = ResourceSwitcher.Load("Prefabs/Atlas/grayDot", typeof(Texture2D));
            CSingletonMono<CGamePlay>.Instance.textureBlack = (Texture2D)pObject;
        }
        else if (m_color == Color.white)
        {
            Object pObject = ResourceSwitcher.Load("Prefabs/Atlas/whiteDot", typeof(Texture2D));
            CSingletonMono<CGamePlay>.Instance.textureBlack = (Texture2D)pObject;
        }

        if ( m_iCheckRound == 0 )
            CSingletonMono<CGamePlay>.Instance.BackTextureColor(m_color, m_eMode, m_fAccelerator);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        // m_bProcess latches after the first application, so polling stops once the colour has
        // been applied.
        if ( m_iCheckRound != 0 && !m_bProcess )
        {
            CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            
            if (mapControl.IsGamePlaySceneLoadComplete(m_iCheckRound))
            {
                m_bProcess = true;
                CSingletonMono<CGamePlay>.Instance.BackTextureColor(m_color, m_eMode, m_fAccelerator);
            }
        }    
    }
}
