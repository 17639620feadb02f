/*
 * Ends itself on its first Update and does nothing per frame. Attack is its only effect: it pays
 * the local user stage gold for a hit unit, updates the gold counter and icon, and plays a gold
 * burst at the hit point.
 */
using UnityEngine;
using ScottGarland;

public class CPlayerSkill_Slime7_Attribute : CPlayerSkill
{
    public override void Start()
    {
    }

    public override void OnDestroy()
    {       
        CommonOnDestroy();
    }

    public override void Update()
    {
        OnDestroy();
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public void Attack(CUnit pOther, Vector3 v3Point)
    {
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // The amount depends on the skill owner and the hit unit's card info.
        BigInteger biValue = pMapManager.GetStageGold(m_pUnit, pOther.sCardInfo);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The counter animation is built from the gold read before AddGold, so it runs from the
        // old total to the new one. Reordering these lines would make it start from the
        // already-raised value.
        pUIManager.pGamePlayUI.AddEditUILabelTextNumberBigInteger("gold_game_count", 0f, 0.1f, CSingleton<CClient>.Instance.pUser.pUserInfo.biGold, CSingleton<CClient>.Instance.pUser.pUserInfo.biGold + biValue, 0, "", "");
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(biValue);
        // The running total is added separately from AddGold.
        CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalGold += biValue;

        pUIManager.pGamePlayUI.AddImpactUI("Icon_game_gold", 0f, 0.5f, true, false, false);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerAddText2DUI(Time.time, 0f, "Prefabs/Missile/Fx_gold_boom", 0, 0, pOther, CUIManager.cGameText.e_Type.effect, "", false, v3Point));
        
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null) return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        if (m_pOtherUnit == null) return;
    }
}
