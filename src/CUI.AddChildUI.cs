/*
 * Opens child UI panels for this CUI on request, keyed by a CChildUI.EChildID value, and keeps at
 * most one live instance per ID in m_dicChildUI. A request first passes a 0.1-second throttle on
 * unscaled time, then a duplicate check against the dictionary. Only then does it build a new
 * GameObject named after the chosen component class and attach that component. The new component
 * is stored under its ID and then receives the owning CUI through SetUI. The throttle time and the
 * dictionary are instance state shared with the rest of CUI, so a child's dictionary entry has to
 * be removed before the same ID can be opened again.
 */
using UnityEngine;

public partial class CUI : MonoBehaviour {
    /// <summary>
    /// Returns nothing and gives no sign of what happened. A caller cannot tell whether the panel
    /// was built, skipped by the throttle, or already open, and can reach the instance only through
    /// m_dicChildUI afterwards.
    /// </summary>
    public void AddChildUI(CChildUI.EChildID eChildID) {
        // Time.unscaledTime ignores Time.timeScale, so the throttle keeps counting while the game
        // is paused with timeScale at 0. With m_fAddChildUITime at 12.30, a call at 12.25 returns
        // here, while a call at exactly 12.30 passes because the comparison is strict.
        if (Time.unscaledTime < m_fAddChildUITime) {
            // Returning here leaves the throttle time untouched, so a burst of rejected calls does
            // not push the window any further out.
            return;
        }

        // The window is reset before the duplicate check. A request for an ID that is already open
        // therefore still blocks every other ID for the next 0.1 seconds; a call at 12.30 sets the
        // field to 12.40.
        m_fAddChildUITime = Time.unscaledTime + 0.1f;

        // One instance per ID: if an entry already exists, nothing is created and SetUI is not
        // called again, so a repeated request cannot reset an open panel's owner.
        if ( m_dicChildUI.ContainsKey(eChildID) == true ) {
            return;
        }

        // Every case does the same three steps. new GameObject(name) creates an empty, active
        // object at the root of the active scene, and no parent is set here. AddComponent(Type)
        // attaches the class, and the as-cast narrows the returned Component back to that class
        // before it is stored. Because the object is active, Unity runs the component's Awake and
        // OnEnable inside AddComponent. Those callbacks therefore run before SetUI below and
        // cannot yet use the owner it passes; Start runs later.
        switch (eChildID) {
        // A new ID needs a new case in this same form, writing to m_dicChildUI under eChildID
        // itself, because the last line of the method reads the entry back by that key.
        case CChildUI.EChildID.option:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildOptionUI).Name).AddComponent(typeof(CChildOptionUI)) as CChildOptionUI;  break;
        case CChildUI.EChildID.shopPackage:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopPackageUI).Name).AddComponent(typeof(CChildShopPackageUI)) as CChildShopPackageUI;  break;
        case CChildUI.EChildID.shopCash:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopCashUI).Name).AddComponent(typeof(CChildShopCashUI)) as CChildShopCashUI;  break;
        // Each ID has its own class and its own dictionary key, so shopHero and shopCash, for
        // example, can be open at the same time; the duplicate check only blocks a second copy of
        // the same ID.
        case CChildUI.EChildID.shopHero:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopHeroUI).Name).AddComponent(typeof(CChildShopHeroUI)) as CChildShopHeroUI;  break;
        case CChildUI.EChildID.shopSpecial:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopSpecialUI).Name).AddComponent(typeof(CChildShopSpecialUI)) as CChildShopSpecialUI;  break;
        case CChildUI.EChildID.shopEquip:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopEquipUI).Name).AddComponent(typeof(CChildShopEquipUI)) as CChildShopEquipUI;  break;
        case CChildUI.EChildID.shopDay:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopDayUI).Name).AddComponent(typeof(CChildShopDayUI)) as CChildShopDayUI;  break;
        case CChildUI.EChildID.shopCostume:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopCostumeUI).Name).AddComponent(typeof(CChildShopCostumeUI)) as CChildShopCostumeUI;  break;
        case CChildUI.EChildID.shopDiamond: m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopDiamondUI).Name).AddComponent(typeof(CChildShopDiamondUI)) as CChildShopDiamondUI; break;
        case CChildUI.EChildID.shopOblivion: m_dicChildUI[eChildID] = new GameObject(typeof(CChildShopOblivionUI).Name).AddComponent(typeof(CChildShopOblivionUI)) as CChildShopOblivionUI; break;
        case CChildUI.EChildID.equipBox:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildEquipBoxUI).Name).AddComponent(typeof(CChildEquipBoxUI)) as CChildEquipBoxUI;  break;
        case CChildUI.EChildID.buyPoint:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildBuyPointUI).Name).AddComponent(typeof(CChildBuyPointUI)) as CChildBuyPointUI;  break;
        case CChildUI.EChildID.buyGold:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildBuyGoldUI).Name).AddComponent(typeof(CChildBuyGoldUI)) as CChildBuyGoldUI;  break;
        case CChildUI.EChildID.buyCash:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildBuyCashUI).Name).AddComponent(typeof(CChildBuyCashUI)) as CChildBuyCashUI;  break;
        case CChildUI.EChildID.missionMark:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildMissionMarkUI).Name).AddComponent(typeof(CChildMissionMarkUI)) as CChildMissionMarkUI;  break;
        // eventSpecial is served by CChildSpecialEventUI, whose word order differs from the ID,
        // and the object shows up in the hierarchy under that class name.
        case CChildUI.EChildID.eventSpecial:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildSpecialEventUI).Name).AddComponent(typeof(CChildSpecialEventUI)) as CChildSpecialEventUI;  break;
        case CChildUI.EChildID.pvpmatch:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildPvpMatchUI).Name).AddComponent(typeof(CChildPvpMatchUI)) as CChildPvpMatchUI;  break;
        case CChildUI.EChildID.chaosmatch:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildChaosMatchUI).Name).AddComponent(typeof(CChildChaosMatchUI)) as CChildChaosMatchUI;  break;
        // formation, guildWarFormation and guildCoopFormation below map to three different classes
        // under three keys, so opening one does not stop the others.
        case CChildUI.EChildID.formation:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildFormationUI).Name).AddComponent(typeof(CChildFormationUI)) as CChildFormationUI;  break;
        case CChildUI.EChildID.result:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildResultUI).Name).AddComponent(typeof(CChildResultUI)) as CChildResultUI;  break;
        case CChildUI.EChildID.sweep:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildSweepUI).Name).AddComponent(typeof(CChildSweepUI)) as CChildSweepUI;  break;
        case CChildUI.EChildID.challengeReady:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildChallengeReadyUI).Name).AddComponent(typeof(CChildChallengeReadyUI)) as CChildChallengeReadyUI;  break;
        case CChildUI.EChildID.pvpReady:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildPvpReadyUI).Name).AddComponent(typeof(CChildPvpReadyUI)) as CChildPvpReadyUI;  break;
        case CChildUI.EChildID.timeDungeon:  m_dicChildUI[eChildID] = new GameObject(typeof(CChildTimeDungeonUI).Name).AddComponent(typeof(CChildTimeDungeonUI)) as CChildTimeDungeonUI;  break;
        case CChildUI.EChildID.mail: m_dicChildUI[eChildID] = new GameObject(typeof(CChildMailUI).Name).AddComponent(typeof(CChildMailUI)) as CChildMailUI; break;
        // questReward is served by CChildQuestRewrd. The GameObject takes that class name exactly
        // as spelled, because names come from typeof(...).Name.
        case CChildUI.EChildID.questReward: m_dicChildUI[eChildID] = new GameObject(typeof(CChildQuestRewrd).Name).AddComponent(typeof(CChildQuestRewrd)) as CChildQuestRewrd; break;
        case CChildUI.EChildID.teamBuff: m_dicChildUI[eChildID] = new GameObject(typeof(CChildTeamBuffUI).Name).AddComponent(typeof(CChildTeamBuffUI)) as CChildTeamBuffUI; break;
        // k_coin is served by CChildKCoinUI.
        case CChildUI.EChildID.k_coin: m_dicChildUI[eChildID] = new GameObject(typeof(CChildKCoinUI).Name).AddComponent(typeof(CChildKCoinUI)) as CChildKCoinUI; break;
        case CChildUI.EChildID.character: m_dicChildUI[eChildID] = new GameObject(typeof(CChildCharacterUI).Name).AddComponent(typeof(CChildCharacterUI)) as CChildCharacterUI; break;
        case CChildUI.EChildID.dailyCheck: m_dicChildUI[eChildID] = new GameObject(typeof(CChildDailyCheckUI).Name).AddComponent(typeof(CChildDailyCheckUI)) as CChildDailyCheckUI; break;
        case CChildUI.EChildID.selectLanguage: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSelectLanguageUI).Name).AddComponent(typeof(CChildSelectLanguageUI)) as CChildSelectLanguageUI; break;
        case CChildUI.EChildID.selectNation: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSelectNationUI).Name).AddComponent(typeof(CChildSelectNationUI)) as CChildSelectNationUI; break;
        case CChildUI.EChildID.azit: m_dicChildUI[eChildID] = new GameObject(typeof(CChildAzitUI).Name).AddComponent(typeof(CChildAzitUI)) as CChildAzitUI; break;
        case CChildUI.EChildID.teamInfo: m_dicChildUI[eChildID] = new GameObject(typeof(CChildTeamInfoUI).Name).AddComponent(typeof(CChildTeamInfoUI)) as CChildTeamInfoUI; break;
        // goReturn builds CChildReturnUI, without Go in the class name, while goDungeon and
        // goDungeonDetail on the next lines keep the Go prefix in theirs.
        case CChildUI.EChildID.goReturn: m_dicChildUI[eChildID] = new GameObject(typeof(CChildReturnUI).Name).AddComponent(typeof(CChildReturnUI)) as CChildReturnUI; break;
        case CChildUI.EChildID.goDungeon: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGoDungeonUI).Name).AddComponent(typeof(CChildGoDungeonUI)) as CChildGoDungeonUI; break;
        case CChildUI.EChildID.goDungeonDetail: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGoDungeonDetailUI).Name).AddComponent(typeof(CChildGoDungeonDetailUI)) as CChildGoDungeonDetailUI; break;
        // offline is served by CChildOffLineUI, with a capital L in the object name.
        case CChildUI.EChildID.offline: m_dicChildUI[eChildID] = new GameObject(typeof(CChildOffLineUI).Name).AddComponent(typeof(CChildOffLineUI)) as CChildOffLineUI; break;
        case CChildUI.EChildID.chargeTicket: m_dicChildUI[eChildID] = new GameObject(typeof(CChildChargeTicketUI).Name).AddComponent(typeof(CChildChargeTicketUI)) as CChildChargeTicketUI; break;
        // pvpTicket maps to CChildPVPTicketUI with PVP in capitals, as pvpTime does further down
        // with CChildPVPTimeUI, while pvpmatch and pvpReady map to classes spelled CChildPvp.
        case CChildUI.EChildID.pvpTicket: m_dicChildUI[eChildID] = new GameObject(typeof(CChildPVPTicketUI).Name).AddComponent(typeof(CChildPVPTicketUI)) as CChildPVPTicketUI; break;
        case CChildUI.EChildID.chaosTicket: m_dicChildUI[eChildID] = new GameObject(typeof(CChildChaosTicketUI).Name).AddComponent(typeof(CChildChaosTicketUI)) as CChildChaosTicketUI; break;
        case CChildUI.EChildID.stageRank: m_dicChildUI[eChildID] = new GameObject(typeof(CChildStageRankUI).Name).AddComponent(typeof(CChildStageRankUI)) as CChildStageRankUI; break;
        case CChildUI.EChildID.sleep: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSleepUI).Name).AddComponent(typeof(CChildSleepUI)) as CChildSleepUI; break;
        case CChildUI.EChildID.eventItem: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventItemUI).Name).AddComponent(typeof(CChildEventItemUI)) as CChildEventItemUI; break;
        case CChildUI.EChildID.eventLink: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventLinkUI).Name).AddComponent(typeof(CChildEventLinkUI)) as CChildEventLinkUI; break;
        case CChildUI.EChildID.eventAccident: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventAccidentUI).Name).AddComponent(typeof(CChildEventAccidentUI)) as CChildEventAccidentUI; break;
        case CChildUI.EChildID.eventComeback: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventComebackUI).Name).AddComponent(typeof(CChildEventComebackUI)) as CChildEventComebackUI; break;
        case CChildUI.EChildID.eventNewbie: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventNewbieUI).Name).AddComponent(typeof(CChildEventNewbieUI)) as CChildEventNewbieUI; break;
        case CChildUI.EChildID.eventBuy: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventBuyUI).Name).AddComponent(typeof(CChildEventBuyUI)) as CChildEventBuyUI; break;
        case CChildUI.EChildID.eventWeek: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventWeekUI).Name).AddComponent(typeof(CChildEventWeekUI)) as CChildEventWeekUI; break;
        case CChildUI.EChildID.eventWorldCup: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventWorldCupUI).Name).AddComponent(typeof(CChildEventWorldCupUI)) as CChildEventWorldCupUI; break;
        case CChildUI.EChildID.eventSkin: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventSkinUI).Name).AddComponent(typeof(CChildEventSkinUI)) as CChildEventSkinUI; break;
        case CChildUI.EChildID.eventQuest: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventQuestUI).Name).AddComponent(typeof(CChildEventQuestUI)) as CChildEventQuestUI; break;
        case CChildUI.EChildID.eventDice: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventDiceUI).Name).AddComponent(typeof(CChildEventDiceUI)) as CChildEventDiceUI; break;
        case CChildUI.EChildID.eventValentine: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventValentineUI).Name).AddComponent(typeof(CChildEventValentineUI)) as CChildEventValentineUI; break;
        case CChildUI.EChildID.eventXiaoPiece: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventXiaoPieceUI).Name).AddComponent(typeof(CChildEventXiaoPieceUI)) as CChildEventXiaoPieceUI; break;
        case CChildUI.EChildID.eventDubhePiece: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventDubhePieceUI).Name).AddComponent(typeof(CChildEventDubhePieceUI)) as CChildEventDubhePieceUI; break;
        case CChildUI.EChildID.eventBuyDouble: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventBuyDoubleUI).Name).AddComponent(typeof(CChildEventBuyDoubleUI)) as CChildEventBuyDoubleUI; break;
        case CChildUI.EChildID.selectServer: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSelectServerUI).Name).AddComponent(typeof(CChildSelectServerUI)) as CChildSelectServerUI; break;
        case CChildUI.EChildID.friend: m_dicChildUI[eChildID] = new GameObject(typeof(CChildFriendUI).Name).AddComponent(typeof(CChildFriendUI)) as CChildFriendUI; break;
        case CChildUI.EChildID.friendChat: m_dicChildUI[eChildID] = new GameObject(typeof(CChildFriendChatUI).Name).AddComponent(typeof(CChildFriendChatUI)) as CChildFriendChatUI; break;
        case CChildUI.EChildID.friendSummon: m_dicChildUI[eChildID] = new GameObject(typeof(CChildFriendSummonUI).Name).AddComponent(typeof(CChildFriendSummonUI)) as CChildFriendSummonUI; break;
        case CChildUI.EChildID.training: m_dicChildUI[eChildID] = new GameObject(typeof(CChildTrainingUI).Name).AddComponent(typeof(CChildTrainingUI)) as CChildTrainingUI; break;
        case CChildUI.EChildID.help: m_dicChildUI[eChildID] = new GameObject(typeof(CChildHelpUI).Name).AddComponent(typeof(CChildHelpUI)) as CChildHelpUI; break;
        case CChildUI.EChildID.comic: m_dicChildUI[eChildID] = new GameObject(typeof(CChildComicUI).Name).AddComponent(typeof(CChildComicUI)) as CChildComicUI; break;
        case CChildUI.EChildID.guild: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildUI).Name).AddComponent(typeof(CChildGuildUI)) as CChildGuildUI; break;
        case CChildUI.EChildID.guildInfo: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildInfoUI).Name).AddComponent(typeof(CChildGuildInfoUI)) as CChildGuildInfoUI; break;
        case CChildUI.EChildID.guildRaid: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildRaidUI).Name).AddComponent(typeof(CChildGuildRaidUI)) as CChildGuildRaidUI; break;
        case CChildUI.EChildID.guildRaidBoss: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildRaidBossUI).Name).AddComponent(typeof(CChildGuildRaidBossUI)) as CChildGuildRaidBossUI; break;
        case CChildUI.EChildID.guildWar: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildWarUI).Name).AddComponent(typeof(CChildGuildWarUI)) as CChildGuildWarUI; break;
        case CChildUI.EChildID.guildWarReady: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildWarReadyUI).Name).AddComponent(typeof(CChildGuildWarReadyUI)) as CChildGuildWarReadyUI; break;
        case CChildUI.EChildID.guildWarFormation: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildWarFormationUI).Name).AddComponent(typeof(CChildGuildWarFormationUI)) as CChildGuildWarFormationUI; break;
        case CChildUI.EChildID.guildWarMember: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildWarMemberUI).Name).AddComponent(typeof(CChildGuildWarMemberUI)) as CChildGuildWarMemberUI; break;
        case CChildUI.EChildID.guildWarTime: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildWarTimeUI).Name).AddComponent(typeof(CChildGuildWarTimeUI)) as CChildGuildWarTimeUI; break;
        case CChildUI.EChildID.guildSkill: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillUI).Name).AddComponent(typeof(CChildGuildSkillUI)) as CChildGuildSkillUI; break;
        case CChildUI.EChildID.guildSkillHelp: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillHelpUI).Name).AddComponent(typeof(CChildGuildSkillHelpUI)) as CChildGuildSkillHelpUI; break;
        case CChildUI.EChildID.guildSkillContribute: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillContributeUI).Name).AddComponent(typeof(CChildGuildSkillContributeUI)) as CChildGuildSkillContributeUI; break;
        case CChildUI.EChildID.guildSkillSpirit: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillSpiritUI).Name).AddComponent(typeof(CChildGuildSkillSpiritUI)) as CChildGuildSkillSpiritUI; break;
        case CChildUI.EChildID.guildSkillReserve: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillReserveUI).Name).AddComponent(typeof(CChildGuildSkillReserveUI)) as CChildGuildSkillReserveUI; break;
        case CChildUI.EChildID.guildSkillTime: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildSkillTimeUI).Name).AddComponent(typeof(CChildGuildSkillTimeUI)) as CChildGuildSkillTimeUI; break;
        case CChildUI.EChildID.guildShop: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildShopUI).Name).AddComponent(typeof(CChildGuildShopUI)) as CChildGuildShopUI; break;
        case CChildUI.EChildID.selectAccount: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSelectAccountUI).Name).AddComponent(typeof(CChildSelectAccountUI)) as CChildSelectAccountUI; break;
        case CChildUI.EChildID.pvpTime: m_dicChildUI[eChildID] = new GameObject(typeof(CChildPVPTimeUI).Name).AddComponent(typeof(CChildPVPTimeUI)) as CChildPVPTimeUI; break;
        case CChildUI.EChildID.guildCoop: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopUI).Name).AddComponent(typeof(CChildGuildCoopUI)) as CChildGuildCoopUI; break;
        case CChildUI.EChildID.guildCoopFormation: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopFormationUI).Name).AddComponent(typeof(CChildGuildCoopFormationUI)) as CChildGuildCoopFormationUI; break;
        case CChildUI.EChildID.guildCoopTime: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopTimeUI).Name).AddComponent(typeof(CChildGuildCoopTimeUI)) as CChildGuildCoopTimeUI; break;
        case CChildUI.EChildID.guildCoopRank: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopRankUI).Name).AddComponent(typeof(CChildGuildCoopRankUI)) as CChildGuildCoopRankUI; break;
        case CChildUI.EChildID.guildCoopTicket: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopTicketUI).Name).AddComponent(typeof(CChildGuildCoopTicketUI)) as CChildGuildCoopTicketUI; break;
        case CChildUI.EChildID.guildCoopReward: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildCoopRewardUI).Name).AddComponent(typeof(CChildGuildCoopRewardUI)) as CChildGuildCoopRewardUI; break;
        case CChildUI.EChildID.eventNormal: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventNormalUI).Name).AddComponent(typeof(CChildEventNormalUI)) as CChildEventNormalUI; break;
        case CChildUI.EChildID.eventNewbieGrowup: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventNewbieGrowupUI).Name).AddComponent(typeof(CChildEventNewbieGrowupUI)) as CChildEventNewbieGrowupUI; break;
        case CChildUI.EChildID.eventComebackGrowup: m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventComebackGrowupUI).Name).AddComponent(typeof(CChildEventComebackGrowupUI)) as CChildEventComebackGrowupUI; break;
        case CChildUI.EChildID.packageAds: m_dicChildUI[eChildID] = new GameObject(typeof(CChildPackageAdsUI).Name).AddComponent(typeof(CChildPackageAdsUI)) as CChildPackageAdsUI; break;
        // strategy opens CChildRotationStrategyUI.
        case CChildUI.EChildID.strategy: m_dicChildUI[eChildID] = new GameObject(typeof(CChildRotationStrategyUI).Name).AddComponent(typeof(CChildRotationStrategyUI)) as CChildRotationStrategyUI; break;
        // guildNewRaid and guildNewRaidBoss on the next line map to classes that put New before
        // Guild: CChildNewGuildRaidUI and CChildNewGuildRaidBossUI.
        case CChildUI.EChildID.guildNewRaid: m_dicChildUI[eChildID] = new GameObject(typeof(CChildNewGuildRaidUI).Name).AddComponent(typeof(CChildNewGuildRaidUI)) as CChildNewGuildRaidUI; break;
        case CChildUI.EChildID.guildNewRaidBoss: m_dicChildUI[eChildID] = new GameObject(typeof(CChildNewGuildRaidBossUI).Name).AddComponent(typeof(CChildNewGuildRaidBossUI)) as CChildNewGuildRaidBossUI; break;
        // guildNewRaidSaveTeam is served by CChildNewRaidTeamSaveUI.
        case CChildUI.EChildID.guildNewRaidSaveTeam: m_dicChildUI[eChildID] = new GameObject(typeof(CChildNewRaidTeamSaveUI).Name).AddComponent(typeof(CChildNewRaidTeamSaveUI)) as CChildNewRaidTeamSaveUI; break;
        // guildNewRaidRank is served by CChildUINewGuildRaidRankUI, whose name begins with
        // CChildUI.
        case CChildUI.EChildID.guildNewRaidRank: m_dicChildUI[eChildID] = new GameObject(typeof(CChildUINewGuildRaidRankUI).Name).AddComponent(typeof(CChildUINewGuildRaidRankUI)) as CChildUINewGuildRaidRankUI; break;
        case CChildUI.EChildID.guildRelic: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildRelicUI).Name).AddComponent(typeof(CChildGuildRelicUI)) as CChildGuildRelicUI; break;
        case CChildUI.EChildID.guildNewRaidReward: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildNewRaidRewardUI).Name).AddComponent(typeof(CChildGuildNewRaidRewardUI)) as CChildGuildNewRaidRewardUI; break;
        // guildartifactHelp opens CChildGuildRelicHelpUI, the help class that matches by name the
        // CChildGuildRelicUI opened for guildRelic above.
        case CChildUI.EChildID.guildartifactHelp: m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildRelicHelpUI).Name).AddComponent(typeof(CChildGuildRelicHelpUI)) as CChildGuildRelicHelpUI; break;
        case CChildUI.EChildID.soundEditor: m_dicChildUI[eChildID] = new GameObject(typeof(CChildSoundEditorUI).Name).AddComponent(typeof(CChildSoundEditorUI)) as CChildSoundEditorUI; break;
        // From here the cases are spread over three lines each, with the same behaviour as the
        // one-line cases.
        case CChildUI.EChildID.guildMark:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildGuildMarkUI).Name).AddComponent(typeof(CChildGuildMarkUI)) as CChildGuildMarkUI;
            break;
        case CChildUI.EChildID.returnreserve:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildReturnReserveUI).Name).AddComponent(typeof(CChildReturnReserveUI)) as CChildReturnReserveUI;
            break;
        // returnreserveticket maps to CChildReserveReturnTicketUI, with Reserve and Return in the
        // opposite order to CChildReturnReserveUI, which returnreserve opens just above.
        case CChildUI.EChildID.returnreserveticket:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildReserveReturnTicketUI).Name).AddComponent(typeof(CChildReserveReturnTicketUI)) as CChildReserveReturnTicketUI;
            break;
        case CChildUI.EChildID.collectionEmblem:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildCollectionEmblemUI).Name).AddComponent(typeof(CChildCollectionEmblemUI)) as CChildCollectionEmblemUI;
            break;
        case CChildUI.EChildID.collectionArtifact:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildCollectionArtifactUI).Name).AddComponent(typeof(CChildCollectionArtifactUI)) as CChildCollectionArtifactUI;
            break;

        // eventHalloween and eventLoginSeven follow the same rule as every other case: the key is
        // the ID and the object name is the class name.
        case CChildUI.EChildID.eventHalloween:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventHalloweenUI).Name).AddComponent(typeof(CChildEventHalloweenUI)) as CChildEventHalloweenUI;
            break;
        case CChildUI.EChildID.eventLoginSeven:
            m_dicChildUI[eChildID] = new GameObject(typeof(CChildEventLoginSevenUI).Name).AddComponent(typeof(CChildEventLoginSevenUI)) as CChildEventLoginSevenUI;
            break;
        }

        // This lookup reads the entry a case has just stored, so every ID passed in needs a
        // matching case above, and by this point the 0.1-second window has already been used.
        // SetUI hands this CUI to the new child once per created instance, after the component's
        // Awake and OnEnable have run.
        m_dicChildUI[eChildID].SetUI(this);
    }
}
