using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class Scratch4
{
	readonly ITestOutputHelper o; public Scratch4(ITestOutputHelper o) { this.o = o; }
	[Fact] public void S()
	{
		var t = new BattleTests();
		typeof(BattleTests).GetMethod("Play", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static).Invoke(null, null);
		typeof(BattleTests).GetMethod("Enter", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static).Invoke(null, new object[]{2010});
		var Units = (CUnitManager)CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		var users = Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user).ToList();
		o.WriteLine("users " + string.Join(",", users.Select(u => u.iIndex + ":" + u.sCharacterInfo.eCharacter + " auto " + u.bUseAuto + " atk " + u.pUnitInfo.biAttack + " hp " + u.pUnitInfo.biMaxHP + " sr " + u.pPlayerInfo.fSearchRange + " ar " + u.pPlayerInfo.fAutoRange)));
		var team = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
		o.WriteLine("team " + string.Join(",", team.dicTeamCharacter.Keys.Select(k => k + "->" + team.GetUnitIndex(k))));
		foreach (var u in users) u.bUseAuto = false;
		GameHost.Frames(60);
		var lead = Units.GetUserUnit(); o.WriteLine("leader " + lead.iIndex + " at " + lead.pMove.vPosition);
		byte other = team.dicTeamCharacter.Keys.First(k => team.GetUnitIndex(k) != lead.iIndex);
		o.WriteLine("t1 active " + (GameHost.FindActive("Btt_team_1") != null));
		o.WriteLine(GameHost.Run("click Btt_team_0"));
		o.WriteLine("t1 active " + (GameHost.FindActive("Btt_team_1") != null));
		GameHost.Frames(10);
		o.WriteLine(GameHost.Run("click Btt_team_1"));
		o.WriteLine("leader now " + Units.GetUserUnit().iIndex + " t1 active " + (GameHost.FindActive("Btt_team_1") != null));
		var lead2 = Units.GetUserUnit(); var p0 = lead2.pMove.vPosition; var pOld = lead.pMove.vPosition;
		GameHost.Run("press Joystick_move");
		GameHost.FindActive("Joystick_move").GetComponent<UIJoystick>().position = new Vector2(0f, 1f);
		GameHost.Frames(10); o.WriteLine("state " + lead2.GetAnimState() + " speed " + lead2.pMove.fSpeed);
		GameHost.Frames(20);
		o.WriteLine("new leader " + p0 + " -> " + lead2.pMove.vPosition + " old " + pOld + " -> " + lead.pMove.vPosition + " rot " + lead2.pVisual.pTransform.rotation.eulerAngles);
		GameHost.Run("release Joystick_move");
		var mon = Units.lstUnit.First(u => u.eUnitType == CUnit.e_UnitType.monster && !u.pUnitInfo.bDied);
		CGamePlayUI.Instance.CreateTouchUI(mon.iIndex);
		var hp = mon.pUnitInfo.biHP;
		o.WriteLine(GameHost.Run("press Btt_click_monster" + mon.iIndex));
		GameHost.Frames(10);
		o.WriteLine("monster hp " + hp + " -> " + mon.pUnitInfo.biHP);
	}
}
