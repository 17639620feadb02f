/*
 * Holds one monster's runtime data: card, regen points and move state, AI timers, and the skills
 * running on it. SetMoveAI takes the regen list and picks the move AI from its first entry.
 * lstMonsterSkill is the shared list of running CMonsterSkill objects. The lookup and exists
 * checks pass over entries marked bDestroyed. Every removal path takes matching entries out of the
 * list first and only then calls OnDestroy on them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 정보: a monster's card, regen point and move AI, its running skills and the timers the
/// AI manager counts with.
/// </summary>
public class CMonsterInfo : CUnitInfo
{
    public enum e_WalkState
    {
        walk = 0,
        run,
        swim,
        fly,
    }

    public enum e_AttackTarget
    {
        player = 0,
        Object,
        anything,
    }

    /// <summary>
    /// The motion a skill scales, with the speed it plays at.
    /// </summary>
    public class stAddSkillMotionSpeed
    {
        public bool bProcess;
        public CAnimatorController.e_State eState;
        public float fSubState;
        public float fSpeed;

        public void Clear()
        {
            bProcess = false;
            eState = CAnimatorController.e_State.None;
            fSubState = 0f;
            fSpeed = 0f;
        }
    }

    public stCardInfo sCardInfo;
    public string strGroup;
    public string strRegenIndex;

    // 이동
    public List<stMapRegen> lstMapRegen = new List<stMapRegen>();
    public stMapRegen.e_MoveAI eMoveAI;
    public e_WalkState eWalkState;
    public e_AttackTarget eAttackTarget;
    public float fSpeedMS;
    public float fRunSpeedMS;
    public float fAddedSpeed;
    public float fAddedRunSpeed;
    public float fSwimHeight;
    public bool bCreatePosition;
    public Vector3 v3CreatePosition;
    public Vector3 v3CreateRotation;
    public Vector3 v3AttackDirection;
    public bool bPullPosition;
    public int iFollowTargetIndex;

    // AI 타이머
    public float fDoAICheckTime;
    public float fDoAttackTime;
    public float fDoFollowTime;
    public float fDoPathActionTime;
    public float fDoPathactionAICheckTime;
    public float fDoReTargetTime;

    // 스킬
    public List<CMonsterSkill> lstMonsterSkill = new List<CMonsterSkill>();
    public List<int> lstMonsterSkillBackup = new List<int>();
    public List<int> lstReserveMonsterSkill = new List<int>();
    public List<bool> lstDoHPSkill = new List<bool>();
    public List<int> lstAddedPassiveIndex = new List<int>();
    public List<float> lstAddedPassiveTime = new List<float>();
    public List<int> lstRemovedPassiveIndex = new List<int>();
    public List<float> lstRemovedPassiveTime = new List<float>();
    public stAddSkillMotionSpeed sAddSkillMotionSpeed = new stAddSkillMotionSpeed();
    public int iDoSkillPage;
    public bool[] arrbHitted = new bool[3];
    public int[] arriHittedCount = new int[3];
    public bool bSelfDestruct;
    public bool bSelfDestructCount;
    public bool bWeakMode;

    /// <summary>
    /// Takes the regen points the monster moves between; the first one's move AI drives it.
    /// </summary>
    public void SetMoveAI(List<stMapRegen> lstRegen)
    {
        // A null argument becomes an empty list, so lstMapRegen is never null after this call; a
        // non-null list is kept by reference, so later changes the caller makes to it show here.
        lstMapRegen = lstRegen ?? new List<stMapRegen>();
        // With no regen entries the move AI falls back to none; otherwise only entry 0 decides it.
        eMoveAI = lstMapRegen.Count > 0 ? lstMapRegen[0].eMoveAI : stMapRegen.e_MoveAI.none;
    }

    public CMonsterSkill GetHaveMonsterSkill(stMonsterSkill.e_Type eType)
    {
        for (int i = 0; i < lstMonsterSkill.Count; ++i)
        {
            // Returns the first live skill of that type in list order, skipping destroyed ones, so
            // with two of one type the earlier one wins; null when none is live.
            if (lstMonsterSkill[i].bDestroyed == false && lstMonsterSkill[i].sMonsterSkill.eType == eType)
                return lstMonsterSkill[i];
        }
        return null;
    }

    /// <summary>
    /// Ends and removes every running skill of the given skill index.
    /// </summary>
    public void RemoveMonsterSkill(int iIndex)
    {
        // Walks backwards so removing entry i doesn't shift the entries still to be visited;
        // unlike the lookups, this also removes entries already marked bDestroyed.
        for (int i = lstMonsterSkill.Count - 1; i >= 0; --i)
        {
            // If the list has become shorter than the loop expects, indices past its end are
            // skipped instead of being read out of range.
            if (i >= lstMonsterSkill.Count) continue;
            CMonsterSkill pSkill = lstMonsterSkill[i];
            if (pSkill.iIndex != iIndex) continue;
            // The skill leaves the list before OnDestroy runs, so it is already gone from
            // lstMonsterSkill during its own teardown.
            lstMonsterSkill.Remove(pSkill);
            pSkill.OnDestroy();
        }
    }

    /// <summary>
    /// Ends and removes every running skill of the given kind.
    /// </summary>
    public void RemoveMonsterSkill(stMonsterSkill.e_Type eType)
    {
        for (int i = lstMonsterSkill.Count - 1; i >= 0; --i)
        {
            if (i >= lstMonsterSkill.Count) continue;
            CMonsterSkill pSkill = lstMonsterSkill[i];
            if (pSkill.sMonsterSkill.eType != eType) continue;
            lstMonsterSkill.Remove(pSkill);
            pSkill.OnDestroy();
        }
    }

    public void ClearMonsterSkill()
    {
        // Works on a copy and empties the list first, so every skill's OnDestroy runs with
        // lstMonsterSkill already empty and the loop is not affected by anything that changes the
        // list meanwhile.
        List<CMonsterSkill> lstSkill = new List<CMonsterSkill>(lstMonsterSkill);
        lstMonsterSkill.Clear();
        for (int i = 0; i < lstSkill.Count; ++i)
            lstSkill[i].OnDestroy();
    }

    public bool ExistsDontMoveSkill()
    {
        for (int i = 0; i < lstMonsterSkill.Count; ++i)
        {
            // True as soon as one live skill passes IsDontMoveSkill for its type and bKeep flag;
            // destroyed skills don't count.
            if (lstMonsterSkill[i].bDestroyed == false
                && stMonsterSkill.IsDontMoveSkill(lstMonsterSkill[i].sMonsterSkill.eType, lstMonsterSkill[i].sMonsterSkill.bKeep))
                return true;
        }
        return false;
    }

    public bool ExistsDontMoveSkill2()
    {
        for (int i = 0; i < lstMonsterSkill.Count; ++i)
        {
            // Same scan as ExistsDontMoveSkill, but with the IsDontMoveSkill2 check.
            if (lstMonsterSkill[i].bDestroyed == false
                && stMonsterSkill.IsDontMoveSkill2(lstMonsterSkill[i].sMonsterSkill.eType, lstMonsterSkill[i].sMonsterSkill.bKeep))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Ends and removes the running skills that hold the monster in place.
    /// </summary>
    public void ClearDontMoveSkill()
    {
        for (int i = lstMonsterSkill.Count - 1; i >= 0; --i)
        {
            if (i >= lstMonsterSkill.Count) continue;
            CMonsterSkill pSkill = lstMonsterSkill[i];
            stMonsterSkill sSkill = pSkill.sMonsterSkill;
            // A skill that passes either check is removed, so this clears what both exists checks
            // look for, destroyed entries included.
            if (stMonsterSkill.IsDontMoveSkill(sSkill.eType, sSkill.bKeep) || stMonsterSkill.IsDontMoveSkill2(sSkill.eType, sSkill.bKeep))
            {
                lstMonsterSkill.Remove(pSkill);
                pSkill.OnDestroy();
            }
        }
    }
}
