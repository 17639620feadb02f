/*
 * Pulls nearby drop items toward the owning unit each frame and collects them. Update scans the
 * item manager's drop list and randomly claims free items for this unit, giving each a staggered
 * start time. It then slides each claimed item toward the unit and triggers pickup once the item
 * is close enough or has been moving for over a second. The manager reference must be fetched in
 * Start before Update does anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_AutoGetItem : CPlayerSkill
{
    // 드롭 아이템 매니저
    private CItemManager            pItemManager;

    public CPlayerSkill_AutoGetItem()
    {
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override void Start()
    {
        pItemManager            = (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);
    }

    /// <summary>
    /// 소멸.
    ///  - 함수 내부에서 CSkillManager의 RemovePlayerSkill()을 호출하지 마세요
    ///   : Update() 함수 실행 중 리스트에서 요소를 제거하는것은 위험합니다.
    /// </summary>
    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    /// <summary>
    /// 최신화.
    /// </summary>
    public override void Update()
    {
        if (pItemManager == null)
            return;

        List<CDropItem> lstDropItems            = pItemManager.GetDropItem();

        if (lstDropItems == null)
            return;

        if (lstDropItems.Count == 0)
            return;

        for (int i = 0; i < lstDropItems.Count; i++)
        {
            if (!lstDropItems[i].bActive)
                continue;

            if (lstDropItems[i].bTriggerEnter)
                continue;

            if (lstDropItems[i].bMoveObject)
                continue;

            // An item is free only when it has no delay and no stored owner. Items claimed by
            // another unit skip this block and fail the owner check below.
            if ((lstDropItems[i].fTimeDelay == 0) && (lstDropItems[i].iUserIndex == 0))
            {
                bool        bAuto       = false;

                // Each check bumps iRandCount. Checks 0 through 4 succeed one time in five,
                // because Random.Range with int bounds returns 0..4. From the sixth check onward
                // the item is always claimed.
                if (lstDropItems[i].iRandCount < 5)
                {
                    if (Random.Range(0, 5) == 0)
                        bAuto           = true;
                }
                if (lstDropItems[i].iRandCount >= 5)
                {
                    bAuto               = true;
                }
                lstDropItems[i].iRandCount++;

                if (bAuto == false)
                    continue;

                // Counts eligible items that already have a start time, so items claimed in the
                // same frame queue up. With 3 such items, the new one starts 0.3 s after now.
                int         iDelayCount = 0;

                for (int j = 0; j < lstDropItems.Count; j++)
                {
                    if (!lstDropItems[j].bActive)
                        continue;

                    if (lstDropItems[j].bTriggerEnter)
                        continue;

                    if (lstDropItems[j].bMoveObject)
                        continue;

                    if (lstDropItems[j].fTimeDelay != 0f)
                    {
                        iDelayCount++;
                    }
                }

                lstDropItems[i].iUserIndex              = m_pUnit.iIndex;
                // The start time is Time.time or later, so the move branch below cannot run on the
                // claim frame; it needs fTimeDelay strictly below Time.time.
                lstDropItems[i].fTimeDelay              = Time.time + (0.1f * iDelayCount);
            }

            if (lstDropItems[i].iUserIndex == m_pUnit.iIndex)
            {
                if (lstDropItems[i].pVisual == null)
                    continue;

                if (lstDropItems[i].pVisual.pTransform == null)
                    continue;

                // Measured before this frame's move, so pickup is judged on the position from the
                // previous frame.
                float       fDistance               = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, lstDropItems[i].pVisual.pTransform.position);

                if ((lstDropItems[i].fTimeDelay != 0) && (lstDropItems[i].fTimeDelay < Time.time))
                {
                    float           fSpeed          = 5f;

                    // 환생코인은 조금 느리게~
                    if (lstDropItems[i].iItemIndex == 450001)
                    {
                        fSpeed                      = 2.5f;
                    }

                    // Slerp with a fraction of deltaTime times speed eases the item toward the
                    // unit. At 60 fps and speed 5, it closes about 8% of the gap per frame.
                    Vector3         v3Pos           = Vector3.Slerp(lstDropItems[i].pVisual.pTransform.position, m_pUnit.pVisual.pTransform.position, Time.deltaTime * fSpeed);

                    lstDropItems[i].pVisual.pTransform.position = v3Pos;

                    // Once the item has moved for over a second, the distance is forced to zero so
                    // it is collected even if it is still far away.
                    if ((Time.time - lstDropItems[i].fTimeDelay) > 1f)
                    {
                        // 그래도 거리가 멀면 강제 최신화
                        fDistance               = 0f;
                    }
                }

                // The 0.1 threshold applies to the 2D distance from CDefine.GetDistance2D.
                if (fDistance < 0.1f)
                {
                    lstDropItems[i].GetTriggerItem(m_pUnit);
                }
            }
        }
    }

    /// <summary>
    /// 탄 생성, isLocal=true 로컬에서 호출하고 생성되는 탄.
    ///  - 메인화면에서만 호출됩니다, 데미지 처리를 하지 말고 처리를 구분할 때 이 함수를 이용합니다.
    /// </summary>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    /// <summary>
    /// 공격 후처리 프로세스.
    /// </summary>
    public override void DamageAfterProcess()
    {
    }

    /// <summary>
    /// 피격 후처리 프로세스.
    /// </summary>
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }
}
