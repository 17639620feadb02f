/*
 * Timed trigger that, when it starts, asks the UI manager to build a 2D UI text element, which may
 * carry HP values, a unit, a text type, a sprite and a position. The gold-burst visual that call
 * may return gets one extra step: a coroutine on the game-play UI is started for it.
 */
using UnityEngine;
using ScottGarland;

public class CTriggerAddText2DUI : CTrigger
{
    private string				m_strUI;
    /// <summary>
    /// The constructor always overwrites this initial value. The sprite still ends up as
    /// "game_over" when the caller omits the argument, because that is the parameter's default.
    /// </summary>
    private string				m_strSprite = "game_over";
    private CUIManager.cGameText.e_Type	m_eType;
    private bool				m_bPostProcess;
    private CUnit				m_pUnit;
    /// <summary>
    /// The constructor always assigns both HP fields, so their initial zero values are never seen.
    /// </summary>
    private BigInteger			m_biHP = (BigInteger)0;
    private BigInteger			m_biMaxHP = (BigInteger)0;
    private Vector3				m_v3Position;

    public CTriggerAddText2DUI(float fStartTime, float fDurationTime, string strUI, BigInteger biHP, BigInteger biMaxHP, 
                               CUnit pUnit = null, CUIManager.cGameText.e_Type eType = CUIManager.cGameText.e_Type.none, 
                               string strSprite = "game_over", bool bPostProcess = false, Vector3 v3Position = new Vector3()) 
                               : base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
        m_pUnit = pUnit;
        m_eType = eType;
        m_strSprite = strSprite;
        m_bPostProcess = bPostProcess;
        m_biHP = biHP;
        m_biMaxHP = biMaxHP;
        m_v3Position = v3Position;
    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisual visual = pUIManager.AddText2DUI(m_strUI, m_biHP, m_biMaxHP, m_pUnit, m_eType, m_strSprite, m_bPostProcess, m_v3Position);

        // The coroutine runs only when the returned visual exists, came from the
        // "Prefabs/Missile/Fx_gold_boom" path and has bReCycle false. Any other visual, or a null
        // result, skips this step.
        if ( visual != null && visual.strPath == "Prefabs/Missile/Fx_gold_boom" && visual.bReCycle == false )
        {
            // The coroutine runs on the game-play UI's MonoBehaviour, not on this trigger. It
            // receives 0.1f, a sprite name, the visual's GameObject and -1.
            pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.SetParticleRenderQ(0.1f, "ui_btt_skill_icon0", visual.pGameObject, -1));
        }
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
