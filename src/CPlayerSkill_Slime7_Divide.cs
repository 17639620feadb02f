/*
 * Start hides the caster and spawns btAttackCount clone units. Each clone gets its own user record
 * that copies the caster's character, eligible skills, item upgrades and runes. Its stats are
 * scaled by skill-level values, it fans outward and gets a team mark. Update waits fAttackDelay,
 * then kills every surviving clone and ends the skill, deferring while a monster-die event is
 * pending. The public helpers let other code read the clones, total their HP and check whether
 * they are all dead.
 */
using UnityEngine;
using ScottGarland;
using System.Collections.Generic;
using System;

public class CPlayerSkill_Slime7_Divide : CPlayerSkill
{
    /// <summary>
    /// Stays zero until Start finishes, so Update does nothing before the clones exist.
    /// </summary>
    float m_fStartTime = 0;
    /// <summary>
    /// Clones in creation order. Index 0 is the one whose HP bar label Start updates.
    /// </summary>
    List<CUnit> m_lstUnit = new List<CUnit>();
    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        // The caster is made fully transparent, while each clone is set back to alpha 1 below.
        pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0f);

        CUnit pUnit = null;
        for(int i = 0; i < m_sSkillLevel.btAttackCount; i++)
        {
            //유저 등록
            CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            // Derived user seq. For example, a caster seq of 1000000005 with i = 2 gives 7. An
            // existing user under that seq is reused, so repeat casts don't add duplicate users.
            long lUserSeq = m_pUnit.pUser.lUserSeq - 1000000000 + i;
            CUser pUser = pUserControl.GetUser(lUserSeq);
            if (pUser == null)
            {
                pUser = new CUser();
                pUser.lUserSeq = lUserSeq;
                pUserControl.AddUser(pUser);
            }
            // Name, rank and PVP team are overwritten on every cast, so a reused user always
            // matches the current caster.
            pUser.eFriendType = CUser.e_FriendType.division;
            pUser.pUserInfo.strName = m_pUnit.pUser.pUserInfo.strName;
            pUser.pUserInfo.sHunterRank = m_pUnit.pUser.pUserInfo.sHunterRank;
            pUser.pUserInfo.btPVPTeam = m_pUnit.pUser.pUserInfo.btPVPTeam;

            //캐릭터정보를 따라간다
            CCharacter pMyCharacter = m_pUnit.pCharacter;

            CCharacter pCharacter = new CCharacter();
            pCharacter.iCharacterIndex = pMyCharacter.iCharacterIndex;
            pCharacter.iExperience = pMyCharacter.iExperience;
            pCharacter.bSelected = pMyCharacter.bSelected;
            pCharacter.iSkin = pMyCharacter.iSkin;
            pCharacter.btMastery = pMyCharacter.btMastery;
            pCharacter.btMasterRank = pMyCharacter.btMasterRank;
            pCharacter.btGrade = pMyCharacter.btGrade;

            pUser.pUserInfo.AddCharacter(pCharacter);


            //스킬정보도 다준다.
            CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
            for (int j = 0; j < pMyCharacter.lstSkillInfo.Count; j++)
            {
                // Skips zero-power skills and this divide skill itself, so clones are never given
                // the ability to divide.
                if (pMyCharacter.lstSkillInfo[j].iSkillPower == 0) continue;
                if (pMyCharacter.lstSkillInfo[j].iIndex == m_sSkillInfo.iIndex) continue;
                stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(pMyCharacter.lstSkillInfo[j].iIndex);
                // Passive skills are always copied. Active skills are copied only when
                // btMotionCount is 1.
                if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.passive ||
                    (sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.passive && m_sSkillLevel.btMotionCount == 1))
                {
                    CCharacter.cSkillInfo pSkillInfo = pCharacter.GetSkill(pMyCharacter.lstSkillInfo[j].iIndex);
                    // Falls back to a copy of the caster's skill entry when the new character has
                    // none.
                    if (pSkillInfo == null || pSkillInfo.iIndex == 0) pSkillInfo = new CCharacter.cSkillInfo(pMyCharacter.lstSkillInfo[j]);
                    pUser.pUserInfo.SetSkill(pCharacter.iCharacterIndex, pSkillInfo, 0);
                }
            }

            //장비정보도 준다.
            for (int k = 0; k < pMyCharacter.lstItemUpgrade.Count; k++)
            {
                pUser.pUserInfo.SetItemUpgrade(pCharacter.iCharacterIndex, pMyCharacter.lstItemUpgrade[k].iIndex, (short)(pMyCharacter.lstItemUpgrade[k].sLevel - 1), (short)(pMyCharacter.lstItemUpgrade[k].sSmeltLevel - 1), 0, 0);
                CCharacter.cItemUpgrade pItemSkill = pUser.pUserInfo.GetItemUpgrade(pCharacter.iCharacterIndex, pMyCharacter.lstItemUpgrade[k].iIndex);
                // Runes are copied only when SetItemUpgrade produced an entry that GetItemUpgrade
                // can find.
                if (pItemSkill != null)
                {
                    foreach (int iSlot in pMyCharacter.lstItemUpgrade[k].dicEquipRune.Keys)
                    {
                        pItemSkill.SetRuneInfo(iSlot, pMyCharacter.lstItemUpgrade[k].dicEquipRune[iSlot]);
                    }
                }
            }

            //유닛생성
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            // Every clone spawns at the caster's position at scale 1 and is then moved out by
            // triggers.
            pUnit = pUnitManager.CreateUser(pUser.lUserSeq, pCharacter, m_pUnit.pMove.vPosition, Vector3.zero, 1f);
            pUser.pUserInfo.AddTeamCharacter(m_pUnit.iCharacterIndex, pUnit.iIndex, pUnit.pCharacter.iSkin);
            pUnit.iParentIndex = m_pUnit.iIndex;

            // The skill-level fields act as percentages. ToHalfAdjust of value×100 is divided by
            // 10000, so fAttackInterval 50 gives ×5000/10000, which is half attack. Multiplying
            // before dividing keeps BigInteger precision.
            pUnit.pUnitInfo.biAttack = pUnit.pUnitInfo.biAttack * (int)CDefine.ToHalfAdjust(m_sSkillLevel.fAttackInterval * 100f, 0) / 10000;
            pUnit.pUnitInfo.biDeffence = pUnit.pUnitInfo.biDeffence * (int)CDefine.ToHalfAdjust(m_sSkillLevel.fAttackDistance * 100f, 0) / 10000;
            // HP is scaled from the caster's max HP, not the clone's, and is set as both current
            // and max HP.
            BigInteger biHP = m_pUnit.pUnitInfo.biMaxHP * (int)CDefine.ToHalfAdjust(m_sSkillLevel.fAttackAngle * 100f, 0) / 10000;
            pUnit.pUnitInfo.biMaxHP = pUnit.pUnitInfo.biHP = biHP;

            

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // Fan-out angle: odd indexes face the opposite way, and each pair turns 20° more. For
            // example, i = 0,1,2,3,4 give 0°,180°,20°,200°,40°. The clone then moves 1.5 units
            // from its spawn point along that angle.
            float fValue = 0;
            if (i % 2 == 1) fValue = 180;
            if (i != 0) fValue += 20 * (i / 2);
            float fAngle = fValue * CUnit.DEG2RAD;
            Vector3 v3Position = pUnit.pMove.vPosition;
            v3Position.x = pUnit.pMove.vPosition.x - 1.5f * Mathf.Cos(fAngle);
            v3Position.z = pUnit.pMove.vPosition.z + 1.5f * Mathf.Sin(fAngle);
            pUnit.SetTargetRotation(pUnit.pMove.vPosition, v3Position);
            // The NavMesh agent is off for the 0.5 s scripted move and re-enabled as it ends, so
            // pathing doesn't fight the move.
            pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentEnable(Time.time, 0.5f, pUnit.iIndex, false));
            pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.5f, pUnit.iIndex, v3Position, true, 2f));
            pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentEnable(Time.time + 0.5f, 0, pUnit.iIndex, true));


            // Grants 0.5 s of invulnerability, but never shortens a longer one already running.
            if (pUnit.pUnitInfo.fUnBeatableTime < Time.time)
            {
                pUnit.pUnitInfo.fUnBeatableTime = Time.time + 0.5f;
            }
            pVisualManager.SetScale(pUnit.sVisualIndex, m_sSkillLevel.fEffectScale);
            pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 1f);
            m_lstUnit.Add(pUnit);

            if (pUnit.pObject3v3MarkVisual == null)
            {
                pUnit.pObject3v3MarkVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_3v3shadow", pUnit.sCharacterInfo.fShadowScale);
            }
            // The mark is tinted by whether the caster belongs to the local user, and its sprite
            // follows the caster's grade.
            UISprite pMarkSprite = (UISprite)pUnit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
            if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
            {
                pMarkSprite.color = new Color(0f, 190 / 255f, 255 / 255f, 1f);
            }
            else
            {
                pMarkSprite.color = new Color(1f, 98 / 255f, 189 / 255f, 1f);
            }

            pMarkSprite.spriteName = CDefine.GetGradeAura(m_pUnit.pCharacter.btGrade);

        }
        m_fStartTime = Time.time;
        // Uses m_lstUnit[0], so at least one clone must have been created.
        pUIManager.UpdateHPBarLabel(m_lstUnit[0], 10);
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if (m_fStartTime != 0 && m_fStartTime + m_sSkillLevel.fAttackDelay < Time.time)
        {
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // While a monster-die event trigger exists or the game mode flag is set, the cleanup
            // waits and retries on later frames.
            if (!pTriggerManager.IsExistTrigger(typeof(CTriggerMonsterDieEvent)) && !CSingleton<CClient>.Instance.pGameMode.bMonsterDieEvent)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = null;
                for (int i = 0; i < m_lstUnit.Count; i++)
                {
                    pUnit = m_lstUnit[i];
                    if (pUnit != null && pUnit.pUnitInfo != null && !pUnit.pUnitInfo.bDied)
                    {
                        // Each clone still alive is killed with no killer.
                        pUnitManager.DieProcess(null, pUnit, 0);
                    }
                }
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.UpdateHPBarLabel(m_pUnit, 0);

                OnDestroy();
            }
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null) return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        if (m_pOtherUnit == null) return;
    }

    public CUnit GetUnit(int iUnit)
    {
        // Returns null for an index at or past the end.
        if (iUnit < m_lstUnit.Count) return m_lstUnit[iUnit];
        return null;
    }

    public int GetCount()
    {
        return m_lstUnit.Count;
    }

    /// <summary>
    /// Adds to the caller's values rather than resetting them, so they must start at zero. For
    /// example, clones at 30/100 and 50/100 add 80/200. Null entries are skipped.
    /// </summary>
    public void GetHP(ref BigInteger biHP, ref BigInteger biMaxHP)
    {
        CUnit pUnit = null;
        for(int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnit = m_lstUnit[i];
            if(pUnit != null)
            {
                biHP += pUnit.pUnitInfo.biHP;
                biMaxHP += pUnit.pUnitInfo.biMaxHP;
            }
        }
    }

    public bool IsAllDie(CUnit pOther)
    {
        bool bCheck = true;
        for(int i = 0; i < m_lstUnit.Count; i++)
        {
            CUnit pUnit = m_lstUnit[i];
            // pOther is ignored whatever its flag says, so a clone that is currently dying counts
            // as dead. With no other clones, or an empty list, the result is true.
            if(pUnit != null && pUnit.iIndex != pOther.iIndex && !pUnit.pUnitInfo.bDied)
            {
                bCheck = false;
                break;
            }
        }
        return bCheck;
    }
}
