using System;
using System.IO;
using System.Linq;
using ScottGarland;
using UnityEngine;
using Xunit;
using static TestSetup;

// The battle, played from the start through the host, and the rules it rests on.
public class BattleTests : IDisposable
{
	static CGameMode Mode => CSingleton<CClient>.Instance.pGameMode;
	static T M<T>(CManager.EManagerID e) where T : CManager => (T)CManager.Manager(e);
	static CMapManager Map => M<CMapManager>(CManager.EManagerID.MI_MAP_MANAGER);
	static CUnit Leader => Units.GetUserUnit();
	static CUnit[] Monsters => Units.lstUnit.Where(u => u != null && u.eUnitType == CUnit.e_UnitType.monster && !u.pUnitInfo.bDied).ToArray();
	// The play scene's own game (CGameMain made) has reached PLAYING.
	static bool Playing => GameHost.Scene == "GamePlay" && CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER) != null && State.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING;

	// A player who has come back three times (the returned save below) starts, and enters the dungeon
	// stage as a player does: the lobby's dungeon button, the zone, the stage's entrance.
	static void Dungeon()
	{
		ReturnedSave.Play();
		Assert.True(Until(() => GameHost.FindActive("Btt_dungeon") != null), GameHost.Screen());
		GameHost.Run("click Btt_dungeon");
		Assert.True(Until(() => GameHost.FindActive("Btt_dungeon_element0") != null, 60), GameHost.Screen());
		GameHost.Run("click Btt_dungeon_element0");
		Assert.True(Until(() => GameHost.FindActive("Btt_dungeon_detail_entrance0") != null, 60), GameHost.Screen());
		GameHost.Run("click Btt_dungeon_detail_entrance0");
		Assert.True(Until(() => GameHost.Scene != "GamePlay", 300), GameHost.Screen());
		Assert.True(Until(() => Playing), GameHost.Screen());
		Assert.Equal(2010, Mode.iSelectMap);
	}

	// A direct hit (the damage spreads by up to 10%, so a kill takes twice the HP).
	static BigInteger Kill(CUnit pOther) => Hit(pOther, pOther.pUnitInfo.biHP * 2);
	static BigInteger Hit(CUnit pOther, BigInteger biDamage) =>
		Units.DamageProcess(Leader, pOther, pOther.pMove.vPosition, biDamage) == CUnitManager.e_DamageResult.ok ? biDamage : 0;

	public void Dispose()
	{
		GameHost.IdleFrames = 5;
		Time.timeScale = 1f;
		StandInServers.TestClockShift = TimeSpan.Zero;
		try { Directory.Delete(GameHost.RunDir, true); } catch (IOException) { }
	}

	[Fact] // a stage is won, its result screen pays the clear gold and leads back to the main field.
	public void Stage_IsWonAndTheResultLeadsBack()
	{
		Dungeon();
		BigInteger biGold = User.biGold;
		Assert.True(Until(() => GameHost.FindActive("Btt_result_ok_result") != null, 3600), GameHost.Screen());
		Assert.True(Mode.bWin && Mode.bEnd && !Mode.bLose);
		Assert.Equal("Dungeon 1 Clear", GameHost.FindActive("txt_result_title_result").GetComponent<UILabel>().text);
		Assert.True(User.biGold >= biGold + 100);
		GameHost.Run("click Btt_result_ok_result");
		Assert.True(Until(() => GameHost.Scene != "GamePlay", 300));
		Assert.True(Until(() => Playing && Mode.iSelectMap == 1010), GameHost.Screen());
	}

	[Fact] // Rules: the stage is lost when the whole team falls; the result says so and pays nothing.
	public void Rules_StageIsLostWhenTheTeamFalls()
	{
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		BigInteger biGold = User.biGold;
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user).ToArray())
			Units.DamageProcess(Monsters[0], u, u.pMove.vPosition, u.pUnitInfo.biHP * 2);
		Assert.True(Until(() => GameHost.FindActive("Btt_result_ok_result") != null, 3600), GameHost.Screen());
		Assert.True(Mode.bLose && !Mode.bWin);
		Assert.Equal("Dungeon 1 Fail", GameHost.FindActive("txt_result_title_result").GetComponent<UILabel>().text);
		Assert.Equal(biGold, User.biGold);
	}

	[Fact] // the main field's wave spawns, and killing it moves on to the next stage.
	public void MainField_WaveKilledMovesToTheNextStage()
	{
		Play();
		Assert.True(Until(() => Monsters.Length > 0));
		int iStage = Map.GetStage();
		Assert.True(Until(() => Map.GetStage() > iStage, 3600), "stage " + Map.GetStage());
	}

	[Fact] // the roll button rolls the leader, the attack button swings it.
	public void Controls_RollAndAttackButtonsDriveTheLeader()
	{
		Dungeon();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		GameHost.Frames(120);
		Assert.Equal(CAnimatorController.e_State.Idle, Leader.GetAnimState());
		GameHost.IdleFrames = 0;
		GameHost.Run("press btt_attack1_set");
		Assert.Equal(CAnimatorController.e_State.Roll, Leader.GetAnimState());
		Assert.True(Until(() => Leader.GetAnimState() == CAnimatorController.e_State.Idle, 60));
		GameHost.Run("press Joystick_attack0");
		Assert.True(Until(() => Leader.GetAnimState().ToString().StartsWith("Attack"), 30), Leader.GetAnimState().ToString());
	}

	[Fact] // the move stick, dragged, runs the leader the way it is pushed.
	public void Controls_MoveStickRunsTheLeader()
	{
		Dungeon();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		GameHost.Frames(120);
		Vector3 v3Start = Leader.pMove.vPosition;
		GameHost.Run("press Joystick_move");
		GameHost.Run("drag Joystick_move 40 0");
		GameHost.Frames(30);
		Assert.True(Leader.pMove.vPosition.x > v3Start.x + 1f, v3Start + " -> " + Leader.pMove.vPosition);
		Assert.True(Mathf.Abs(Leader.pMove.vPosition.z - v3Start.z) < 0.5f, v3Start + " -> " + Leader.pMove.vPosition);
		GameHost.Run("release Joystick_move");
		GameHost.Frames(30);
		Vector3 v3Stop = Leader.pMove.vPosition;
		GameHost.Frames(30);
		Assert.True(Vector3.Distance(v3Stop, Leader.pMove.vPosition) < 0.01f, v3Stop + " -> " + Leader.pMove.vPosition);
	}

	[Fact] // with no input the heroes find the monsters, close in and hurt them.
	public void AutoPlay_HeroesGoForTheMonsters()
	{
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		CUnit pMonster = Monsters[0];
		BigInteger biHP = pMonster.pUnitInfo.biHP;
		Assert.True(Until(() => pMonster.pUnitInfo.biHP < biHP, 600));
		Assert.Contains(Units.lstUnit, u => u.eUnitType == CUnit.e_UnitType.user && u.pTargetUnit != null);
	}

	[Fact] // the leader's skill starts when its gauge is full, and not again while it runs.
	public void PlayerSkill_CastsWhenTheGaugeIsFull()
	{
		Dungeon();
		CPlayerInfo.cEquipSkill pSkill = Leader.pPlayerInfo.lstEquipSkill.First(s => s.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.cooltime);
		Leader.bUseAuto = false;
		pSkill.fSkillGage = pSkill.fMaxSkillGage;
		Assert.True(M<CAIManager>(CManager.EManagerID.MI_AI_MANAGER).CreatePlayerSkill(Leader, pSkill.btSlot));
		Assert.NotNull(Leader.pPlayerInfo.GetHavePlayerSkill(pSkill.iIndex));
		Assert.False(M<CAIManager>(CManager.EManagerID.MI_AI_MANAGER).CreatePlayerSkill(Leader, pSkill.btSlot));
	}

	[Fact] // the boss of the main field casts its timed skill.
	public void MonsterSkill_BossCastsItsTimedSkill()
	{
		Play();
		Assert.True(Until(() => Monsters.Any(u => u.sCardInfo.iIndex == 1003), 9000), "stage " + Map.GetStage() + " " + State.EventState + " t " + Time.time);
		CUnit pBoss = Monsters.First(u => u.sCardInfo.iIndex == 1003);
		Assert.True(Until(() => pBoss.pMonsterInfo.lstMonsterSkill.Any(s => s is CMonsterSkillWalkRunChange), 120));
	}

	[Fact] // a hit takes HP off, the last hit kills and counts the kill.
	public void Damage_HitThenKillCounts()
	{
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		CUnit pMonster = Monsters[0];
		int iKills = Map.GetKillCount(pMonster.sCardInfo.iIndex);
		BigInteger biHP = pMonster.pUnitInfo.biHP;
		Assert.Equal(1, Hit(pMonster, 1));
		Assert.True(pMonster.pUnitInfo.biHP < biHP && !pMonster.pUnitInfo.bDied);
		Kill(pMonster);
		Assert.True(pMonster.pUnitInfo.bDied);
		Assert.Equal(iKills + 1, Map.GetKillCount(pMonster.sCardInfo.iIndex));
	}

	[Fact] // the archer's arrows fly as missiles and hit.
	public void Missiles_ArcherShootsAndHits()
	{
		Dungeon();
		CMissileManager pMissiles = M<CMissileManager>(CManager.EManagerID.MI_MISSILE_MANAGER);
		Assert.True(Until(() => pMissiles.GetAllMissile().Count > 0, 600));
		Assert.True(Until(() => Units.lstUnit.Any(u => u.eUnitType == CUnit.e_UnitType.monster && u.pUnitInfo.iAttackedMissileIndex != 0), 600));
	}

	[Fact] // a timed effect (a slow) holds from its start time to its end time.
	public void Trigger_RunsBetweenItsTimes()
	{
		Dungeon();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		Assert.True(Until(() => Monsters.Length > 0));
		CUnit pMonster = Monsters[0];
		pMonster.pUnitInfo.fUnBeatableTime = Time.time + 60f;
		CTriggerManager pTriggers = M<CTriggerManager>(CManager.EManagerID.MI_TRIGGER_MANAGER);
		float fStart = Time.time;
		pTriggers.CreateTrigger(new CTriggerUnitSlow(fStart + 0.5f, 1f, pMonster.iIndex, 0.25f));
		Until(() => Time.time > fStart + 0.3f);
		Assert.NotEqual(0.25f, pMonster.GetAnimSpeed());
		Until(() => Time.time > fStart + 1f);
		Assert.Equal(0.25f, pMonster.GetAnimSpeed());
		Until(() => Time.time > fStart + 2f);
		Assert.False(pTriggers.IsExistTrigger(pMonster.iIndex, typeof(CTriggerUnitSlow)));
		Assert.NotEqual(0.25f, pMonster.GetAnimSpeed());
	}

	[Fact] // the boss's drop (drop table: a ruby, always) falls by it and the heroes pick it up.
	public void Drops_BossRubyIsPickedUp()
	{
		Dungeon();
		CItemManager pItems = M<CItemManager>(CManager.EManagerID.MI_ITEM_MANAGER);
		CUnit pBoss = Units.CreateMonster(0, 0, 1003, Map.GetFirstRegen(), Leader.pMove.vPosition + Vector3.right);
		pItems.SetDropItem(pBoss, Leader, stDropItem.e_DropCondition.die);
		Assert.True(Until(() => pItems.GetDropItem().Any(d => d.eItemType == stDropItem.e_ItemType.ruby), 60));
		CDropItem pRuby = pItems.GetDropItem().First(d => d.eItemType == stDropItem.e_ItemType.ruby);
		Assert.True(Until(() => !pItems.GetDropItem().Contains(pRuby), 600));
	}

	[Fact] // the boss's entrance holds the battle, then play goes on.
	public void Boss_EntranceThenPlay()
	{
		Play();
		Assert.True(Until(() => State.EventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR, 9000), "stage " + Map.GetStage());
		Assert.True(Until(() => Playing, 600));
		Assert.Contains(Units.lstUnit, u => u.eUnitType == CUnit.e_UnitType.monster && u.sCardInfo.iIndex == 1003);
	}

	[Fact] // Rules: with no drop event, a slain monster drops nothing.
	public void Rules_NoDropWithoutADropEvent()
	{
		// The drop event's last day (an event counts as running until a day before its end).
		StandInServers.TestClockShift = new DateTime(2999, 12, 31, 12, 0, 0) - DateTime.Now;
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		Assert.Null(((CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL)).GetCurrentDropEvent());
		CUnit pBoss = Units.CreateMonster(0, 0, 1003, Map.GetFirstRegen(), Leader.pMove.vPosition + Vector3.right);
		Kill(pBoss);
		Assert.True(Until(() => pBoss.pUnitInfo.bDied, 600));
		GameHost.Frames(60);
		Assert.Empty(M<CItemManager>(CManager.EManagerID.MI_ITEM_MANAGER).GetDropItem());
	}

	[Fact] // Rules: an invulnerable unit takes no damage; the stage is won exactly at the kill target.
	public void Rules_UnbeatableAndDestroyCondition()
	{
		Dungeon();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		Assert.True(Until(() => Monsters.Length == 3), "alive " + Monsters.Length);
		CUnit[] arrMonster = Monsters;
		arrMonster[0].pUnitInfo.fUnBeatableTime = Time.time + 10f;
		Assert.Equal(0, Hit(arrMonster[0], 5));
		arrMonster[0].pUnitInfo.fUnBeatableTime = 0f;
		Kill(arrMonster[0]);
		Kill(arrMonster[1]);
		GameHost.Frames(90);
		Assert.False(Mode.bWin);
		Kill(arrMonster[2]);
		Assert.True(Until(() => Mode.bWin, 300), "kills " + (Map.GetKillCount(1001) + Map.GetKillCount(1002)));
	}

	// The returned player (hunter rank 10: the guild opens at 3) makes a guild of their own in the lobby's guild panel.
	internal static cGuild MakeGuild()
	{
		ReturnedSave.Play();
		GameHost.Run("click Btt_guild_set");
		GameHost.Run("type input_guild_name_guild Raid" + Guid.NewGuid().ToString("N").Substring(0, 8));
		GameHost.Run("click Btt_guild_create_guild");
		Assert.True(Until(() => User.pGuild != null, 300), GameHost.Screen());
		return User.pGuild;
	}

	// Through Loading into the raid's play scene, until it plays.
	static void LoadRaid(string strScene)
	{
		Assert.True(Until(() => GameHost.Scene == "Loading", 300), GameHost.Screen());
		Assert.True(Until(() => GameHost.Scene == strScene && CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER) != null
			&& State.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING), GameHost.Screen());
	}

	[Fact] // the co-op raid from the guild panel's co-op button in its war days: the boss keeps its HP but every hit counts; the time limit ends it.
	public void GuildCoop_FromThePanel_BossKeepsItsHpHitsCountAndTimeEndsIt()
	{
		// A war day (Thursday noon of this week) on the servers' clock.
		DateTime dtNow = DateTime.Now;
		StandInServers.TestClockShift = dtNow.Date.AddDays(-(((int)dtNow.DayOfWeek + 6) % 7)).AddDays(3.5) - dtNow;
		cGuild pGuild = MakeGuild();
		GameHost.Run("click Btt_guild_coop_guild");
		Assert.True(Until(() => GameHost.FindActive("Btt_play_guild_coop_coop")?.GetComponent<UIButton>().isEnabled == true, 300), GameHost.Screen());
		GameHost.Run("click Btt_play_guild_coop_coop");
		LoadRaid("GamePlay");
		Assert.Equal(stMapInfo.e_Type.guild_coop, Map.sMapInfo.eType);
		Assert.True(Until(() => Monsters.Length > 0));
		CUnit pBoss = Monsters[0];
		BigInteger biHP = pBoss.pUnitInfo.biHP;
		BigInteger biDealt = Leader.pPlayerInfo.biTotalAttackDamage;
		Units.DamageProcess(Leader, pBoss, pBoss.pMove.vPosition, biHP * 2);
		Assert.Equal(biHP, pBoss.pUnitInfo.biHP);
		// The whole hit counts, past the boss's HP (a hit spreads by up to 10%).
		Assert.True(Leader.pPlayerInfo.biTotalAttackDamage >= biDealt + biHP * 18 / 10);
		Assert.True(Until(() => Mode.bLose, 900));
		Assert.True(Until(() => GameHost.FindActive("Btt_result_ok_result") != null, 600), GameHost.Screen());
		// The result sends the fight's damage to the guild (chat 402): the server counts it as the player's.
		long lDealt = long.Parse(Leader.pPlayerInfo.biTotalAttackDamage.ToString());
		ServerState.Guild guild = StandInServers.State.GetGuild(pGuild.lGuildSeq);
		Assert.True(Until(() => { lock (StandInServers.State.Lock) return guild.dicCoopDamage.TryGetValue(CSingleton<CClient>.Instance.pUser.lUserSeq, out long l) && l >= lDealt; }, 300));
	}

	[Fact] // the new guild raid from the guild panel's new raid button and its panels: the chosen boss comes at its full HP (new raid table) and the guild hears the raid is open; only hits on it count; at the time limit the team falls; the next entry brings the boss back with the HP it had left.
	public void NewGuildRaid_BossKeepsItsRestHpOnlyBossHitsCountAndTimeEndsIt()
	{
		MakeGuild();
		// The guild panel's new raid -> its boss list -> its boss -> the raid panel -> play.
		CUnit Go()
		{
			if (GameHost.FindActive("Btt_guild_newraid_guild") == null)
				GameHost.Run("click Btt_guild_set");
			GameHost.Run("click Btt_guild_newraid_guild");
			Assert.True(Until(() => GameHost.FindActive("Btt_boss_guild_newraid_guildnewraid") != null, 60), GameHost.Screen());
			GameHost.Frames(6);
			GameHost.Run("click Btt_boss_guild_newraid_guildnewraid");
			Assert.True(Until(() => GameHost.FindActive("Btt_select_newraid_boss0") != null, 300), GameHost.Screen());
			GameHost.Frames(6);
			GameHost.Run("click Btt_select_newraid_boss0");
			Assert.True(Until(() => GameHost.FindActive("Btt_play_guild_newraid_guildnewraid")?.GetComponent<UIButton>().isEnabled == true, 300), GameHost.Screen());
			GameHost.Run("click Btt_play_guild_newraid_guildnewraid");
			LoadRaid("GuildRaid");
			Assert.Equal(stMapInfo.e_Type.guild_newraid, Map.sMapInfo.eType);
			Assert.True(Until(() => Monsters.Length > 0));
			return Monsters[0];
		}
		CUnit pBoss = Go();
		BigInteger biFull = new BigInteger("1000000000000");
		Assert.Equal(biFull, pBoss.pUnitInfo.biHP);
		Assert.True(Until(() => !CSingleton<CGlobalUI>.Instance.bNewRaidClosed, 300));
		BigInteger biDealt = Leader.pPlayerInfo.biTotalAttackDamage;
		Assert.Equal(100, Hit(pBoss, 100));
		Assert.True(Leader.pPlayerInfo.biTotalAttackDamage >= biDealt + 100);
		Assert.True(Until(() => Mode.bLose, 900));
		Assert.True(Leader.pUnitInfo.bDied);
		Assert.True(Until(() => GameHost.FindActive("Btt_result_ok_result") != null, 600), GameHost.Screen());
		BigInteger biRest = pBoss.pUnitInfo.biHP;
		Assert.True(biRest > 0 && biRest <= biFull - 100);
		GameHost.Run("click Btt_result_ok_result");
		Assert.True(Until(() => Playing), GameHost.Screen());
		Assert.Equal(biRest, Go().pUnitInfo.biHP);
	}

	[Fact] // the fury button does nothing while the fury gauge is short; the leader's hits fill it, then a tap starts the fury.
	public void Fury_HitsFillTheGaugeThenTheButtonStartsIt()
	{
		Dungeon();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user))
			u.bUseAuto = false;
		Assert.True(Until(() => Monsters.Length > 0));
		CPlayerInfo.cEquipSkill pFury = Leader.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
		GameHost.IdleFrames = 0;
		pFury.fSkillGage = 0f;	// (the auto fight up to here may have filled it)
		GameHost.Run("press Btt_fury_all_set");
		Assert.Null(Leader.pPlayerInfo.GetHavePlayerSkill(pFury.iIndex));
		Assert.True(pFury.bReserve);	// booked: the auto fight casts it once the gauge is full
		// Each of the leader's own hits charges his 분노공격 (10) of the 100 the skill needs.
		while (pFury.fSkillGage < pFury.fMaxSkillGage)
			Hit(Monsters[0], 1);
		GameHost.Run("press Btt_fury_all_set");
		Assert.NotNull(Leader.pPlayerInfo.GetHavePlayerSkill(pFury.iIndex));
		Assert.True(pFury.fSkillGage < pFury.fMaxSkillGage);
		// It holds for its time (skill level attackDelay, 10 s), its burst (skill 57) refilling the cooltime skills after 1 s.
		GameHost.Frames(60);
		Assert.NotNull(Leader.pPlayerInfo.GetHavePlayerSkill(pFury.iIndex));
		Assert.True(Leader.pPlayerInfo.lstEquipSkill.Where(e => e.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.cooltime).All(e => e.fSkillGage >= e.fMaxSkillGage));
	}

	[Fact] // a monster the table marks clickable (클릭) gets a tap marker; a tap hits it four times, and the heroes leave it alone.
	public void TapMonster_MarkedMonsterIsHitByATapAndLeftToThePlayer()
	{
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		CUnit pEgg = Units.CreateMonster(0, 0, 1004, Map.GetFirstRegen(), Leader.pMove.vPosition + Vector3.right * 2);
		Assert.Null(GameHost.FindActive("Btt_click_monster" + Monsters.First(u => u != pEgg).iIndex));
		Assert.False(Units.AttackAble(Leader, pEgg, true, true));
		BigInteger biHP = pEgg.pUnitInfo.biHP;
		GameHost.IdleFrames = 0;
		GameHost.Run("press Btt_click_monster" + pEgg.iIndex);
		GameHost.Frames(10);
		// Four direct hits of 100 (no hit does less than 100).
		Assert.True(pEgg.pUnitInfo.biHP <= biHP - 400, biHP.ToString() + " -> " + pEgg.pUnitInfo.biHP.ToString());
	}

	[Fact] // a lost stage offers to continue; gems pay for it and the team stands again
	public void LostStage_ContinueForGemsRevivesTheTeam()
	{
		Dungeon();
		Assert.True(Until(() => Monsters.Length > 0));
		User.AddCash(20);
		int iCash = User.GetCash();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user).ToArray())
			Units.DamageProcess(Monsters[0], u, u.pMove.vPosition, u.pUnitInfo.biHP * 2);
		Assert.True(Until(() => GameHost.FindActive("Btt_popup_set_continue_reload") != null), GameHost.Screen());
		GameHost.Run("click Btt_popup_set_continue_reload");
		Assert.Equal(iCash - 10, User.GetCash());
		Assert.True(Until(() => Playing && !Leader.pUnitInfo.bDied && !Mode.bLose), GameHost.Screen());
	}

	[Fact] // a wipe on the main field sends the run two stages back, and the team stands again for it
	public void MainField_WipeGoesTwoStagesBackWithTheTeamStanding()
	{
		Play();
		Assert.True(Until(() => Monsters.Length > 0));
		int iStage = Map.GetStage();
		foreach (CUnit u in Units.lstUnit.Where(u => u.eUnitType == CUnit.e_UnitType.user).ToArray())
			Units.DamageProcess(Monsters[0], u, u.pMove.vPosition, u.pUnitInfo.biHP * 2);
		Assert.True(Until(() => Map.GetStage() == Math.Max(1, iStage - 2) && !Leader.pUnitInfo.bDied && Playing), GameHost.Screen());
		Assert.Equal(Leader.pUnitInfo.biMaxHP, Leader.pUnitInfo.biHP);
	}
}

