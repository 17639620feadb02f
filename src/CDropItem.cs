/*
 * Runs one dropped pickup in the game world. Each frame it may slide briefly along a ray over the
 * navigation mesh, blink before it expires, and pay out its reward when the local player's unit
 * touches it. All timing is measured against fTime. Reset, SetTargetRay and GetTriggerItem restamp
 * it, and UpdateActive and UpdateMovePosition read it. Collecting the item applies the reward for
 * eItemType, shows text, an effect and a sound, and sets bTriggerEnter. It then asks the item
 * manager to remove the drop, and a later UpdateActive releases the visuals. Managers are reached
 * through the CGamePlay singleton via Manager.
 */
using UnityEngine;
using ScottGarland;

public class CDropItem : MonoBehaviour
{
    /// <summary>
    /// Distance travelled along rayPoint; grows by 5 units per second while the item is moving.
    /// </summary>
    float fDistance = 0f;
    /// <summary>
    /// Time gathered since the last blink toggle; set back to zero on each toggle.
    /// </summary>
    float fActiveTime = 0f;
    /// <summary>
    /// Grows by 0.003 every blinking frame and shortens both blink phases, so the blinking speeds
    /// up with frame count, not with seconds.
    /// </summary>
    float fAccel = 0f;

    /// <summary>
    /// Set once the item is collected; it blocks a second pickup and makes UpdateActive release the
    /// visuals.
    /// </summary>
    public bool bTriggerEnter = false;
    public bool bMoveObject = false;
    /// <summary>
    /// Renderer state chosen by the last blink toggle.
    /// </summary>
    bool bActiveVisual = false;
    /// <summary>
    /// Seconds after fTime during which touches are ignored, so a just-launched item is not picked
    /// up on the spot.
    /// </summary>
    float fWaitTime = 0.5f;

    public Vector3 v3MovePosition = Vector3.zero;
    Ray rayPoint = new Ray();

    /// <summary>
    /// Reference timestamp for every window here: 0.5 s pickup wait, 0.2/0.4 s hop, 3 s blink
    /// start, 11 s expiry.
    /// </summary>
    public float fTime = 0f;
    public float fFeverTime = 0f;
    public float fRecoverTime = 0f;
    public BigInteger biRecoverHp;
    /// <summary>
    /// Also holds the ruby amount, and acts as the nonzero gate for etc-type items.
    /// </summary>
    public BigInteger biDropGold;
    public int iItemIndex = 0;
    public float fTimeDelay = 0f;
    public int iUserIndex = 0;
    public int iRandCount = 0;

    public bool bActive = false;
    public stDropItem.e_ItemSection eSection;
    public stDropItem.e_ItemType eItemType;

    private CVisual m_pVisual = null;
    private CVisual m_pObjectShadowVisual = null;
    public CVisual pVisual { get { return m_pVisual; } set { m_pVisual = value; } }
    public CVisual pObjectShadowVisual { get { return m_pObjectShadowVisual; } set { m_pObjectShadowVisual = value; } }

    public void OnDestroy()
    {
        
    }

    // Update is called once per frame
    public void Update()
    {
        // UpdateActive runs first, so an item that expires this frame has bActive cleared before
        // UpdateMovePosition checks it.
        UpdateActive();
        UpdateMovePosition();
    }

