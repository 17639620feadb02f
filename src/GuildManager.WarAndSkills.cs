/*
 * Client-side handling of guild war rosters, guild war rewards, guild skills and scheduled guild
 * skill activation, written as part of GuildManager. Each Request method posts a WWWForm with a
 * "cmd" field to CDefine.ACCOUNT_URL through a CWebManager.Send coroutine. The matching Response
 * callback walks the SimpleJSON reply as rows node[i][j], usually switching on "strSection", and
 * writes into the signed-in user's cGuild objects before refreshing the open child UI.
 * ResponseWarCharacter fills rosters for the members in m_lstUserSeq and, for the local player,
 * calls CalcGuildWarTeamPower, which posts a team update only when the recomputed power differs.
 * Fields shared across calls are m_pEnemyFriend, m_bInitReservePair and
 * m_lstSendGuildSkillReserve.
 */
using UnityEngine;
using ScottGarland;
using System;
using Ionic.Zlib;
using ChatServer;

public partial class GuildManager : MonoBehaviour
{
	/// <summary>
	/// Applies a roster reply in two passes. The first pass reads rows: "TEAM" rows set a member's
	/// arena rank, formation, power and five slot indices, and "GRADE" rows set one character's
	/// detailed stats. The second pass gives fallback data to each member in m_lstUserSeq whose
	/// power is still zero. The method then refreshes the guild war view and issues the next roster
	/// request.
	/// </summary>
	private void ResponseWarCharacter(string data)
	{
		// childUI is fetched once here; it gates the popup close and is reused at the end for
		// ResetDisplay.
		CChildUI childUI = null;
		if (m_CUI != null)
		{
			childUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
		}

		if (childUI != null)
		{
			m_CUI.EH_btn_popup_empty();
		}

		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		cGuild.cGWar pGWar = guild.pGWar;
		if (pGWar == null)
		{
			return;
		}

		// int.Parse, byte.Parse and the BigInteger constructor are applied to every field without
		// TryParse. A malformed value throws out of the method, which skips the UI refresh and the
		// follow-up request.
		var node = SimpleJSON.JSON.Parse(data);

		for (int i = 0; i < node.Count; ++i)
		{
			for (int j = 0; j < node[i].Count; ++j)
			{
				switch ((string)node[i][j]["strSection"])
				{
				case "TEAM":
					{
						long lGuildSeq = long.Parse((string)node[i][j]["lGuildSeq"]);
						long lUserSeq = long.Parse((string)node[i][j]["lUserSeq"]);

						// teamGuild starts as the player's own guild. It switches to an opposing
						// guild only when the row's lGuildSeq differs and GetTeamGWar returns a
						// team with a non-null pGuild; otherwise the member is looked up in the
						// own guild.
						cGuild teamGuild = guild;
						if (guild.lGuildSeq != lGuildSeq)
						{
							cGuild.cTeamGWar pTeam = pGWar.GetTeamGWar(lGuildSeq, lUserSeq);
							if (pTeam != null)
							{
								if (pTeam.pGuild != null)
								{
									teamGuild = pTeam.pGuild;
								}
							}
						}

						// Rows with lUserSeq of zero or below are ignored.
						if (lUserSeq > 0L)
						{
							if (teamGuild != null)
							{
								cFriend pFriend = teamGuild.GetFriend(lUserSeq);
								if (pFriend != null)
								{
									// The parsed bytes are cast straight to e_ArenaRank and
									// e_TeamFormation with no range check.
									pFriend.pWar.eArenaRank = (e_ArenaRank)byte.Parse((string)node[i][j]["btArenaRank"]);
									pFriend.pWar.eTeamFormation = (e_TeamFormation)byte.Parse((string)node[i][j]["btTeamFormation"]);
									pFriend.pWar.biTeamPower = new BigInteger((string)node[i][j]["biTeamPower"]);

									int iCharacterIndexInfo1 = int.Parse((string)node[i][j]["btSlot1"]);
									int iCharacterIndexInfo2 = int.Parse((string)node[i][j]["btSlot2"]);
									int iCharacterIndexInfo3 = int.Parse((string)node[i][j]["btSlot3"]);
									int iCharacterIndexInfo4 = int.Parse((string)node[i][j]["btSlot4"]);
									int iCharacterIndexInfo5 = int.Parse((string)node[i][j]["btSlot5"]);

									// All five raw slot values go into the roster, including 99.
									// The local cTeamInfo below skips 99, so the two structures
									// differ on empty slots.
									pFriend.pWar.AddCharacter(0, iCharacterIndexInfo1);
									pFriend.pWar.AddCharacter(1, iCharacterIndexInfo2);
									pFriend.pWar.AddCharacter(2, iCharacterIndexInfo3);
									pFriend.pWar.AddCharacter(3, iCharacterIndexInfo4);
									pFriend.pWar.AddCharacter(4, iCharacterIndexInfo5);

									// For the local player, the guild_war cTeamInfo is rebuilt
									// from the same slots so it matches the roster.
									// CalcGuildWarTeamPower then compares powers and may post an
									// update.
									if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
									{
										cTeamInfo pTeam = user.GetTeam(e_TeamType.guild_war);
										pTeam.Reset();

										pTeam.eTeamFormation = pFriend.pWar.eTeamFormation;

										// A slot value of 99 is not added, so that slot stays
										// empty after Reset.
										if (iCharacterIndexInfo1 != 99)
										{
											pTeam.AddTeamCharacter(new cTeamCharacter(0, iCharacterIndexInfo1, 0));
										}
										if (iCharacterIndexInfo2 != 99)
										{
											pTeam.AddTeamCharacter(new cTeamCharacter(1, iCharacterIndexInfo2, 0));
										}
										if (iCharacterIndexInfo3 != 99)
										{
											pTeam.AddTeamCharacter(new cTeamCharacter(2, iCharacterIndexInfo3, 0));
										}
										if (iCharacterIndexInfo4 != 99)
										{
											pTeam.AddTeamCharacter(new cTeamCharacter(3, iCharacterIndexInfo4, 0));
										}
										if (iCharacterIndexInfo5 != 99)
										{
											pTeam.AddTeamCharacter(new cTeamCharacter(4, iCharacterIndexInfo5, 0));
										}

										CalcGuildWarTeamPower();
									}
								}
							}
						}
					}
					break;

				// A GRADE row only updates an existing roster entry. If GetCharacter finds no
				// entry for iCharacterIndex, the row is dropped, so TEAM rows must fill the roster
				// first for GRADE data to land.
				case "GRADE":
					{
						long lGuildSeq = long.Parse((string)node[i][j]["lGuildSeq"]);
						long lUserSeq = long.Parse((string)node[i][j]["lUserSeq"]);

						cGuild teamGuild = guild;
						if (guild.lGuildSeq != lGuildSeq)
						{
							cGuild.cTeamGWar pTeam = pGWar.GetTeamGWar(lGuildSeq, lUserSeq);
							if (pTeam != null)
							{
								if (pTeam.pGuild != null)
								{
									teamGuild = pTeam.pGuild;
								}
							}
						}

						if (lUserSeq > 0L)
						{
							if (teamGuild != null)
							{
								cFriend pFriend = teamGuild.GetFriend(lUserSeq);
								if (pFriend != null)
								{
									var iCharacterIndexInfo = int.Parse((string)node[i][j]["iCharacterIndex"]);

									cPVPChar pInfo = pFriend.pWar.GetCharacter(iCharacterIndexInfo);
									if (pInfo != null)
									{
										pInfo.iSkinIndex = int.Parse((string)node[i][j]["iSkinIndex"]);
										pInfo.btGrade = byte.Parse((string)node[i][j]["btGrade"]);
										pInfo.btMastery = byte.Parse((string)node[i][j]["btMastery"]);
										pInfo.btMasterRank = byte.Parse((string)node[i][j]["btMasterRank"]);

										pInfo.biAttack = new BigInteger((string)node[i][j]["biAttack"]);
										pInfo.biDefence = new BigInteger((string)node[i][j]["biDefence"]);
										pInfo.biMaxHP = new BigInteger((string)node[i][j]["biMaxHP"]);

										pInfo.iCriticalPercent = int.Parse((string)node[i][j]["iCriticalPercent"]);
										pInfo.iCriticalAttack = int.Parse((string)node[i][j]["iCriticalAttack"]);
										pInfo.iAttackSpeed = int.Parse((string)node[i][j]["iAttackSpeed"]);
										pInfo.iMoveSpeed = int.Parse((string)node[i][j]["iMoveSpeed"]);
										pInfo.iDefencePenetrate = int.Parse((string)node[i][j]["iDefencePenetrate"]);
										pInfo.iDefenceMastery = int.Parse((string)node[i][j]["iDefenceMastery"]);

										pInfo.btSkill1 = byte.Parse((string)node[i][j]["btSkill1"]);
										pInfo.btSkill2 = byte.Parse((string)node[i][j]["btSkill2"]);
										pInfo.btSkill5 = byte.Parse((string)node[i][j]["btSkill5"]);
										pInfo.btSkill11 = byte.Parse((string)node[i][j]["btSkill11"]);
										pInfo.btSkill21 = byte.Parse((string)node[i][j]["btSkill21"]);
										pInfo.btSkill25 = byte.Parse((string)node[i][j]["btSkill25"]);
									}
								}
							}
						}
					}
					break;
				}
			}
		}

		// control is used only for base stats of members who are not the local player.
		CCharacterControl control = null;
		control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		// Members are looked up first in the own guild, then through GetTeamGWar(userSeq) in the
		// opposing guild. Anyone not found in either place is skipped.
		for (int i = 0; i < m_lstUserSeq.Count; ++i)
		{
			cFriend pFriend = guild.GetFriend(m_lstUserSeq[i]);
			if (pFriend == null)
			{
				cGuild.cTeamGWar pTeam = pGWar.GetTeamGWar(m_lstUserSeq[i]);
				if (pTeam != null)
				{
					if (pTeam.pGuild != null)
					{
						pFriend = pTeam.pGuild.GetFriend(m_lstUserSeq[i]);
						if (pFriend == null)
						{
							continue;
						}
					}
				}
			}

			if (pFriend == null)
			{
				continue;
			}

			// Only members whose biTeamPower is still zero after the row pass get fallback data. A
			// member whose TEAM row carried a nonzero power keeps the server values.
			if (pFriend.pWar.biTeamPower == 0L)
			{
				// An empty roster is seeded with four fixed character indices in slots 0 to 3;
				// slot 4 stays empty. The local cTeamInfo below and CalcGuildWarTeamPower use the
				// same set.
				if (pFriend.pWar.GetCharacterCount() == 0)
				{
					pFriend.pWar.AddCharacter(0, 0);
					pFriend.pWar.AddCharacter(1, 3);
					pFriend.pWar.AddCharacter(2, 1);
					pFriend.pWar.AddCharacter(3, 5);
				}

				if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
				{
					// Reading the local player's stats is bracketed by ResetStatsPoint for
					// guild_war and then ResetStatsPoint(true, true, none). CalcGuildWarTeamPower
					// uses the same pairing, so keep both calls together when editing.
					user.ResetStatsPoint(false, false, e_TeamType.guild_war);

					foreach (var key in pFriend.pWar.dicCharacter.Keys)
					{
						// If the player does not own the character, GetCharacter returns null and
						// that roster entry keeps its previous values.
						var pCharacter = user.GetCharacter(pFriend.pWar.dicCharacter[key].iCharacterIndex, 0);
						if (pCharacter != null)
						{
							cPVPChar pInfo = pFriend.pWar.GetCharacter(key);
							if (pInfo != null)
							{
								pInfo.iSkinIndex = pCharacter.iSkin;
								pInfo.btGrade = pCharacter.btGrade;
								pInfo.btMastery = pCharacter.btMastery;
								pInfo.btMasterRank = pCharacter.btMasterRank;

								pInfo.biAttack = pCharacter.pPlayerInfo.biAttack;
								pInfo.biDefence = pCharacter.pPlayerInfo.biDeffence;
								pInfo.biMaxHP = pCharacter.pPlayerInfo.biMaxHP;

								pInfo.iCriticalPercent = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease));
								pInfo.iCriticalAttack = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease));
								pInfo.iAttackSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease));
								pInfo.iMoveSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease));
								pInfo.iDefencePenetrate = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease));
								pInfo.iDefenceMastery = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease));

								// The explicit byte cast keeps only the low 8 bits, so a skill
								// power of 300 would be stored as 44.
								pInfo.btSkill1 = (byte)pCharacter.GetSkillPowerAtSlot(1);
								pInfo.btSkill2 = (byte)pCharacter.GetSkillPowerAtSlot(2);
								pInfo.btSkill5 = (byte)pCharacter.GetSkillPowerAtSlot(5);
								pInfo.btSkill11 = (byte)pCharacter.GetSkillPowerAtSlot(11);
								pInfo.btSkill21 = (byte)pCharacter.GetSkillPowerAtSlot(21);
								pInfo.btSkill25 = (byte)pCharacter.GetSkillPowerAtSlot(25);
							}
						}
					}

					user.ResetStatsPoint(true, true, e_TeamType.none);
				}
				else
				{
					// Other members get table base stats with fixed grade 1, mastery 1, no skin,
					// zero penetration and mastery, and skill levels 1, 1, 0, 0, 0, 0.
					foreach (var key in pFriend.pWar.dicCharacter.Keys)
					{
						var characterInfo = control.GetCharacterInfo(pFriend.pWar.dicCharacter[key].iCharacterIndex);

						cPVPChar pInfo = pFriend.pWar.GetCharacter(key);
						if (pInfo != null)
						{
							pInfo.iSkinIndex = 0;
							pInfo.btGrade = 1;
							pInfo.btMastery = 1;
							pInfo.btMasterRank = 0;

							// The float is cast to int before the multiply by 100, so fractions
							// are dropped: a base attack of 12.7 becomes 12 and then 1200.
							pInfo.biAttack = ((int)characterInfo.sStatus.fBaseAttack * 100);
							pInfo.biDefence = ((int)characterInfo.sStatus.fBaseDeffence * 100);
							pInfo.biMaxHP = ((int)characterInfo.sStatus.fBaseHP * 100);

							pInfo.iCriticalPercent = (int)characterInfo.sStatus.fCritical;
							pInfo.iCriticalAttack = (int)characterInfo.sStatus.fCriticalDamage;
							pInfo.iAttackSpeed = (int)characterInfo.sStatus.fAttackSpeed;
							pInfo.iMoveSpeed = (int)characterInfo.sStatus.fMoveSpeed;
							pInfo.iDefencePenetrate = 0;
							pInfo.iDefenceMastery = 0;

							pInfo.btSkill1 = 1;
							pInfo.btSkill2 = 1;
							pInfo.btSkill5 = 0;
							pInfo.btSkill11 = 0;
							pInfo.btSkill21 = 0;
							pInfo.btSkill25 = 0;
						}
					}
				}

				// CalcTeamPower is skipped for an empty roster, so its biTeamPower stays zero.
				if (pFriend.pWar.GetCharacterCount() > 0)
				{
					pFriend.pWar.CalcTeamPower();
				}

				// For the local player, the guild_war cTeamInfo is reset to the same four
				// defaults, then CalcGuildWarTeamPower recomputes and may post them.
				if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
				{
					cTeamInfo pTeam = user.GetTeam(e_TeamType.guild_war);
					pTeam.Reset();

					pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
					pTeam.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
					pTeam.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
					pTeam.AddTeamCharacter(new cTeamCharacter(3, 5, 0));

					CalcGuildWarTeamPower();
				}
			}
		}

		if (childUI != null)
		{
			((CChildGuildWarUI)childUI).ResetDisplay();
		}

		// Every reply ends with another RequestWarCharacter call for CGlobalUI's
		// btSelectGuildTeamSlot, regardless of what the reply contained.
		RequestWarCharacter(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot);
	}

	/// <summary>
	/// Recomputes the local player's guild war team power and, when it differs from
	/// pWar.biTeamPower, posts "guildwarteamupdate" with arena rank, formation, five slots and the
	/// new power. It does nothing unless a guild war exists, its eProcess is before ready, and the
	/// player has a cFriend entry in their own guild.
	/// </summary>
	public void CalcGuildWarTeamPower()
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		cGuild.cGWar pGWar = guild.pGWar;
		if (pGWar == null)
		{
			return;
		}

		if (pGWar.eProcess < cGuild.cGWar.e_Process.ready)
		{
			cFriend pFriend = guild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
			if (pFriend == null)
			{
				return;
			}

			cTeamInfo pTeam = user.GetTeam(e_TeamType.guild_war);
			// Slots 0 to 4 are checked, and any slot holding a character the player no longer owns
			// is emptied.
			for (byte i = 0; i < 5; ++i)
			{
				if (pTeam.dicTeamCharacter.ContainsKey(i))
				{
					var pCharacter = user.GetCharacter(pTeam.dicTeamCharacter[i].iCharacterIndex, 0);
					if (pCharacter == null)
					{
						pTeam.RemoveTeamSlot(i);      // 무적이 없으면 슬롯을 비운다.
					}
				}
			}

			// If no slot is left, the four fixed defaults fill slots 0 to 3 so that CalcTeamPower
			// never runs on an empty team.
			if (pTeam.CharacterCount() == 0)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
				pTeam.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
				pTeam.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
				pTeam.AddTeamCharacter(new cTeamCharacter(3, 5, 0));
			}

			// The closing ResetStatsPoint call runs whether or not an update is sent.
			user.ResetStatsPoint(false, false, e_TeamType.guild_war);
			BigInteger biTeamPower = pTeam.CalcTeamPower(user);

			if (pFriend.pWar.biTeamPower != biTeamPower)
			{
				var form = new WWWForm();
				form.AddField("cmd", "guildwarteamupdate");
				form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
				form.AddField("arenarank", ((byte)user.GetArenaRank()).ToString());
				form.AddField("formation", ((byte)pTeam.eTeamFormation).ToString());
				// Fields are named slot1 to slot5; (i + 1) is int arithmetic, so "slot" + 1 gives
				// "slot1".
				for (byte i = 0; i < 5; ++i)
				{
					form.AddField("slot" + (i + 1), pTeam.GetCharacterIndex(i));
				}
				form.AddField("teampower", biTeamPower.ToString());
				// The reply goes to ResponseGuildWarTeamUpdate, which closes the empty popup
				// opened on the next line.
				CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildWarTeamUpdate, false, 32006, 0f));

				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
				user.RequestPvpChar(pTeam);
			}

			user.ResetStatsPoint(true, true, e_TeamType.none);
		}
	}

	/// <summary>
	/// Applies the team update reply. The row loop overwrites the locals on each row, so only the
	/// last row counts. Only iResultCode 1 changes state; any other code just closes the popup.
	/// </summary>
	private void ResponseGuildWarTeamUpdate(string data)
	{
		m_CUI.EH_btn_popup_empty();

		var node = SimpleJSON.JSON.Parse(data);

		int iResultCode = 0;
		e_ArenaRank eArenaRank = e_ArenaRank.none;
		e_TeamFormation eTeamFormation = e_TeamFormation.basic;
		int iCharacterIndexInfo1 = 0;
		int iCharacterIndexInfo2 = 0;
		int iCharacterIndexInfo3 = 0;
		int iCharacterIndexInfo4 = 0;
		int iCharacterIndexInfo5 = 0;
		BigInteger biTeamPower = 0L;

		for (int i = 0; i < node.Count; ++i)
		{
			for (int j = 0; j < node[i].Count; ++j)
			{
				iResultCode = int.Parse((string)node[i][j]["iResultCode"]);
				eArenaRank = (e_ArenaRank)byte.Parse((string)node[i][j]["btArenaRank"]);
				eTeamFormation = (e_TeamFormation)byte.Parse((string)node[i][j]["btTeamFormation"]);
				iCharacterIndexInfo1 = int.Parse((string)node[i][j]["btSlot1"]);
				iCharacterIndexInfo2 = int.Parse((string)node[i][j]["btSlot2"]);
				iCharacterIndexInfo3 = int.Parse((string)node[i][j]["btSlot3"]);
				iCharacterIndexInfo4 = int.Parse((string)node[i][j]["btSlot4"]);
				iCharacterIndexInfo5 = int.Parse((string)node[i][j]["btSlot5"]);
				biTeamPower = new BigInteger((string)node[i][j]["biTeamPower"]);
			}
		}

		if (iResultCode == 1)
		{
			var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

			cTeamInfo pTeam = user.GetTeam(e_TeamType.guild_war);
			pTeam.Reset();

			pTeam.eTeamFormation = eTeamFormation;

			// As in ResponseWarCharacter, a slot value of 99 leaves the cTeamInfo slot empty,
			// while the roster below receives the raw value.
			if (iCharacterIndexInfo1 != 99)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(0, iCharacterIndexInfo1, 0));
			}
			if (iCharacterIndexInfo2 != 99)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(1, iCharacterIndexInfo2, 0));
			}
			if (iCharacterIndexInfo3 != 99)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(2, iCharacterIndexInfo3, 0));
			}
			if (iCharacterIndexInfo4 != 99)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(3, iCharacterIndexInfo4, 0));
			}
			if (iCharacterIndexInfo5 != 99)
			{
				pTeam.AddTeamCharacter(new cTeamCharacter(4, iCharacterIndexInfo5, 0));
			}

			cFriend pFriend = user.pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
			if (pFriend != null)
			{
				pFriend.pWar.AddCharacter(0, iCharacterIndexInfo1);
				pFriend.pWar.AddCharacter(1, iCharacterIndexInfo2);
				pFriend.pWar.AddCharacter(2, iCharacterIndexInfo3);
				pFriend.pWar.AddCharacter(3, iCharacterIndexInfo4);
				pFriend.pWar.AddCharacter(4, iCharacterIndexInfo5);

				pFriend.pWar.biTeamPower = biTeamPower;
				pFriend.pWar.eArenaRank = eArenaRank;
				pFriend.pWar.eTeamFormation = eTeamFormation;
			}

			CChildUI childUI = null;
			if (m_CUI != null)
			{
				childUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
			}

			if (childUI != null)
			{
				((CChildGuildWarUI)childUI).ResetDisplay();
			}

			// After the local team and roster are updated, the formation is also sent over the
			// chat connection with the player's cFriend entry.
			var pClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
			pClient.SendC_CS_GUILD_WAR_FORMATION(pFriend);
		}
	}

	/// <summary>
	/// Asks for the guild war reward and returns without a request when the player has no guild;
	/// ResponseGuildWarReward handles the reply.
	/// </summary>
	private void RequestGuildWarReward()
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		if (user.pGuild == null)
		{
			return;
		}

		var form = new WWWForm();
		form.AddField("cmd", "guildwarreward");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("guildseq", user.pGuild.lGuildSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildWarReward, false, 80006, 0f));
	}

	private void ResponseGuildWarReward(string data)
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		cGuild.cGWar pGWar = guild.pGWar;
		if (pGWar == null)
		{
			return;
		}

		int iResultCode = 0;
		int iPvpKey = 0;

		var node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; ++i)
		{
			for (int j = 0; j < node[i].Count; ++j)
			{
				switch ((string)node[i][j]["strSection"])
				{
				case "RESULT":
					{
						iResultCode = int.Parse((string)node[i][j]["iResultCode"]);
						iPvpKey = int.Parse((string)node[i][j]["iPvpKey"]);
					}
					break;
				}
			}
		}

		// iRewardPvpKey is assigned after the loop, so a reply with no RESULT row stores 0.
		// iResultCode does not gate this assignment.
		pGWar.iRewardPvpKey = iPvpKey;
	}

	/// <summary>
	/// Fetches guild skill levels and the reset date key for the player's guild;
	/// ResponseGuildSkillGet handles the reply.
	/// </summary>
	public void RequestGuildSkillGet()
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		if (user.pGuild == null)
		{
			return;
		}

		var form = new WWWForm();
		form.AddField("cmd", "guildskillget");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("guildseq", user.pGuild.lGuildSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSkillGet, false, 80007, 0f));
	}

	/// <summary>
	/// Creates pGSkill on first use, then merges the reply. DATE rows set the reset date and date
	/// keys, and GUILD_SKILL rows upsert skills by iIndex. lstSkill is not cleared, so skills
	/// absent from the reply keep their old values.
	/// </summary>
	private void ResponseGuildSkillGet(string data)
	{
		var node = SimpleJSON.JSON.Parse(data);

		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		if (guild.pGSkill == null)
		{
			guild.pGSkill = new cGuild.cGSkill();
		}

		cGuild.cGSkill info = guild.pGSkill;

		for (int i = 0; i < node.Count; ++i)
		{
			for (int j = 0; j < node[i].Count; ++j)
			{
				switch ((string)node[i][j]["strSection"])
				{
				case "DATE":
					{
						info.dtResetDate = DateTime.Parse((string)node[i][j]["dtResetDate"]);
						info.iDateKey = int.Parse((string)node[i][j]["iDateKey"]);
						info.iUserDateKey = int.Parse((string)node[i][j]["iUserDateKey"]);
					}
					break;

				case "GUILD_SKILL":
					{
						int iIndex = int.Parse((string)node[i][j]["iIndex"]);

						// Lookup by iIndex makes a repeated index update the existing entry
						// instead of adding a duplicate.
						cGuild.cSkill pSkill = info.GetGuildSkill(iIndex);
						if (pSkill == null)
						{
							pSkill = new cGuild.cSkill();
							info.lstSkill.Add(pSkill);
						}

						pSkill.iIndex = iIndex;
						pSkill.iLevel = int.Parse((string)node[i][j]["iLevel"]);
						pSkill.iExperience = int.Parse((string)node[i][j]["iExperience"]);
					}
					break;
				}
			}
		}

		CChildUI childUI = m_CUI.GetChildUI(CChildUI.EChildID.guildSkill);
		if (childUI != null)
		{
			((CChildGuildSkillUI)childUI).ResetDisplay();
		}
	}

	/// <summary>
	/// Unlike the other requests, this one sends only guildseq and no userseq.
	/// </summary>
	public void RequestGuildSkillReserveGet()
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		if (user.pGuild == null)
		{
			return;
		}

		var form = new WWWForm();
		form.AddField("cmd", "guildskillreserveget");
		form.AddField("guildseq", user.pGuild.lGuildSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSkillReserveGet, false, 80050, 0f));
	}

	/// <summary>
	/// Replaces the guild's skill reservation list from the reply. On the first reply while
	/// m_bInitReservePair is false, it also posts "guildskillactive" for each reservation whose
	/// window is currently open.
	/// </summary>
	private void ResponseGuildSkillReserveGet(string data)
	{
		var node = SimpleJSON.JSON.Parse(data);

		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		if (guild.pGSkill == null)
		{
			guild.pGSkill = new cGuild.cGSkill();
		}

		cGuild.cGSkill info = guild.pGSkill;

		// The list is cleared before parsing, so the reply replaces it. The GetReservePair lookup
		// only merges rows that share an lSeq within this same reply, and the later row wins.
		info.lstReservePair.Clear();

		for (int i = 0; i < node.Count; ++i)
		{
			for (int j = 0; j < node[i].Count; ++j)
			{
				switch ((string)node[i][j]["strSection"])
				{
				case "RESERVE":
					{
						long lSeq = long.Parse((string)node[i][j]["lSeq"]);

						cGuild.cReservePair pReservePair = info.GetReservePair(lSeq);
						if (pReservePair == null)
						{
							pReservePair = new cGuild.cReservePair();
							info.lstReservePair.Add(pReservePair);
						}
						
// server
						pReservePair.server.lSeq = lSeq;
						pReservePair.server.iIndex = int.Parse((string)node[i][j]["iIndex"]);
						pReservePair.server.dtTime = DateTime.Parse((string)node[i][j]["dtTime"]);
						// Only a byte value of exactly 1 means true; 0, 2 or any other value gives
						// false.
						pReservePair.server.bAfterNoon = byte.Parse((string)node[i][j]["bAfterNoon"]) == 1 ? true : false;
						pReservePair.server.btHour = byte.Parse((string)node[i][j]["btHour"]);
						pReservePair.server.btMinute = byte.Parse((string)node[i][j]["btMinute"]);
						pReservePair.server.bRepeat0 = byte.Parse((string)node[i][j]["bRepeat0"]) == 1 ? true : false;
						pReservePair.server.bRepeat1 = byte.Parse((string)node[i][j]["bRepeat1"]) == 1 ? true : false;
						pReservePair.server.bRepeat2 = byte.Parse((string)node[i][j]["bRepeat2"]) == 1 ? true : false;
						pReservePair.server.bRepeat3 = byte.Parse((string)node[i][j]["bRepeat3"]) == 1 ? true : false;
						pReservePair.server.bRepeat4 = byte.Parse((string)node[i][j]["bRepeat4"]) == 1 ? true : false;
						pReservePair.server.bRepeat5 = byte.Parse((string)node[i][j]["bRepeat5"]) == 1 ? true : false;
						pReservePair.server.bRepeat6 = byte.Parse((string)node[i][j]["bRepeat6"]) == 1 ? true : false;

						// ServerToClient is called after every server field is set, so the
						// client-side copy reflects this row.
						pReservePair.ServerToClient();
					}

					break;
				}
			}
		}

		CChildUI childUI = m_CUI.GetChildUI(CChildUI.EChildID.guildSkillReserve);
		if (childUI != null)
		{
			((CChildGuildSkillReserveUI)childUI).ResetDisplay();
		}

		// The flag is set before the work, so later replies skip this block while it stays true
		// and only refresh the list and UI.
		if (m_bInitReservePair == false)
		{
			m_bInitReservePair = true;

			var control = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

			// The active duration comes from the skill_buff_time guild skill. Level 0 is used when
			// the guild has no such skill, and iValue1 is read as minutes.
			cGuild.cSkill pSkill = info.GetGuildSkill(cGuildSkillInfo.e_Type.skill_buff_time);

			int iSkillLevel = 0;
			if (pSkill != null)
			{
				iSkillLevel = pSkill.iLevel;
			}

			cGuildSkillLevelInfo pLevelInfo = control.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_buff_time, iSkillLevel);

			int iSkillDurationMinute = pLevelInfo.iValue1;

			// The list starts empty for this pass, and each activation sent records its skill
			// index and UI time key.
			m_lstSendGuildSkillReserve.Clear();

			DateTime dtRealServer = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();

			for (int i = 0; i < info.lstReservePair.Count; ++i)
			{
				cGuild.cReservePair pReservePair = info.lstReservePair[i];
				if (pReservePair == null)
				{
					continue;
				}

				// Only reservations whose dtTime is earlier than the server time are considered.
				// An activation is posted when RestTime lies between 1 second and the full
				// duration; with 30 minutes, that means 1 to 1800 seconds.
				if (pReservePair.server.dtTime < dtRealServer)
				{
					var ts = pReservePair.server.RestTime(dtRealServer, iSkillDurationMinute * 60);

					if (ts.TotalSeconds >= 1 && ts.TotalSeconds <= (iSkillDurationMinute * 60))
					{
// 20161118 이미 이번 signal 보냄!
						DateTime dtKey = pReservePair.server.GetUITime(dtRealServer);
						// A reservation whose index and time key are already recorded is skipped,
						// so one window produces at most one request.
						if (ExistSendGuildSkillReserve(pReservePair.server.iIndex, dtKey))
						{
							continue;
						}

						cSendGuildSkillReserve info1 = new cSendGuildSkillReserve();
						info1.iIndex = pReservePair.server.iIndex;
						info1.dtTime = dtKey;
						m_lstSendGuildSkillReserve.Add(info1);

						var form = new WWWForm();
						form.AddField("cmd", "guildskillactive");
						form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
						form.AddField("guildseq", guild.lGuildSeq.ToString());
						form.AddField("index", pReservePair.server.iIndex);
						form.AddField("type", 1);
						// The time uses a 24-hour "yyyy-MM-dd HH:mm:ss" format, and "type" is
						// always 1 from this path. ResponseGuildSkillActive handles each reply.
						form.AddField("time", dtKey.ToString("yyyy-MM-dd HH:mm:ss"));
						form.AddField("seq", pReservePair.server.lSeq.ToString());
						CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSkillActive, false, 800101, 0f));
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the opponent that RequestGuildWarStart sends as enemyseq.
	/// </summary>
	public void SetGuildWarEnemyFriend(cFriend pFriend)
	{
		m_pEnemyFriend = pFriend;
	}

	public cFriend GetGuildWarEnemyFriend()
	{
		return m_pEnemyFriend;
	}

	/// <summary>
	/// Returns silently, without a popup, if there is no guild or no enemy set through
	/// SetGuildWarEnemyFriend. Otherwise it posts "guildwarstart" with rematch as 1 or 0 and shows
	/// an empty popup. The caller's callback receives the reply, and nothing here closes that
	/// popup.
	/// </summary>
	public void RequestGuildWarStart(bool bRematch, Action<string> callback)
	{
		var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cGuild guild = user.pGuild;
		if (guild == null)
		{
			return;
		}

		if (m_pEnemyFriend == null)
		{
			return;
		}

		var form = new WWWForm();
		form.AddField("cmd", "guildwarstart");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("guildseq", guild.lGuildSeq.ToString());
		form.AddField("enemyseq", m_pEnemyFriend.lUserSeq.ToString());
		form.AddField("rematch", bRematch ? 1 : 0);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, callback, false, 80008, 0f));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}
}
