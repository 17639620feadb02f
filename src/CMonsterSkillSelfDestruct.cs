/*
 * Runs a monster's countdown self-destruct. Before it triggers, Update can wait until the follow
 * target is inside (btRangeOn 1) or outside (btRangeOn 2) the attack range. Once triggered, it
 * stops the movement AI, idles the unit, flashes its shader colours and shows a 3-2-1 counter
 * above it. About 1.5 s later the unit dies, a missile is launched at the nearest enemy or at its
 * own position, and attackable units within each listed missile's hit range take damage. The
 * monster's bSelfDestruct flag makes Start and Update stop once it has exploded.
 */
using UnityEngine;
using ScottGarland;

public class CMonsterSkillSelfDestruct : CMonsterSkill
{
	/// <summary>
	/// Half period of the colour flash, in seconds.
	/// </summary>
	private float m_fChangeTime = 0.1f;
	private float m_fColorTime;
	private float m_fStartTime;
	private bool m_bAttack;
	private bool m_bSelfDestruct;
	/// <summary>
	/// Last number shown by the countdown; starting at -1 makes the first triggered frame display
	/// 3.
	/// </summary>
	private int iBoomCount = -1;

	public CMonsterSkillSelfDestruct()
		: base()
	{
	}

	public override void Start()
	{
		if (true == m_pUnit.pMonsterInfo.bSelfDestruct)
			OnDestroy();
	}

