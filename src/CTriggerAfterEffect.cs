/*
 * Drives a unit's after-image copies. Each copy is a visual with its own Animator, held in the
 * unit's lstAfterEffect. Start makes every copy visible at 0.3 alpha. After that, each time
 * m_fDelay seconds pass, Update copies the unit's animator parameters and current state into the
 * next free copy and records that state's hash. When the unit's animator is found in the recorded
 * state, the copy is frozen in place at the unit's transform, shown, and scheduled to be hidden
 * after m_fEraseTime. OnDestroy cancels those scheduled hides and hides every copy at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTriggerAfterEffect : CTrigger
{
    /// <summary>
    /// Pairs a copy's visual with its Animator. The Update code reads the same two members from the
    /// unit's lstAfterEffect entries.
    /// </summary>
    public class cAfterEffect
    {
        public CVisual      pVisual;
        public Animator     pAnim;

        public cAfterEffect(CVisual visual, Animator anim)
        {
            pVisual = visual;
            pAnim = anim;
        }
    }

    /// <summary>
    /// Number of copies counted in Start. Update and OnDestroy loop up to this count, not over the
    /// live list.
    /// </summary>
    int					m_iShadowCount;
    /// <summary>
    /// Round-robin index of the next copy to arm. It moves forward only when a copy is actually
    /// armed, and wraps back to 0.
    /// </summary>
    int                 m_iShadowNumber;
    /// <summary>
    /// Time of the last arming attempt. It starts at 0, so the first Update after Time.time exceeds
    /// m_fDelay makes an attempt.
    /// </summary>
    float               m_fTime;
    /// <summary>
    /// Time each copy was frozen and shown, indexed like lstAfterEffect. A value of 0 means the
    /// copy is free to be armed.
    /// </summary>
    List<float>         m_lstUseTime = new List<float>();
    /// <summary>
    /// State hash each copy is waiting to match. A value of 0 means no match is pending for that
    /// copy.
    /// </summary>
    List<int>           m_lstNameHash = new List<int>();
    float               m_fDelay = 0.1f;
    float               m_fEraseTime = 0.5f;

    public CTriggerAfterEffect(float fStartTime, float fDurationTime, int iIndex, float fDelay = 0.1f, float fEraseTime = 0.5f) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDelay = fDelay;
        m_fEraseTime = fEraseTime;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        if (pUnit != null)
        {
            // If the unit is missing, the count stays 0 and the loops in Update and OnDestroy do
            // nothing.
            m_iShadowCount = pUnit.lstAfterEffect.Count;

            for (int i = 0; i < pUnit.lstAfterEffect.Count; ++i)
            {
                // Both lists get one zero entry per copy, so every copy starts free with nothing
                // pending. This is also what makes the indexing in Update valid.
                m_lstUseTime.Add(0);
                m_lstNameHash.Add(0);

                pVisualManager.RendererEnable(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, true, false);
                pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, "_Color", 0.3f);
            }
        }
    }
    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        if (pUnit != null)
        {
            for (int i = 0; i < m_iShadowCount; ++i)
            {
                // Any pending hide trigger for the copy is removed first, then the copy is hidden
                // right away.
                pTriggerManager.RemoveTrigger(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, typeof(CTriggerRendererEnable));
                pVisualManager.RendererEnable(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, false, false);
            }
        }
    }

    public override void Update()
    {
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);

		if (pUnit != null)
		{
            Animator pOriginAnim = pUnit.pAnimatorController.GetAnimator();
            if (pOriginAnim == null)
                return;

            for (int i = 0; i < m_iShadowCount; ++i)
            {
                // 일정시간이 지나면 사용시간 초기화
                if (m_lstUseTime[i] != 0 && m_lstUseTime[i] + m_fEraseTime < Time.time)
                {
                    // Example: with m_fEraseTime 0.5, a copy shown at Time.time 10.0 becomes free
                    // once Time.time passes 10.5.
                    m_lstUseTime[i] = 0;
                    m_lstNameHash[i] = 0;
                }

                // 기록을하지 않았으면 뺌
                if (m_lstNameHash[i] == 0)
                    continue;

                Animator pAfterEffectAnim = pUnit.lstAfterEffect[i].pAnim;

                if (pAfterEffectAnim == null)
                    continue;

                // Only animator layer 0 is compared.
                AnimatorStateInfo originInfo = pOriginAnim.GetCurrentAnimatorStateInfo(0);
                if (originInfo.nameHash == 0)
                    continue;

                // 기본 애니메이션과 사용하려는 순간이 맞으면 그 잔상을 활성시킴
                if (originInfo.nameHash == m_lstNameHash[i])
                {
                    m_lstNameHash[i] = 0;
                    // Setting the speed to 0 freezes the copy on the pose it was playing.
                    pAfterEffectAnim.speed = 0;
                    m_lstUseTime[i] = Time.time;
                    
                    pAfterEffectAnim.gameObject.transform.position = pOriginAnim.gameObject.transform.position;
                    pAfterEffectAnim.gameObject.transform.rotation = pOriginAnim.gameObject.transform.rotation;

                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pVisualManager.RendererEnable(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, true, false);
                    // Any earlier hide trigger for this copy is removed, so only the new one, due
                    // at Time.time + m_fEraseTime, stays pending.
                    pTriggerManager.RemoveTrigger(pUnit.lstAfterEffect[i].pVisual.sVisualIndex, typeof(CTriggerRendererEnable));
                    pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + m_fEraseTime, 0, pUnit.lstAfterEffect[i].pVisual.sVisualIndex, false, ""));
                }
            }

            // 사용시간이 성공하면 다음 잔상이 사용되도록 시간을 체크
            if (m_fTime + m_fDelay < Time.time)
            {
                // m_fTime is updated even when no copy gets armed. A busy or inactive copy
                // therefore uses up this slot, and the index stays on it until the next slot.
                m_fTime = Time.time;
                AnimatorStateInfo originInfo = pOriginAnim.GetCurrentAnimatorStateInfo(0);

                // 핸들러가 아직 활성되어 있지 않을때
                if (m_iShadowNumber < m_iShadowCount)
                {
                    if (m_lstUseTime[m_iShadowNumber] == 0)
                    {
                        Animator pAnim = pUnit.lstAfterEffect[m_iShadowNumber].pAnim;
                        CVisual pVisual = pUnit.lstAfterEffect[m_iShadowNumber].pVisual;

                        if (pAnim != null && pVisual != null)
                        {
                            // A copy whose GameObject is inactive is skipped, and the index does
                            // not move past it.
                            if (pVisual.pGameObject.activeInHierarchy)
                            {
                                pAnim.SetInteger("iState", pOriginAnim.GetInteger("iState"));
                                pAnim.SetFloat("fSubState", pOriginAnim.GetFloat("fSubState"));
                                pAnim.SetFloat("fMotionIndex", pOriginAnim.GetFloat("fMotionIndex"));
                                pAnim.SetFloat("fMoveSpeed", pOriginAnim.GetFloat("fMoveSpeed"));
                                pAnim.SetFloat("fMoveX", pOriginAnim.GetFloat("fMoveX"));
                                pAnim.SetFloat("fMoveY", pOriginAnim.GetFloat("fMoveY"));
                                pAnim.SetFloat("fMoveZ", pOriginAnim.GetFloat("fMoveZ"));
                                // The copy starts playing the unit's current state at the same
                                // normalized time, so its pose matches the unit's pose.
                                pAnim.Play(originInfo.nameHash, 0, originInfo.normalizedTime);

                                m_lstNameHash[m_iShadowNumber] = originInfo.nameHash;

                                m_iShadowNumber++;
                                // Example: with 3 copies the index goes 0, 1, 2, 0.
                                if (m_iShadowCount <= m_iShadowNumber)
                                    m_iShadowNumber = 0;
                            }
                        }
                    }
                }
            }
        }
    }
}
