/*
 * Applies damage over time from one unit to another. The constructor splits the total into a
 * per-tick amount, and Start arms the tick timer and may show an item label over the attacker.
 * Update deals one tick every m_fDelay seconds while both units exist and the attacker may still
 * attack the victim. Each tick first shows a floating number, then calls DamageProcess with the
 * fixed per-tick amount and the damage type given at construction.
 */
using UnityEngine;
using ScottGarland;

//중독
public class CTriggerDotDamage : CTrigger
{
	int m_iAttackUnitIndex = 0;
	int m_iDamageUnitIndex = 0;
    int m_iItemIndex = 0;
	float m_fUpdateTime = 0f;
	BigInteger m_biDamage = 0;
	float m_fDelay = 1f;
	Vector3 m_v3Point = new Vector3();
	bool m_bDisplayDamage = true;
	stMissileInfo.e_damageType m_eDamageType;
	Color m_Color;

	//===========================================================
	// <T>DOT딜 생성자.</T>
	//===========================================================
    public CTriggerDotDamage(float fStartTime, float fDurationTime, int iAttackUnitIndex, int iDamageUnitIndex, BigInteger biDamage, Vector3 v3Point, Color color, float fDelay = 1f, bool bDisplayDamage = true, stMissileInfo.e_damageType eDamageType = stMissileInfo.e_damageType.DOT, int iItemIndex = 0)
        : base(fStartTime, fDurationTime, iDamageUnitIndex)
	{
		iIndex = iDamageUnitIndex;
		m_iAttackUnitIndex = iAttackUnitIndex;
		m_iDamageUnitIndex = iDamageUnitIndex;
		// The total is divided by the tick count times 100, then multiplied by 100. With 5 s and a
		// 1 s delay the divisor is 500, so a total of 1000 gives 1000 / 500 * 100 = 200 per tick.
		// Because the division comes first, 1234 also gives 200. The divisor must not come out as
		// zero.
		m_biDamage = biDamage / (int)(CDefine.ToHalfAdjust(fDurationTime / fDelay * 100f)) * 100;
		m_Color = color;
		m_fDelay = fDelay;
		m_v3Point = v3Point;
		m_bDisplayDamage = bDisplayDamage;
		m_eDamageType = eDamageType;
        m_iItemIndex = iItemIndex;
	}

	//===========================================================
	// <T>트리거 시작시 처리.</T>
	//===========================================================
	public override void Start ()
	{
		CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Damage = UnitMgr.GetUnit(m_iDamageUnitIndex);
        if (null == Damage)
        {
            return;
        }

		// Setting the next tick time to now makes the first Update tick at once; later ticks
		// follow every m_fDelay.
		m_fUpdateTime = Time.time;
        if (m_iItemIndex > 0)
        {
            CUnit Attacker = UnitMgr.GetUnit(m_iAttackUnitIndex);
            if (null == Attacker)
            {
                return;
            }

            CLanguageControl LangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            //독
            UIMgr.AddItem2DUI("Prefabs/UI/txt_item_object", Attacker, m_iItemIndex, LangCtrl.GetText(20001591));
        }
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

		CUnit Attacker = UnitMgr.GetUnit(m_iAttackUnitIndex);
		if(null == Attacker)
		{
			return;
		}

		CUnit Damage = UnitMgr.GetUnit(m_iDamageUnitIndex);
		if(null == Damage)
		{
			return;
		}

		if (Time.time < m_fUpdateTime)
		{
			return;
		}
		// The next tick is scheduled from the current time, so time lost to late frames is not
		// made up.
		m_fUpdateTime = Time.time + m_fDelay;

        if (UnitMgr.AttackAble(Attacker, Damage))
		{
            displayDotDamage(Damage.pVisual.pTransform.position, Damage);
            // Damage lands at the point captured at construction, while the number is drawn at the
            // victim's current transform position.
            UnitMgr.DamageProcess(Attacker, Damage, m_v3Point, m_biDamage, false, CCollisionProcess.e_CollisionPart.BODY, 0, 0, 0, 0, 0f, CInput.e_AutoFire.none, m_eDamageType);
		}
	}

	void displayDotDamage(Vector3 v3pos, CUnit pOther)
	{
		if (m_bDisplayDamage == false)
		{
			return;
		}

		Vector3 v3HitPos = v3pos;
		v3HitPos.y += 1;

		CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
		string strDamagePrefabName = "Prefabs/UI/play_damage_normal";
		// The prefab follows the color passed in: green uses the dot prefab, red or magenta the
		// red prefab, and any other color the normal prefab.
		if (m_Color == Color.green)
		{
			strDamagePrefabName = "Prefabs/UI/play_damage_dot";
		}
		else if( m_Color == Color.red || m_Color == Color.magenta)
		{
			strDamagePrefabName = "Prefabs/UI/play_damage_red";
		}

        BigInteger biDisplayDmg = m_biDamage;
        CMapManager MapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if(MapManager.sMapInfo.IsPVP())
        {
            // On PVP maps only the shown number is divided by 50; the damage actually dealt stays
            // the same.
            biDisplayDmg /= 50;
        }

        UIMgr.AddDamage2DUI(strDamagePrefabName, pOther, v3HitPos, biDisplayDmg, CUIManager.cGameText.e_Type.damage, false, false);
    }
}