	public override void Update()
	{
		if (true == m_pUnit.pMonsterInfo.bSelfDestruct)
			return;

		// 공격 범위에 들어왔는지 검사.
		if (false == m_bAttack)
		{
			// With btRangeOn 0 the range check is skipped, and the countdown starts on the first
			// Update.
			if (0 != sMonsterSkill.btRangeOn)
			{
				CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
				CUnit pTarget = pAIManager.CalcFollowTargetIndex(m_pUnit, false);

				// Without a live target and a live self, the trigger check is tried again on the
				// next frame.
				if (null == pTarget) return;
				if (null == pTarget.pUnitInfo) return;
				if (true == pTarget.pUnitInfo.bDied) return;
				if (true == m_pUnit.pUnitInfo.bDied) return;

				float fAttackRange = m_pUnit.GetMonsterAttackRange(sMonsterSkill.iIndex);
				float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);

				// 사거리 밖이면 실행 안함.
				if (1 == m_sMonsterSkill.btRangeOn && fAttackRange < fDistance)
				{
					return;
				}
				// 사거리 안이면 실행 안함.
				else if (2 == m_sMonsterSkill.btRangeOn && fAttackRange > fDistance)
				{
					return;
				}
			}
		}

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		if (false == m_bAttack)
		{
			m_pUnit.pMonsterInfo.eMoveAI = stMapRegen.e_MoveAI.none;

			m_pUnit.Idle();

			m_bAttack = true;
			m_fStartTime = Time.time;
			pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.red, "_OutlineColor", Color.red);
		}

		if (true == m_bAttack)
		{
			m_pUnit.pMonsterInfo.bSelfDestructCount = true;
			// 색변경
			{
				m_fColorTime += Time.deltaTime;

				// Restarts the flash timer after two half periods; for example, at 0.21 s it goes
				// back to 0.
				if (m_fChangeTime * 2 < m_fColorTime)
					m_fColorTime = 0f;
				Color nowColor = Color.yellow;
				// The blue channel here, and the green one below, rises from 0 to 1 over the first
				// half period and falls back over the second; at m_fColorTime 0.15 it is (0.1 -
				// 0.05) / 0.1 = 0.5.
				if (m_fColorTime < m_fChangeTime)
					nowColor.b = m_fColorTime / m_fChangeTime;
				else
					nowColor.b = (m_fChangeTime - ((m_fColorTime) - m_fChangeTime)) / m_fChangeTime;

				Color nowColor2 = Color.red;
				if (m_fColorTime < m_fChangeTime)
					nowColor2.g = m_fColorTime / m_fChangeTime;
				else
					nowColor2.g = (m_fChangeTime - ((m_fColorTime) - m_fChangeTime)) / m_fChangeTime;

				pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", nowColor, "_OutlineColor", nowColor2);
			}
			// 3D Text 3, 2, 1
			Vector3 fCenterPosition = m_pUnit.pMove.vPosition;
			fCenterPosition.y += 1f;
			// This local count hides the field: it is 3 for the first 0.5 s, 2 until 1 s, and then
			// 1.
			int iBoomCount = 3;

			if (1 <= Time.time - m_fStartTime)
				iBoomCount = 1;
			else if (0.5 <= Time.time - m_fStartTime)
				iBoomCount = 2;

			// The 3D text is spawned only when the number changes, not on every frame.
			if (this.iBoomCount != iBoomCount)
			{
				this.iBoomCount = iBoomCount;
				pUIManager.Count3DText("Prefabs/UI/UISprite_txt_set_number", m_pUnit, iBoomCount.ToString());
			}
			// 터진다 1.5초 후
			if (false == m_bSelfDestruct
				&& m_fStartTime + 1.5f < Time.time)
			{
				// Setting bSelfDestruct before the damage is dealt makes later Updates return at
				// the top.
				m_bSelfDestruct = true;
				m_pUnit.pMonsterInfo.bSelfDestruct = true;

				CUnitManager pUnitManager = (CUnitManager)(Manager(CManager.EManagerID.MI_UNIT_MANAGER));
				CMissileManager missileMgr = (CMissileManager)(Manager(CManager.EManagerID.MI_MISSILE_MANAGER));

				// 죽는다.
				pUnitManager.DieProcess(null, m_pUnit, 0, false);

				// 미사일 발사
				CUnit pFirstTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
				if (null != pFirstTarget)
					LaunchMissile(pFirstTarget.pMove.vPosition);
				else
					LaunchMissile(m_pUnit.pMove.vPosition);

				// With no missile list the method returns here without reaching OnDestroy, and
				// later Updates exit at the bSelfDestruct check.
				if (null == this.sMonsterSkill.lstMissileIndex)
					return;

				foreach (int sMonsterSkillIndex in this.sMonsterSkill.lstMissileIndex)
				{
					stMissileInfo sMissileInfo = missileMgr.GetMissileInfo(sMonsterSkillIndex);

					// Index 0 marks a missile entry that was not found, so it deals no area
					// damage.
					if (0 == sMissileInfo.iIndex) continue;

					// 현재 유닛에서 까만거리에 있는 적군에게 damage를 줌
					for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
					{
						CUnit pEnemy = pUnitManager.lstUnit[i];
						
						// Every unit in lstUnit that is within fHitRange of the exploding monster,
						// measured in 2D, and that this monster can attack takes a hit.
						if (sMissileInfo.fHitRange < CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pEnemy.pMove.vPosition)) continue;
						if (false == pUnitManager.AttackAble(m_pUnit, pEnemy)) continue;

						BigInteger biDamage = 100;
						// An Object hitting a user deals the player's max HP divided by the card
						// attack, times 100; for example, max HP 5000 and attack 50 give 10000.
						// Any other pairing uses CalcDamage with this skill's index.
						if (CUnit.e_UnitType.Object == m_pUnit.eUnitType && CUnit.e_UnitType.user == pEnemy.eUnitType)
							biDamage = pEnemy.pPlayerInfo.biMaxHP / m_pUnit.sCardInfo.biAttack * 100;
						else
							biDamage = pUnitManager.CalcDamage(m_pUnit, pEnemy, 0, CUnitManager.e_CriticalType.none, 0f, 0, m_sMonsterSkill.iIndex, 1f, 0f);

						pUnitManager.DamageProcess(m_pUnit, pEnemy, pEnemy.GetHitPos(), biDamage, false
						                           , CCollisionProcess.e_CollisionPart.BODY
						                           , 0f, 0f, 0, 0, 1f, CInput.e_AutoFire.none, stMissileInfo.e_damageType.NONE, false);
					}
				}
				OnDestroy();
			}
		}
	}
}
