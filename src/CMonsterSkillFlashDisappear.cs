/*
 * Makes the unit flicker and then removes it, timed from Start over the skill's fTime. For the
 * first 40% of that time nothing happens. After that the renderer toggles on and off with gaps
 * that shrink every frame. Once the full time has passed, a removal trigger is created for the
 * unit unless it is already marked destroyed.
 */
using UnityEngine;

public class CMonsterSkillFlashDisappear : CMonsterSkill
{
	float fTime		= 0.0f;			// 경과 시간
	float fActiveTime	= 0.0f;		// 활성 시간
	float fAccel								= 0.0f;			// 가속
	bool bActiveVisual									= false;		// 표현 활성
	float m_fTotalTime			= 0.0f;		//총 시간

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillFlashDisappear()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		fTime										= UnityEngine.Time.time;
		m_fTotalTime			= m_sMonsterSkill.fTime;
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		if( UnityEngine.Time.time - fTime > m_fTotalTime )
		{
			CTriggerManager pTriggerManager	= (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			if( !m_pUnit.bDestroy )
			{
				pTriggerManager.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(UnityEngine.Time.time, 0.0f, m_pUnit.iIndex));
			}
		}
		else if( UnityEngine.Time.time - fTime > m_fTotalTime * 0.4f )
		{
			fActiveTime	+= UnityEngine.Time.deltaTime;
			// fAccel grows by 0.003 per frame, not per second. After 20 frames the hidden gap is
			// 0.1−0.06 = 0.04 s and the shown gap is 0.44 s. After 34 frames the hidden gap is
			// clamped to 0.
			fAccel																+= 0.003f;

			float fTempDisappearTime	= 0.1f - fAccel;
			float fTempAppearTime					= 0.5f - fAccel;
			if( fTempDisappearTime < 0.0f ) fTempDisappearTime		= 0.0f;
			if( fTempAppearTime < 0.0f ) fTempAppearTime	= 0.0f;
			// While hidden, the skill waits the disappear gap before showing the unit. While
			// shown, it waits the appear gap before hiding it.
			if( fActiveTime < fTempDisappearTime && !bActiveVisual || fActiveTime < fTempAppearTime && bActiveVisual )
			{
				return;
			}
			fActiveTime				= 0.0f;

			bActiveVisual							= !bActiveVisual;
			CVisualManager pVisualManager	= (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pVisualManager.RendererEnable(m_pUnit.pVisual.sVisualIndex, bActiveVisual, false);
		}
	}
}
