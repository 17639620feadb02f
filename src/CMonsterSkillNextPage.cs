/*
 * Moves the monster to another skill page and rebuilds its passive skills. A strValue of "next"
 * advances the page by one, and any other value is parsed as the page number. If the card
 * control's skill set for that page has index 0, the page falls back to 0.
 */
using UnityEngine;

public class CMonsterSkillNextPage : CMonsterSkill
{
	public CMonsterSkillNextPage()
		: base()
	{
	}

	public override void Start()
	{
		if (sMonsterSkill.strValue == "next")
		{
			++m_pUnit.pMonsterInfo.iDoSkillPage;
		}
		else
		{
			m_pUnit.pMonsterInfo.iDoSkillPage = int.Parse(sMonsterSkill.strValue);
		}

		CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

		if (0 == pCardControl.GetMonsterSkillSet(m_pUnit.sCardInfo.iSkillSet, m_pUnit.pMonsterInfo.iDoSkillPage).iIndex)
		{
			m_pUnit.pMonsterInfo.iDoSkillPage = 0;
		}

		CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
		pAIManager.CreateMonsterPassiveSkill(m_pUnit);
	}

	public override void Update()
	{
		OnDestroy();
	}
}
