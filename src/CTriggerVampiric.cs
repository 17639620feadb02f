/*
 * Plays a life-drain effect that travels to a unit and then heals it. Start spawns the effect at
 * the given point with y set to -2. Update then moves it through three phases: it rises, glides
 * toward the unit, and finally attaches to the unit, only once, while starting a CTriggerRecoverHp
 * with the full amount over m_fRecoverDuration.
 */
using UnityEngine;
using ScottGarland;

//흡혈
public class CTriggerVampiric : CTrigger
{
    Vector3 m_v3Point = Vector3.zero;
    BigInteger m_biRecoverHP = BigInteger.Zero;
    CVisual m_pVisual = null;
    float m_fDurationTime = 0f;
    float m_fRecoverDuration = 0f;
    float m_fTime = 0f;
    bool m_bRecover = false;
	float m_fEffectTime = 0f;

    //===========================================================
    // <T>클래스 생성자.</T>
    //===========================================================
    public CTriggerVampiric(float fStartTime, float fDurationTime, int iIndex, BigInteger biRecoverHP, Vector3 v3Point, float fRecoverDuration = 0.5f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Point = v3Point;
        m_biRecoverHP = biRecoverHP;
        m_fDurationTime = fDurationTime;
        m_fRecoverDuration = fRecoverDuration;
		// Phase length is a third of the duration. A 3 s duration gives 1 s to rise and 1 s to
		// glide, with the heal coming after that.
		m_fEffectTime = m_fDurationTime / 3f;
    }

    //===========================================================
    // <T>트리거 시작시 처리.</T>
    //===========================================================
    public override void Start()
    {
        CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        m_v3Point.y = -2f;
        m_pVisual = UIMgr.AddDamageFX("Prefabs/FX/Fx_vampiric", m_v3Point, 0f, m_fDurationTime);
        m_fTime = Time.time;
    }

    //===========================================================
    // <T>트리거 종료시 처리.</T>
    //===========================================================
    public override void OnDestroy()
    {
    }

    //===========================================================
    // <T>트리거 업데이트 처리.</T>
    //===========================================================
    public override void Update()
    {
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }

        Vector3 v3Point = Vector3.zero;
        if (null != m_pVisual)
        {
            v3Point = m_pVisual.pTransform.position;
        }

		if( Time.time - m_fTime < m_fEffectTime)
		{
			// The rise adds m_fEffectTime / 1.5 per frame, not per second, capped at 1.5. With a 1
			// s phase, an effect starting at -2 reaches the cap on the sixth frame.
			v3Point.y += (m_fEffectTime/1.5f);
			if( 1.5f < v3Point.y)
			{
				v3Point.y = 1.5f;
			}
			if (null != m_pVisual)
			{
				m_pVisual.pTransform.position = v3Point;
			}
		}
        else if ( Time.time - m_fTime < m_fDurationTime - m_fEffectTime)
        {
			// The Slerp factor grows with the square of elapsed time plus the phase length, so the
			// effect closes in faster. At 1.5 s elapsed with a 1 s phase, diff is 2.5 and the
			// factor is deltaTime * 6.25.
			float diff = Time.time - m_fTime + m_fEffectTime;
            v3Point = Vector3.Slerp(v3Point, Unit.pVisual.pTransform.position, Time.deltaTime * (diff * diff));
			if (null != m_pVisual)
			{
				m_pVisual.pTransform.position = v3Point;
			}
        }
        else if (false == m_bRecover)
        {
            // Set first so the heal and the text happen only once.
            m_bRecover = true;
            if (null != m_pVisual)
            {
                m_pVisual.pTransform.parent = Unit.pVisual.pTransform;
                v3Point = new Vector3(0, 0.5f, 0);
				m_pVisual.pTransform.localPosition = v3Point;
            }

            CTriggerManager TriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            TriggerMgr.CreateTrigger(new CTriggerRecoverHp(Time.time, m_fRecoverDuration, iIndex, m_biRecoverHP));

            CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);


            //hp보정
            m_biRecoverHP = m_biRecoverHP - (m_biRecoverHP * ((int)(CDefine.ToHalfAdjust(UIMgr.HaveBuffUnit(Unit, 107) * 100f))) / 10000);

            // The reduced amount appears only in this text. The recover trigger above already
            // received the unreduced amount and applies its own buff 107 reduction on each tick.
            string strText = "+" + UIMgr.pGamePlayUI.InsertAlphabet(m_biRecoverHP.ToString(), 2) + " HP";
            UIMgr.AddText2DUI("Prefabs/UI/txt_object", 0, 0, Unit, CUIManager.cGameText.e_Type.text, strText);
        }

    }
}