    private void UpdateActive()
    {
        if (!bActive)
            return;

        // GetTriggerItem sets fTime to the current time, so in that same frame the difference is
        // zero; the visuals are released on a later frame.
        if(bTriggerEnter && Time.time - fTime > 0f)
        {
            bActive = false;

            CVisualManager vmVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            vmVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
            if (pObjectShadowVisual != null)
            {
                vmVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
            }
        }
        else if (Time.time - fTime > 11)
        {
            // Uncollected items expire 11 seconds after fTime, except on map index 100, where the
            // return also skips the blink branch, so they stay fully visible.
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

            if(pMapManager.sMapInfo.iIndex == 100)
                return;

            bActive = false;

            CVisualManager vmVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            vmVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
            if (pObjectShadowVisual != null)
            {
                vmVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
            }
        }
        else if (Time.time - fTime > 3f)
        {
            // Between 3 and 11 seconds the item blinks; on map index 100 it does not.
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            if (pMapManager.sMapInfo.iIndex == 100)
                return;

            fActiveTime += Time.deltaTime;
            fAccel += 0.003f;

            // Example: on the first blinking frame fAccel is 0.003, giving an off phase of 0.097 s
            // and an on phase of 0.497 s. After about 34 frames the off phase reaches 0, and after
            // about 167 frames the on phase reaches 0, so the item toggles every frame.
            float fInActiveTime = 0.10f - fAccel;
            float fActiveVisualTime = 0.50f - fAccel;

            if (fInActiveTime < 0.0f)
                fInActiveTime = 0.0f;

            if (fActiveVisualTime < 0.0f)
                fActiveVisualTime = 0.0f;

            // visible on and off
            if ((fActiveTime < fInActiveTime && !bActiveVisual) ||
                 fActiveTime < fActiveVisualTime && bActiveVisual)
                return;

            // Each toggle starts the next phase from zero.
            fActiveTime = 0.0f;
            bActiveVisual = !bActiveVisual;

            CVisualManager vmVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            vmVisualManager.RendererEnable(pVisual.sVisualIndex, bActiveVisual, false);
        }
    }

    private void UpdateMovePosition()
    {
        // The shadow follows the visual every frame, even when the item is inactive or not moving.
        CUIManager uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

        if (pObjectShadowVisual != null && pVisual != null)
        {
            uiManager.UpdatePositionToShadow(pObjectShadowVisual, pVisual);
        }

        if (!bActive)
            return;

        if (!bMoveObject)
            return;

        // With fDistance growing at 5 units per second, the item moves about 2 units along the ray
        // in its 0.4 s hop.
        fDistance += 5f * Time.deltaTime;
        Vector3 v3MovePoint = rayPoint.GetPoint(fDistance);

        // For the first 0.2 s the item rises 6 units per second. After that it sinks at the same
        // rate but never below the sampled navmesh height; at 60 fps each frame shifts y by 0.1.
        if (Time.time - fTime > 0.2)
        {
            v3MovePoint.y = transform.position.y - (6f * Time.deltaTime);

            // CDefine.pNavMeshHit is a shared static out target; the second sample below
            // overwrites it.
            if (UnityEngine.AI.NavMesh.SamplePosition(v3MovePoint, out CDefine.pNavMeshHit, 100f, -1))
            {
                if (v3MovePoint.y < CDefine.pNavMeshHit.position.y)
                    v3MovePoint.y = CDefine.pNavMeshHit.position.y;
            }
        }
        else
        {
            v3MovePoint.y = transform.position.y + (6f * Time.deltaTime);
        }

        // x and z snap to the nearest navmesh point within 100 units while y keeps the value set
        // above; when no point is found, movement stops at once.
        if (UnityEngine.AI.NavMesh.SamplePosition(v3MovePoint, out CDefine.pNavMeshHit, 100f, -1))
        {
            v3MovePoint.x = CDefine.pNavMeshHit.position.x;
            v3MovePoint.z = CDefine.pNavMeshHit.position.z;

            transform.position = v3MovePoint;
        }
        else
        {
            bMoveObject = false;
        }

        // The hop always ends 0.4 seconds after SetTargetRay stamped fTime.
        if (Time.time - fTime > 0.4)
        {
            bMoveObject = false;
        } 
    }

