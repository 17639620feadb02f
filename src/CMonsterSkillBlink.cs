/*
 * Pulses the "_Color" alpha on the unit's skinned mesh between a low and a high bound, as a
 * triangle wave whose period is twice m_fChangeTime. Start replaces the defaults (1 s, 0.3, 0.7)
 * with the skill's fTime, fJumpHeight and fJumpDistance when those are non-zero. Update skips
 * frames while the unit is dying, while a shader-color trigger is running on its visual, or while
 * the toon shader is set, so the pulse does not overwrite those effects.
 */
using UnityEngine;

public class CMonsterSkillBlink : CMonsterSkill
{
	float m_fColorTime	= 0.0f;	//색조정 시간
	float m_fChangeTime= 1.0f;		//색조정 시작시간
	float m_fLow			= 0.3f;			// 낮은 범위
	float m_fHigh			= 0.7f;		// 높은 범위

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillBlink()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		if( m_sMonsterSkill.fTime != 0f ) m_fChangeTime	= m_sMonsterSkill.fTime;
		if( m_sMonsterSkill.fJumpHeight != 0f ) m_fLow 	= m_sMonsterSkill.fJumpHeight;
		if( m_sMonsterSkill.fJumpDistance != 0f ) m_fHigh 	= m_sMonsterSkill.fJumpDistance;
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		// 죽고 있다면 넘기기
		if( m_pUnit.pUnitInfo.bDied == true )
		{
			return;
		}

		// 색상 변경 효과 사용중이라면 넘기기
		CTriggerManager pTriggerManager	= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		if( pTriggerManager.IsExistTrigger(m_pUnit.pVisual.sVisualIndex, typeof(CTriggerChangeShaderColor)) == true )
		{
			return;
		}

		// 툰 효과 사용중이라면 넘기기
		CVisualManager pVisualManager	= (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		if( pVisualManager.GetShaderName(m_pUnit.sVisualIndex) == "Outlined/Toon2" )
		{
			return;
		}

		m_fColorTime											+= UnityEngine.Time.deltaTime;
		// Once a full cycle has passed, the phase restarts at zero.
		if( m_fChangeTime * 2f < m_fColorTime) m_fColorTime	= 0f; 

		float fHueColor	= 0.0f;
		// The value falls from 1 to 0 over the first m_fChangeTime and rises back to 1 over the
		// second. With the defaults at 0.25 s it is 0.75, which maps below to 0.3 + 0.75 × 0.4 =
		// 0.6.
		if( m_fColorTime < m_fChangeTime )
		{
			fHueColor	= m_fColorTime / m_fChangeTime;
			fHueColor	= 1.0f - fHueColor;
		}
		else
		{
			fHueColor	= (m_fChangeTime-(m_fColorTime-m_fChangeTime) )/m_fChangeTime;
			fHueColor	= 1.0f - fHueColor;
		}
		fHueColor	= fHueColor * (m_fHigh - m_fLow) + m_fLow;
		pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", fHueColor);
	}
}