// A player who has come back three times (the dungeon opens at the second return, the arena at the
// third), with 1000 as the best stage in the save (hunter rank 10 from the third return on: the guild,
// the time dungeon and chaos open; play would take hours there): the returns are played once, from a
// new player, through the return panel, and each test starts from a copy of that save.
static class ReturnedSave
{
	static string s_strDir;

	// The returned player starts (Title -> Play) and plays on the main field, its offline reward taken.
	public static void Play()
	{
		GameHost.Start(Copy());
		Assert.True(Until(() => Shows("Btt_play")), GameHost.Screen());
		EnterField();
		if (Shows("Btt_close_offline"))
			Click("Btt_close_offline");
	}

	static string Copy()
	{
		if (s_strDir == null)
			s_strDir = Make();
		string strCopy = Path.Combine(Path.GetTempPath(), "battletests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strCopy);
		foreach (string strFile in Directory.GetFiles(s_strDir))
			File.Copy(strFile, Path.Combine(strCopy, Path.GetFileName(strFile)));
		return strCopy;
	}

	static string Make()
	{
		Lobby();
		for (int i = 1; i <= 3; ++i)
		{
			if (i == 3)
				User.iTotalMaxStage = 1000;
			// The return opens at stage 30.
			Assert.True(Until(() => User.iNowMaxStage >= 30 && GameHost.FindActive("Btt_tears") != null, 9000), "stage " + User.iNowMaxStage);
			GameHost.Run("click Btt_tears");
			GameHost.Run("click Btt_return_return");
			Assert.True(Until(() => User.iReturnCount == i, 300), GameHost.Screen());
		}
		GameHost.Run("quit");
		return GameHost.RunDir;
	}
}
