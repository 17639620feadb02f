/*
 * Creates a fixed number of shadow, hit, coin, damage-text, HP-bar and status-text instances in
 * one pass, all at one far-away point, and loads one shader. The method gets the UI and visual
 * managers from the base class's Manager lookup, then repeats each call with identical arguments,
 * so the number of lines for a prefab is the number of requests made for it. Nothing is stored or
 * returned here; whatever the calls create is held by the two managers and by ResourceSwitcher.
 */
using UnityEngine;
using System.Xml.Serialization;
using ScottGarland;


public partial class CUnitManager : CManager
{
	/// <summary>
	/// Takes no input and returns nothing, so its only effects come from the calls below. It must
	/// run after Manager can return both managers; if either lookup gives null, the first use of
	/// that variable throws NullReferenceException.
	/// </summary>
	public void lackProcess()
	{
		Vector3 pos=Vector3.zero;
		// Sets pos to (-1000, -1000, -1000), replacing the zero vector from the line above. Every
		// spawn call below passes this same point.
		pos.x=pos.y=pos.z=-1000;

		// These are explicit casts, so if the object registered under an ID is not of the named
		// class, an InvalidCastException stops the method before any request is made.
		CUIManager uIManager=(CUIManager)Manager ( EManagerID.MI_UI_MANAGER );
		// This looks up MI_START_INIT and casts the result to CVisualManager, so that ID has to
		// map to a CVisualManager object.
		CVisualManager visual=(CVisualManager)Manager ( EManagerID.MI_START_INIT );

		// Fifteen identical preload requests for the shadow prefab. Each passes
		// uIManager.goDynamicShadow as its second argument and false for both flags.
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);
		visual.PreLoadVisual("Prefabs/FX/FX_blackshadow",uIManager.goDynamicShadow,false,false);

		// Ten FX_Raise requests. Unlike the hit effects further down, these pass true as the last
		// flag.
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);
		uIManager.AddDamageFX ("Prefabs/FX/FX_Raise",pos,0,0,false,true);

		// Eight ShootEffect calls, each given only the far point.
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);
		uIManager.ShootEffect(pos);

		// Ten normal hit effects followed by a single critical one, all with both trailing flags
		// false.
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_normal_001",pos,0,0,false,false);
		uIManager.AddDamageFX ("Prefabs/FX/Hit_critical_001",pos,0,0,false,false);

		// Only one coin effect is requested.
		uIManager.AddDamageFX ("Prefabs/FX/obj_Coin_02",pos,0,0,false,false);

		// Twelve damage-text requests: ten normal, one critical_super and one dot. All of them
		// pass null as the second argument, zero, the damage type, false and true.
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_normal",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_critical_super",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);
		uIManager.AddDamage2DUI ("Prefabs/UI/play_damage_dot",null,pos,0,CUIManager.cGameText.e_Type.damage,false,true);

		// Five monster HP bars and two user HP bars. Each passes zeros, a null target, the hpbar
		// type and the "game_over" string.
		uIManager.AddText2DUI("Prefabs/UI/play_monsterHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_monsterHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_monsterHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_monsterHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_monsterHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_userHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);
		uIManager.AddText2DUI("Prefabs/UI/play_userHP",0,0,null,CUIManager.cGameText.e_Type.hpbar,"game_over",true);

		// Five 3D texts reading "Slow" in cyan, all at the far point.
		uIManager.Add3DText ("Prefabs/UI/UISprite_txt_set",pos,"Slow",Color.cyan,false);
		uIManager.Add3DText ("Prefabs/UI/UISprite_txt_set",pos,"Slow",Color.cyan,false);
		uIManager.Add3DText ("Prefabs/UI/UISprite_txt_set",pos,"Slow",Color.cyan,false);
		uIManager.Add3DText ("Prefabs/UI/UISprite_txt_set",pos,"Slow",Color.cyan,false);
		uIManager.Add3DText ("Prefabs/UI/UISprite_txt_set",pos,"Slow",Color.cyan,false);

		// This is the only in-game UI request: Fx_blood on dynamicUIPanel, with the Loop tween
		// style.
		uIManager.Add2DInGameUI ("dynamicUIPanel","Prefabs/UI/Fx_blood",UITweener.Style.Loop,0,true);

		// The return value is discarded, so this line exists only for the effect of loading a
		// Shader from that path.
		ResourceSwitcher.Load("FB/CharacterCutOff",typeof(Shader));
	}
}