    /// <summary>
    /// Counts only a touch by the body collider of a non-missile user unit whose lUserSeq matches
    /// the local client's user, after the wait time and before any earlier collection.
    /// </summary>
    void OnTriggerEnter(Collider other)
    { 
        if (other == null)
            return;

        if (Time.time - fTime < fWaitTime)
            return;

        if (bTriggerEnter)
            return;

        CCollisionProcess cpProcess = (CCollisionProcess)other.GetComponent(typeof(CCollisionProcess));
        
        if (cpProcess == null)
            return;

        if (cpProcess.COLLISION_PART != CCollisionProcess.e_CollisionPart.BODY)
            return;

        if (cpProcess.GetMissile() != null)
            return;

        CUnit unit = cpProcess.GetUnit();
        if (unit == null)
            return;
        
        if (unit.eUnitType != CUnit.e_UnitType.user)
            return;

        if(unit.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
            return;

        GetTriggerItem(unit);
    }

    /// <summary>
    /// Public, so callers can grant the item without the trigger filters. A zero-index lookup
    /// returns early, which leaves bTriggerEnter unset and the item in place.
    /// </summary>
    public void GetTriggerItem(CUnit pUnit)
    {
        CUIManager uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

        if(uiManager == null)
            return;
        
        CUserInfo uiUserInfo = pUnit.pUser.pUserInfo;
        string strMsg = string.Empty;

        switch (eItemType)
        {
            case stDropItem.e_ItemType.upgrade:
                {
                    CLanguageControl lcControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                    CMapManager mExcuter = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

                    if(mExcuter.sMapInfo.iIndex == 100)
                    {   //Gather Dungeon
                        // Map index 100 only adds to the gather count and skips the equipment
                        // upgrade used on other maps.
                        mExcuter.AddGatherCount(1, 1);

                        strMsg = lcControl.GetText(10000542);

                        // Each HUD element is switched off and then on again within this one call.
                        uiManager.pGamePlayUI.ActiveUI("txt_gold", false, false);
                        uiManager.pGamePlayUI.ActiveUI("uilabel_hp", false, false);

                        uiManager.pGamePlayUI.ActiveUI("txt_round_now", false, false);
                        uiManager.pGamePlayUI.ActiveUI("txt_round_num", false, false);

                        uiManager.pGamePlayUI.ActiveUI("time_limit1", false, false);
                        uiManager.pGamePlayUI.ActiveUI("txt_time_limit1", false, false);

                        uiManager.pGamePlayUI.ActiveUI("txt_gold", true, false);
                        uiManager.pGamePlayUI.ActiveUI("uilabel_hp", true, false);

                        uiManager.pGamePlayUI.ActiveUI("txt_round_now", true, false);
                        uiManager.pGamePlayUI.ActiveUI("txt_round_num", true, false);

                        uiManager.pGamePlayUI.ActiveUI("time_limit1", true, false);
                        uiManager.pGamePlayUI.ActiveUI("txt_time_limit1", true, false);
                    }
                    else
                    {
                        CItemControl itcItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

                        stEquipInfo stInfo = itcItemControl.GetEquipInfo(iItemIndex);
                        if (stInfo.iIndex == 0)
                            return;

                        // Example: equip index 1203 gives option 3, and character index 2 gives
                        // upgrade index (2+1)*100+3 = 303.
                        int iEquipOption = stInfo.iIndex % 100;
                        int iUpgradeIndex = (uiUserInfo.iCharacterIndex + 1) * 100 + iEquipOption;

                        // The text id is offset by iItemIndex minus 100 from a fixed base id.
                        strMsg = "+1 " + lcControl.GetText((iItemIndex - 100) + 10000045);

                        ResponseUpgradeEquip(iUpgradeIndex);
                    }
                }
                break;
            case stDropItem.e_ItemType.gold:
                {
                    CTriggerManager ctmManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                    // The gold burst effect is spawned even when biDropGold is zero.
                    ctmManager.CreateTrigger(new CTriggerAddText2DUI(Time.time, 0f, "Prefabs/Missile/Fx_gold_boom", 0, 0, pUnit, CUIManager.cGameText.e_Type.effect, string.Empty, false, transform.localPosition));

                    if(biDropGold != 0)
                    {
                        // The label animates from the old gold to the new total over 0.1 s; it
                        // reads biGold before AddGold, so this call must stay first.
                        uiManager.pGamePlayUI.AddEditUILabelTextNumberBigInteger("gold_game_count", 0f, 0.1f, uiUserInfo.biGold, uiUserInfo.biGold + biDropGold, 0.0);
                        uiUserInfo.AddGold(biDropGold);
                        // biTotalGold is raised here separately from AddGold.
                        uiUserInfo.biTotalGold += biDropGold;

                        CLanguageControl lcControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                        strMsg = "+" + lcControl.pUI.InsertAlphabet(biDropGold.ToString(), 0, false) + " " + lcControl.GetText(10006050);
                    }
                }
                break;
            case stDropItem.e_ItemType.fever:
                {
                    CTriggerManager ctmManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    // Fever lasts fFeverTime seconds for this unit's index.
                    ctmManager.CreateTrigger(new CTriggerFever(Time.time, fFeverTime, pUnit.iIndex, 0));

                    strMsg = "FEVER TIME";
                }
                break;
            case stDropItem.e_ItemType.recoverHp:
                {
                    CTriggerManager ctmManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                    // Recovery of biRecoverHp spread over fRecoverTime seconds for this unit's
                    // index.
                    ctmManager.CreateTrigger(new CTriggerRecoverHp(Time.time, fRecoverTime, pUnit.iIndex, biRecoverHp));

                    strMsg = "+" + uiManager.pGamePlayUI.InsertAlphabet(biRecoverHp.ToString(), 0, false) + " HP";
                }
                break;
            case stDropItem.e_ItemType.ruby:
                {
                    CLanguageControl lcControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                    strMsg = "+" + lcControl.pUI.InsertComma(biDropGold.ToString()) + " " + lcControl.GetText(10008566);

                    // The ruby count travels in biDropGold and is converted to int for the cash
                    // counters.
                    int iAddRuby = BigInteger.ToInt32(biDropGold);
                    uiManager.pGamePlayUI.AddEditUILabelTextNumber("ruby_game_count", 0f, 0.1f, uiUserInfo.GetCash(), uiUserInfo.GetCash() + iAddRuby, 0.0);
                    uiUserInfo.AddCash(iAddRuby);

                    uiManager.pGamePlayUI.AddImpactUI("Icon_game_ruby", 0f, 0.5f, true, false, false);

                    // Cash changes are written to file straight away.
                    CSingleton<CFileControl>.Instance.SaveFile();
                }
                break;
            case stDropItem.e_ItemType.etc:
                {
                    CLanguageControl lcControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    CItemControl itcItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

                    // The item control's own type for iItemIndex picks the branch; other types
                    // grant nothing and leave strMsg empty.
                    switch (itcItemControl.GetItemType(iItemIndex))
                    {
                        case CItem.e_Type.rune:
                            {
                                stRuneInfo stInfo = itcItemControl.GetRuneInfo(iItemIndex);
                                if (stInfo.iIndex == 0)
                                    return;

                                pUnit.pUser.pUserInfo.AddItem(stInfo.iIndex, 1);

                                if(stInfo.iCodeName != 0)
                                    strMsg = "+1 " + lcControl.GetText(stInfo.iCodeName);
                                else
                                    strMsg = "+1 " + stInfo.strName;
                            }
                            break;
                        case CItem.e_Type.material:
                            {
                                stMaterialInfo stInfo = itcItemControl.GetMaterialInfo(iItemIndex);
                                
                                if (stInfo.iIndex == 0)
                                    return;

                                pUnit.pUser.pUserInfo.AddItem(stInfo.iIndex, 1);

                                strMsg = "+1 " + lcControl.GetText(stInfo.iCodeName);
                            }
                            break;
                        case CItem.e_Type.etc:
                            {
                                // Etc items are granted only when biDropGold is nonzero; otherwise
                                // no item and no message.
                                if (biDropGold != 0)
                                {
                                    stEtcInfo stInfo = itcItemControl.GetEtcInfo(iItemIndex);
                                    if (stInfo.iIndex == 0)
                                        return;

                                    pUnit.pUser.pUserInfo.AddItem(stInfo.iIndex, 1);

                                    if (stInfo.iCodeName != 0)
                                        strMsg = "+1 " + lcControl.GetText(stInfo.iCodeName);
                                    else
                                        strMsg = "+1 " + stInfo.strName;

                                    // Picking up the active drop-event item refreshes both event
                                    // displays that are present.
                                    if(itcItemControl.GetCurrentDropEvent() != null &&
                                        itcItemControl.GetCurrentDropEvent().iItemIndex == stInfo.iIndex)
                                    {
                                        CChildUI childUi = itcItemControl.pUI.GetChildUI(CChildUI.EChildID.eventItem);

                                        if (childUi != null)
                                        {
                                            ((CChildEventItemUI)childUi).ResetDisplay();
                                        }

                                        childUi = itcItemControl.pUI.GetChildUI(CChildUI.EChildID.eventValentine);

                                        if (childUi != null)
                                        {
                                            ((CChildEventValentineUI)childUi).ResetDisplay();
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }break; 
        }

        // The pickup effect and sound run for every type that reaches here, even when strMsg stays
        // empty.
        uiManager.AddGetItemFx("Prefabs/FX/Get_item", pUnit.pVisual.pTransform.position, 1f);

        if(!string.IsNullOrEmpty(strMsg))
        {
            // Any text already shown over the unit is faded before the new message is added.
            uiManager.FadeOutDamageUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, 0f, 1f);
            uiManager.AddText2DUI("Prefabs/UI/txt_object", 0, 0, pUnit, CUIManager.cGameText.e_Type.text, strMsg);
        }

        CSoundManager smManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        smManager.Play("fx_Get_item");

        bTriggerEnter = true;
        // Restamping fTime lets UpdateActive's collected branch fire on a later frame.
        fTime = Time.time;

        CItemManager imItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);
        imItemManager.RemoveDropItem(this);
    }

    private void ResponseUpgradeEquip(int iItemIndex)
    {
        // Marks the upgrade on the local client's user and recomputes stat points before the HP
        // label is refreshed.
        CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemUpgrade(iItemIndex, false);
        CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(true, true);

        CUnitManager umManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUIManager uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CUnit uUnit = umManager.GetUserUnit();

        uiManager.UpdateHPBarLabel(uUnit, 0);

        int iTotalDamage = 0;
        CCharacter cCharacter = null;
        CCharacter.cItemUpgrade ciuUpgrade = null;

        // Sums sUpgrade over every non-null upgrade entry of every non-null character into
        // iTotalDamage.
        for(int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; ++i)
        {
            cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[i];

            if (cCharacter == null)
                continue;

            for(int j = 0; j < cCharacter.lstItemUpgrade.Count; ++j)
            {
                ciuUpgrade = cCharacter.lstItemUpgrade[j];

                if (ciuUpgrade == null)
                    continue;
                
                iTotalDamage += ciuUpgrade.sUpgrade;
            }
        }

        // The upgrade result is written to file at the end.
        CSingleton<CFileControl>.Instance.SaveFile();
    }

    private CManager Manager(CManager.EManagerID eManagerID)
    {
        // Returns null when no CGamePlay instance exists; only GetTriggerItem checks for a null UI
        // manager.
        if (CSingletonMono<CGamePlay>.Instance == null)
            return null;

        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    public void Clear()
    {
        // Deactivates the item and releases its visuals without touching timers or flags.
        bActive = false;

        CVisualManager vmVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        vmVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
        if (pObjectShadowVisual != null)
        {
            vmVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
        }
    }

    public void Reset()
    {
        // Timers and flags start over from now; bActive stays false until a caller sets it, so
        // nothing updates before that.
        fTime = Time.time;
        fActiveTime = 0f;
        fDistance = 0f;
        fAccel = 0f;
        fTimeDelay = 0f;
        iUserIndex = 0;
        iRandCount = 0;

        bActive = false;
        bTriggerEnter = false;
        bMoveObject = false;
        bActiveVisual = false;
    }

    public void SetTargetRay()
    {
        // The item moves away from v3MovePosition. If the two positions match, the direction is
        // zero and GetPoint keeps returning the start point.
        Vector3 v3Target = (transform.position - v3MovePosition).normalized;

        rayPoint = new Ray(transform.position, v3Target);

        bMoveObject = true;

        // Restarts fTime so the hop, the pickup wait, the blinking and the expiry all count from
        // launch.
        fTime = Time.time;
    }
}
