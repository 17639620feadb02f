/*
 * Spawns a pickup item when the trigger starts. It builds the item's model visual and places it at
 * a monster or at an offset on the NavMesh. It then fills the CDropItem component with heal,
 * fever, gold and move-target values and hands the item to the item manager. All the work happens
 * in Start; Update and OnDestroy do nothing.
 */
using UnityEngine;
using UnityEngine.AI;
using ScottGarland;

public class CTriggerCreateDropItem : CTrigger
{
    /// <summary>
    /// Index of the source monster; 0 means no monster, and the item is placed at m_v3localPosition
    /// alone.
    /// </summary>
    int m_iMonsterIndex;
    Vector3 m_v3localPosition;
    Vector3 m_v3MovePosition;
    stDropItem m_sDropItem;
    GameObject m_goModelPlayer;
    /// <summary>
    /// Gold carried by the item; 0 or less makes Start roll a random amount from the current map's
    /// reward range.
    /// </summary>
    BigInteger m_biGold = 0;

    public CTriggerCreateDropItem(float fStartTime, float fDurationTime, int iMonsterIndex, Vector3 v3localPosition, Vector3 v3MovePosition, stDropItem sDropItem, BigInteger biGold, GameObject goModelPlayer = null) : base(fStartTime, fDurationTime)
    {
        m_iMonsterIndex = iMonsterIndex;
        m_v3localPosition = v3localPosition;
        m_v3MovePosition = v3MovePosition;
        m_sDropItem = sDropItem;
        m_biGold = biGold;
        m_goModelPlayer = goModelPlayer;
    }

    public override void Start()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        CVisual pVisual = pVisualManager.AddNotUseVisual(m_sDropItem.strModel, true);
        pVisualManager.SetScale(pVisual.sVisualIndex, m_sDropItem.fModelSize);
        pVisual.pTransform.parent = m_goModelPlayer.transform;

        bool bSetPos = false;
        // With a live monster that has a transform, the item starts at the monster's local
        // position plus the offset; in every other case bSetPos stays false and the fallback below
        // runs.
        if (m_iMonsterIndex != 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.GetUnit(m_iMonsterIndex, false);

            if (pUnit != null)
            {
                if (pUnit.pVisual != null && pUnit.pVisual.pTransform != null)
                {
                    bSetPos = true;

                    //NavMesh데이터 체크
                    Vector3 v3Orign = pUnit.pVisual.pTransform.localPosition + m_v3localPosition;
                    // CDefine.pNavMeshHit is a shared static that each NavMesh sample in this
                    // method overwrites. Here the whole point is snapped to the nearest NavMesh
                    // spot within 100 units.
                    if (NavMesh.SamplePosition(v3Orign, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas))
                    {
                        v3Orign = CDefine.pNavMeshHit.position;
                        v3Orign.y = CDefine.pNavMeshHit.position.y;
                    }

                    pVisualManager.SetLocalPosition(pVisual.sVisualIndex, v3Orign);
                }
            }
        }

        if (!bSetPos)
        {
            Vector3 v3Orign = m_v3localPosition;
            // Only the height is taken from the NavMesh here; x and z keep the raw offset.
            if (NavMesh.SamplePosition(v3Orign, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas))
            {
                v3Orign.y = CDefine.pNavMeshHit.position.y;
            }

            pVisualManager.SetLocalPosition(pVisual.sVisualIndex, v3Orign);
        }

        CDropItem pDropItem = pVisual.pGameObject.GetComponent<CDropItem>();
        pDropItem.pVisual = pVisual;

        // Item index 450001 gets no shadow; every other item gets one sized by fShadowSize at full
        // alpha.
        if (m_sDropItem.iItemIndex != 450001)
        {
            pDropItem.pObjectShadowVisual = pUIManager.CreateAttachShadow(null, null, "Prefabs/FX/FX_blackshadow", m_sDropItem.fShadowSize);

            UISprite pShadowSprite = (UISprite)pDropItem.pObjectShadowVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
            pShadowSprite.alpha = 1f;
        }

        // Reset runs before the fields below are assigned, so the values set here are the ones the
        // item is activated with.
        pDropItem.Reset();

        // As with the fallback position, only y of the move target is snapped; x and z stay as
        // given.
        if (NavMesh.SamplePosition(m_v3MovePosition, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas))
        {
            m_v3MovePosition.y = CDefine.pNavMeshHit.position.y;
        }

        BigInteger biMaxHp = CSingleton<CClient>.Instance.pUser.pUserInfo.pMainCharacter.pPlayerInfo.biMaxHP;
        pDropItem.fTime = Time.time;
        pDropItem.v3MovePosition = m_v3MovePosition;
        pDropItem.eSection = stDropItem.e_ItemSection.dropitem;
        pDropItem.eItemType = m_sDropItem.eType;
        pDropItem.fFeverTime = m_sDropItem.fFeverTime;
        // Heal is a whole percent of the main character's max HP, rounded to 0.01 percent. For example,
        // fRecoverHp 5 (5 percent) times 100 gives 500, and max HP 20000 heals 20000
        // * 500 / 10000 = 1000.
        pDropItem.biRecoverHp = biMaxHp * (int)CDefine.ToHalfAdjust(m_sDropItem.fRecoverHp * 100, 0) / 10000;
        pDropItem.iItemIndex = m_sDropItem.iItemIndex;
        pDropItem.fRecoverTime = m_sDropItem.fRecoverTime;

        if (m_biGold > 0)
        {
            pDropItem.biDropGold = m_biGold;
        }
        else
        {
            CMapControl pControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

            stMapInfo pMapInfo = pControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

            // The int overload of Random.Range excludes its upper bound, so the +1 makes the
            // maximum reachable: min 100 and max 200 give 100 to 200 inclusive.
            pDropItem.biDropGold = UnityEngine.Random.Range(pMapInfo.iRewardGoldMin, pMapInfo.iRewardGoldMax + 1);
        }

        // The item is marked active and registered only after every field above is set.
        pDropItem.SetTargetRay();

        pDropItem.bActive = true;

        CItemManager pItemManager = (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);
        pItemManager.AddDropItem(pDropItem);
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}
