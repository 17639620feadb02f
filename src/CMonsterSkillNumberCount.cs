/*
 * Shows a countdown number above the unit and ends the skill when it reaches zero. Start records
 * the time and parses the starting number from strValue. Each Update works out the whole seconds
 * left and sends a new 3D text only when that number changes.
 */
using UnityEngine;

public class CMonsterSkillNumberCount : CMonsterSkill
{
	float m_fStartTime= 0.0f;
	int m_iTotalBoomCount	= -1;
	/// <summary>
	/// Starting at -1 makes the first Update always show the number.
	/// </summary>
	int m_iBoomCount		= -1;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillNumberCount()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		m_fStartTime = UnityEngine.Time.time;
		m_iTotalBoomCount	= int.Parse(sMonsterSkill.strValue);
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		UnityEngine.Vector3 v3Pos	= m_pUnit.pMove.vPosition;
		v3Pos.y						+= 1f;

		// For example, starting from 3 with 1.4 s elapsed gives 3 − 1 = 2.
		int iSecond = m_iTotalBoomCount-UnityEngine.Mathf.FloorToInt(UnityEngine.Time.time - m_fStartTime);
		if( m_iBoomCount != iSecond )
		{
			m_iBoomCount	= iSecond;
			CUIManager pUIManager				= (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.Count3DText("Prefabs/UI/UISprite_txt_set_number", m_pUnit, iSecond.ToString() );
		}

		// A starting value of 0 ends the skill on the first Update.
		if( iSecond == 0 )
		{
			OnDestroy();
		}
	}
}
