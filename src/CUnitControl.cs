/// <summary>
/// Loads a set of game tables from an encrypted XML file and answers level, experience, reward, bot
/// and scaling-formula lookups from them. LoadFromFile decrypts the file and hands the root element
/// to LoadArrowTable, which fills the lists and dictionaries below; every getter reads those
/// collections and so expects the load to have finished first. GetFormulaValue grows each formula's
/// series on demand from the f-parameters and caches the results, so later calls for lower keys are
/// plain lookups. The stageReturn2xRuby series also depends on the stage counters in this class,
/// which only move forward as that series grows.
/// </summary>
public class CUnitControl : CControl {
    /// <summary>
    /// Experience needed to leave each character level, in file row order: entry i is the cost of
    /// going from level i+1 to level i+2.
    /// </summary>
    private System.Collections.Generic.List<int> m_lstExpToNextLevel = new System.Collections.Generic.List<int>();
    /// <summary>
    /// Same layout as m_lstExpToNextLevel, for hunter ranks.
    /// </summary>
    private System.Collections.Generic.List<int> m_lstExpToNextLevelHunter = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Per hunter level, the arrow_num value from the hunter_rank_exp rows; only the first row for
    /// a level is kept.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, int> m_dicLifeCount = new System.Collections.Generic.Dictionary<int, int>();

    /// <summary>
    /// Offline reward rows in file order; GetOffLineRuby expects them in ascending minutes.
    /// </summary>
    private System.Collections.Generic.List<cOffLineRuby> m_lstOffLineRuby = new System.Collections.Generic.List<cOffLineRuby>();

    /// <summary>
    /// Cache of computed formula results per formula type, keyed by level or stage; GetFormulaValue
    /// fills each series from key 1 upward (from 0 for skillLevelStatsIncrease), so the keys stay
    /// contiguous.
    /// </summary>
    private System.Collections.Generic.Dictionary<e_FormulaType, System.Collections.Generic.Dictionary<int, ScottGarland.BigInteger>> m_dicFormulaType = new System.Collections.Generic.Dictionary<e_FormulaType, System.Collections.Generic.Dictionary<int, ScottGarland.BigInteger>>();
    /// <summary>
    /// Raw f0, f1, ... parameters per formula type, in the order they were read from the formula
    /// rows.
    /// </summary>
    private System.Collections.Generic.Dictionary<e_FormulaType, System.Collections.Generic.List<int>> m_dicFormulaValue = new System.Collections.Generic.Dictionary<e_FormulaType, System.Collections.Generic.List<int>>();

    /// <summary>
    /// Bot tables are grouped by map type; each getter searches only its type's list and needs that
    /// list to hold at least one row, since a missing key makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotGrade>> m_dicBotGrade = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotGrade>>();
    private System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotMastery>> m_dicBotMastery = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotMastery>>();
    private System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotStats>> m_dicBotStats = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotStats>>();
    private System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotMix>> m_dicBotMix = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<cBotMix>>();

    /// <summary>
    /// Look-back distance used by the stageReturn2xRuby series; replaced by that formula's f0 when
    /// the formula section loads, then lowered in steps as the series grows.
    /// </summary>
    private int m_iStageBase = 65;
    /// <summary>
    /// Countdown of stages left before m_iStageBase is lowered again; reset to the new base each
    /// time it reaches zero.
    /// </summary>
    private int m_iStageDiff = 65;
    /// <summary>
    /// Counts how many times m_iStageBase has been lowered.
    /// </summary>
    private int m_iDiffCount = 0;

    /// <summary>
    /// Creates an empty cache and parameter list for each formula type from azitNeedUpgradeGold up
    /// to count, so indexing either dictionary by one of those types never misses even when the
    /// file has no row for it.
    /// </summary>
    public CUnitControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
        for (e_FormulaType eFormulaType = e_FormulaType.azitNeedUpgradeGold; eFormulaType < e_FormulaType.count; eFormulaType++) {
            m_dicFormulaType.Add(eFormulaType, new System.Collections.Generic.Dictionary<int, ScottGarland.BigInteger>());
            m_dicFormulaValue.Add(eFormulaType, new System.Collections.Generic.List<int>());
        }
    }

    public override void OnDestroy() {
    }

    public override void Init() {
    }

    /// <summary>
    /// Coroutine that runs once: after LoadFromFileComplete is called, later calls end at the first
    /// check. The file is decrypted with a key made from a fixed prefix and the file name without
    /// its extension, then parsed as XML.
    /// </summary>
    public override System.Collections.IEnumerator LoadFromFile() {
        
        if (true == GetLoadFromFileComplete()) {
            yield break;
        }
        TryLoadFromFile();
        
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_arrow_num_table.lkt";
        string strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);

		System.Xml.Linq.XElement Xmldoc = null;

        // Because && binds tighter than ||, this branch is taken for Android in Asset mode or for
        // any of the three WSA players; on those, the file is fetched through WWW and the
        // coroutine yields until the request ends.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXMLResourceMode.Asset || (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX86 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX64 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerARM)) {
            using (UnityEngine.WWW wwwUrl = new UnityEngine.WWW(strFilePath)) {
                yield return wwwUrl;
                // A request error is only logged here; the code then goes on to decrypt whatever
                // bytes the request returned.
                if (wwwUrl.error != null) {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }
				// 새로운 메모리 스트림에 파일 읽어오는 스트림을 넣는다.
				System.IO.Stream stream = new System.IO.MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "calmetro" + System.IO.Path.GetFileName(strFile)));
				// XML리더를 만들어준다.
				System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
				Xmldoc = System.Xml.Linq.XElement.Load(xmlReader);
            }
        }
        else {
			// On every other platform, the file is decrypted directly from its path without
			// yielding.
			System.IO.Stream stream = new System.IO.MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + System.IO.Path.GetFileName(strFile)));
			// XML리더를 만들어준다.
			System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
			Xmldoc = System.Xml.Linq.XElement.Load(xmlReader);
        }
		// Tables are filled only when parsing produced an element; the load is marked complete
		// either way.
		if (null != Xmldoc) {
            LoadArrowTable(Xmldoc);
		}

        LoadFromFileComplete();
    }
    /// <summary>
    /// Walks the root's child sections, dispatching on each section's element name; inside a
    /// section every child element is one row and its attributes are the columns. Empty attribute
    /// values are skipped, so the matching field keeps its default, and unknown names are ignored.
    /// A value that cannot be parsed makes int.Parse or byte.Parse throw and stops the load.
    /// </summary>
    private void LoadArrowTable(System.Xml.Linq.XElement Xmldoc) {
        string strVersion = string.Empty;

        #region nodes(정점)들에 대한 foreach문
        // Xmldoc의 Element들을 읽은 후 하나씩 값을 넣어준다.
        foreach (System.Xml.Linq.XElement nodes in Xmldoc.Elements()) {
            // Sections with names not listed here are passed over without error.
            switch (nodes.Name.ToString()) {
                // 게임 정보
                case "metadata":
                    #region nodes.Elements() : CXMLMetadata
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

						    switch (attribute.Name.ToString()) {   
								// 버전
							    case "productName": 
								    // The product name is held only in this local variable.
								    strVersion = attribute.Value; 
								    break;  
						    }
                        }
                    }
                    #endregion
                    break;
                // 캐릭터 레벨업 경험치
                case "character_exp":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        // Rows without a Level attribute are skipped; the Level value itself is
                        // not read, so the row's position in the file, not its Level number,
                        // decides which level an ExpToNextLevel entry belongs to.
                        if (null == node.Attribute("Level")) { continue; }
                        
                        #region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 다음레벨에 필요한 경험치
							    case "ExpToNextLevel":
                                    m_lstExpToNextLevel.Add(int.Parse(attribute.Value));
								    break; 
						    }
                        }
                        #endregion
                    }
                    #endregion
                    break;
                // 헌터 레벨업 경험치
                case "hunter_rank_exp":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        if (null == node.Attribute("Level")) { continue; }

						// A row with no Level or no arrow_num value is stored under level 0 or
						// with a count of 0.
						int iLevel = 0;
						int iLifeCount = 0;
                        #region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 다음레벨에 필요한 경험치
							    case "ExpToNextLevel":
								    m_lstExpToNextLevelHunter.Add(int.Parse(attribute.Value));
                                    break;
							    case "Level":
								    iLevel = int.Parse(attribute.Value);
								    break;
							    case "arrow_num":
								    iLifeCount = int.Parse(attribute.Value);
								    break;
						    }
                        }
                        #endregion

						// If two rows share a level, the first one's arrow count is kept and the
						// later one is dropped, though each row's ExpToNextLevel is still
						// appended.
						if (false == m_dicLifeCount.ContainsKey(iLevel)) {
							m_dicLifeCount.Add(iLevel, iLifeCount);
						}
                    }
                    #endregion
                    break;
				// 오프라인 보상
                case "offline_ruby":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        // Every row is added, even one missing both attributes, which then holds
                        // zero minutes and zero cash.
                        cOffLineRuby OffLineRuby = new cOffLineRuby();

                        #region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 분
							    case "분"://　분
								    OffLineRuby.iMinute = int.Parse(attribute.Value);
								    break; 
							    // 루비
							    case "루비":
								    OffLineRuby.iCash = int.Parse(attribute.Value);
								    break;
						    }
                        }
                        #endregion

						m_lstOffLineRuby.Add(OffLineRuby);
                    }
                    #endregion
                    break;
				// bot grade
                case "botGrade":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        cBotGrade BotGrade = new cBotGrade();
						#region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 합
							    case "sum":
									BotGrade.btSum = byte.Parse(attribute.Value);
                                    break; 
							    // 타입
							    case "eType":
									// The byte is cast straight to the enum; a row without eType
									// is filed under the enum's default value.
									BotGrade.eType = (stMapInfo.e_Type)byte.Parse(attribute.Value);
                                    break; 
							    // Bot1
							    case "bot1":
									BotGrade.btBot1 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot2
							    case "bot2":
									BotGrade.btBot2 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot3
							    case "bot3":
									BotGrade.btBot3 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot4
							    case "bot4":
									BotGrade.btBot4 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot5
							    case "bot5":
									BotGrade.btBot5 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot6
							    case "bot6":
									BotGrade.btBot6 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot7
							    case "bot7":
									BotGrade.btBot7 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot8
							    case "bot8":
									BotGrade.btBot8 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot9
							    case "bot9":
									BotGrade.btBot9 = byte.Parse(attribute.Value);
                                    break; 
							    // Bot10
							    case "bot10":
									BotGrade.btBot10 = byte.Parse(attribute.Value);
                                    break; 
						    }
                        }
                        #endregion
						// Rows are grouped by map type and kept in file order within each group;
						// GetBotGrade falls back to the last row of the group.
						if (false == m_dicBotGrade.ContainsKey(BotGrade.eType)) {
							m_dicBotGrade.Add(BotGrade.eType, new System.Collections.Generic.List<cBotGrade>());
						}
						m_dicBotGrade[BotGrade.eType].Add(BotGrade);
                    }
                    #endregion
                    break;
				// bot mastery
                case "botMastery":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        cBotMastery BotMastery = new cBotMastery();
						#region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 합
							    case "sum":
									BotMastery.iSum = int.Parse(attribute.Value);
                                    break; 
							    // 타입
							    case "eType":
									BotMastery.eType = (stMapInfo.e_Type)byte.Parse(attribute.Value);
                                    break; 
							    // Bot1
							    case "bot1":
									BotMastery.iBot1 = int.Parse(attribute.Value);
                                    break; 
							    // Bot2
							    case "bot2":
									BotMastery.iBot2 = int.Parse(attribute.Value);
                                    break; 
							    // Bot3
							    case "bot3":
									BotMastery.iBot3 = int.Parse(attribute.Value);
                                    break; 
							    // Bot4
							    case "bot4":
									BotMastery.iBot4 = int.Parse(attribute.Value);
                                    break; 
							    // Bot5
							    case "bot5":
									BotMastery.iBot5 = int.Parse(attribute.Value);
                                    break; 
							    // Bot6
							    case "bot6":
									BotMastery.iBot6 = int.Parse(attribute.Value);
                                    break; 
							    // Bot7
							    case "bot7":
									BotMastery.iBot7 = int.Parse(attribute.Value);
                                    break; 
							    // Bot8
							    case "bot8":
									BotMastery.iBot8 = int.Parse(attribute.Value);
                                    break; 
							    // Bot9
							    case "bot9":
									BotMastery.iBot9 = int.Parse(attribute.Value);
                                    break; 
							    // Bot10
							    case "bot10":
									BotMastery.iBot10 = int.Parse(attribute.Value);
                                    break; 
						    }
                        }
                        #endregion
						// Same grouping as the bot grade rows; GetBotMastery falls back to the
						// last row of the group.
						if (false == m_dicBotMastery.ContainsKey(BotMastery.eType)) {
							m_dicBotMastery.Add(BotMastery.eType, new System.Collections.Generic.List<cBotMastery>());
						}
						m_dicBotMastery[BotMastery.eType].Add(BotMastery);
                    }
                    #endregion
                    break;
				// bot stats
                case "botStats":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        cBotStats BotStats = new cBotStats();
						#region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 레벨
							    case "level":
									BotStats.btLevel = byte.Parse(attribute.Value);
                                    break; 
								// 타입
							    case "eType":
									BotStats.eType = (stMapInfo.e_Type)byte.Parse(attribute.Value);
                                    break; 
								// 공격
							    case "attack":
                                    // Floats are parsed with the invariant culture, so a dot is
                                    // always the decimal separator whatever the device locale.
                                    BotStats.fAttack = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 방어
							    case "defence":
                                    BotStats.fDefence = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 체력
							    case "hp":
                                    BotStats.fHP = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 치명타 확률
							    case "cri_percent":
                                    BotStats.fCriticalPercent = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 치명타 공격력
							    case "cri_attack":
                                    BotStats.fCriticalAttack = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 공격 속도
							    case "attack_speed":
                                    BotStats.fAttackSpeed = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
								// 이동 속도
							    case "move_speed":
                                    BotStats.fMoveSpeed = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break; 
						    }
                        }
                        #endregion
						// Same grouping as the bot grade rows; GetBotStats falls back to the last
						// row of the group.
						if (false == m_dicBotStats.ContainsKey(BotStats.eType)) {
							m_dicBotStats.Add(BotStats.eType, new System.Collections.Generic.List<cBotStats>());
						}
						m_dicBotStats[BotStats.eType].Add(BotStats);
                    }
                    #endregion
                    break;
				// bot mix
                case "botMix":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        cBotMix BotMix = new cBotMix();
						#region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 인덱스
							    case "btIndex":
									BotMix.btIndex = byte.Parse(attribute.Value);
                                    break; 
								// 타입
							    case "eType":
									BotMix.eType = (stMapInfo.e_Type)byte.Parse(attribute.Value);
                                    break; 
								// 탱커
							    case "btTank":
                                    BotMix.btTank = byte.Parse(attribute.Value);
                                    break; 
								// 딜러
							    case "btDealer":
                                    BotMix.btDealer = byte.Parse(attribute.Value);
                                    break; 
								// 확률
							    case "btPercent":
                                    BotMix.btPercent = byte.Parse(attribute.Value);
                                    break; 
								// 팀 포메이션
							    case "eTeamFormation":
                                    // btPercent values in one map type's list are the weights
                                    // GetBoxMix draws from.
                                    BotMix.eTeamFormation = (e_TeamFormation)byte.Parse(attribute.Value);
                                    break; 
						    }
                        }
                        #endregion
						// Same grouping as the bot grade rows.
						if (false == m_dicBotMix.ContainsKey(BotMix.eType)) {
							m_dicBotMix.Add(BotMix.eType, new System.Collections.Generic.List<cBotMix>());
						}
						m_dicBotMix[BotMix.eType].Add(BotMix);
                    }
                    #endregion
                    break;
				// 공식
                case "formula":
                    #region nodes.Elements() : node
                    foreach (System.Xml.Linq.XElement node in nodes.Elements()) {
                        // A row without a type attribute adds its parameters to
                        // azitNeedUpgradeGold.
                        e_FormulaType eType = e_FormulaType.azitNeedUpgradeGold;
                        #region node.Attributes() : attribute
                        foreach (System.Xml.Linq.XAttribute attribute in node.Attributes()) {
                            if (string.IsNullOrEmpty(attribute.Value)) { continue; }

                            switch (attribute.Name.ToString()) { 
							    // 공식 타입
							    case "type":
                                    eType = (e_FormulaType)byte.Parse(attribute.Value);
                                    break;
						    }
                        }
                        #endregion

						#region f1, f2,...
						// Reads f0, f1, f2, ... in sequence and stops at the first missing index,
						// so a gap hides every later parameter. Values are appended, so two rows
						// with the same type extend one list.
						byte btValueIndex = 0;
                        string strValue = "f" + btValueIndex;
						// f#이 있으면
                        if (null != node.Attribute(strValue)) {
                            while (null != node.Attribute(strValue)) {
								m_dicFormulaValue[eType].Add(int.Parse(node.Attribute(strValue).Value));
                                strValue = "f" + (++btValueIndex);
                            }
                        }
						#endregion
                    }
                    #endregion

					// Runs after all formula rows are read: both stage counters start from
					// stageReturn2xRuby's f0. The formula section must hold that type with at
					// least f0, or the [0] index throws.
					m_iStageDiff = m_iStageBase = m_dicFormulaValue[e_FormulaType.stageReturn2xRuby][0];
                    break;
            }
        }
        #endregion
        
		// 클리닝
        Xmldoc.RemoveAll();
        // Clearing the tree releases the parsed content once the tables are filled.
        Xmldoc = null;
	}
	
	public override void Update () {
	}
	
    #region 캐릭터 레벨업 경험치
    /// <summary>
    /// Clamps the level into the table: levels below 1 use the first entry and levels past the end
    /// use the last. For example, with three entries, level 5 returns entry 2.
    /// </summary>
    public int LevelNeedExp(int iLevel) {
        if (iLevel < 1) {
			return m_lstExpToNextLevel[0];
        }
        else if (m_lstExpToNextLevel.Count <= iLevel - 1) {
            return m_lstExpToNextLevel[m_lstExpToNextLevel.Count - 1];
        }
        return m_lstExpToNextLevel[iLevel - 1];
    }
    /// <summary>
    /// Total experience needed to reach sLevel, the sum of entries 0 to sLevel-2. Levels past the
    /// table add nothing more. With [100, 200, 300], level 3 gives 100 + 200 = 300.
    /// </summary>
    public int LevelToExp(short sLevel) {
        int iSum = 0;
        for (int i = 0; i < sLevel - 1; i++) {
            if (i < m_lstExpToNextLevel.Count) {
                iSum += m_lstExpToNextLevel[i];
            }
        }
        return iSum;
    }
    /// <summary>
    /// Returns the first level whose running total is still above iExp. With [100, 200, 300], exp
    /// 250 passes 100 and stops at 300, giving level 2. Exp of 600 or more returns the entry count.
    /// </summary>
    public short ExpToLevel(int iExp) {
        int iSum = 0;
        for (int i = 0; i < m_lstExpToNextLevel.Count; i++) {
            iSum += m_lstExpToNextLevel[i];
            if (iExp < iSum) {
                return (short)(i + 1);
            }
        }
        return (short)m_lstExpToNextLevel.Count;
    }
    /// <summary>
    /// Experience earned inside the current level. With [100, 200, 300], exp 250 falls in the
    /// second entry and returns 250 - (300 - 200) = 150. Exp at or past the table's total returns
    /// 0.
    /// </summary>
    public int LevelToGainExp(int iExp) {
        int iSum = 0;
        for (int i = 0; i < m_lstExpToNextLevel.Count; i++) {
            iSum += m_lstExpToNextLevel[i];
            if (iExp < iSum) {
                if (i == m_lstExpToNextLevel.Count) {
                    return 0;
                }
                else {
                    return iExp - (iSum - m_lstExpToNextLevel[i]);
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Level gap as a real number, from the progress fraction each side has made inside its own
    /// level. For source level 2 at 0.5 and target level 4 at 0.25, the gap is 2; since 0.5 is not
    /// below 0.25, the result is 2 - 1 + (1 - 0.5 + 0.25) = 1.75. Equal fractions give exactly the
    /// whole-level gap.
    /// </summary>
    public float DiffExpGrowUpPercent(int iSourceExp, byte btSourceLevel, int iTargetExp, byte btTargetLevel) {
        int iTotalLevelDiff = btTargetLevel - btSourceLevel;
        // LevelToGainExp and LevelNeedExp must describe the same level, so iSourceExp is expected
        // to lie within btSourceLevel.
        float fSource = ((float)LevelToGainExp(iSourceExp) / LevelNeedExp(btSourceLevel));
        float fTarget = ((float)LevelToGainExp(iTargetExp) / LevelNeedExp(btTargetLevel));
        if (fSource < fTarget) {
            return iTotalLevelDiff + (fTarget - fSource);
        }
        else {
            return iTotalLevelDiff - 1 + (1f - fSource + fTarget);
        }
    }
    #endregion

    #region 헌터 레벨업 경험치
    /// <summary>
    /// Hunter version of LevelNeedExp, with the same clamping to the first and last entries.
    /// </summary>
    public int LevelNeedExpHunter(short sLevel) {
        if (sLevel < 1) {
			return m_lstExpToNextLevelHunter[0];
        }
        else if (m_lstExpToNextLevelHunter.Count <= sLevel - 1) {
            return m_lstExpToNextLevelHunter[m_lstExpToNextLevelHunter.Count - 1];
        }
        return m_lstExpToNextLevelHunter[sLevel - 1];
    }
    /// <summary>
    /// Hunter version of LevelToExp: the sum of the first sLevel-1 entries.
    /// </summary>
    public int LevelToExpHunter(short sLevel) {
        int iSum = 0;
        for (int i = 0; i < sLevel - 1; i++) {
            if (i < m_lstExpToNextLevelHunter.Count) {
                iSum += m_lstExpToNextLevelHunter[i];
            }
        }
        return iSum;
    }
    /// <summary>
    /// Hunter version of ExpToLevel, with the same running-total walk.
    /// </summary>
    public short ExpToLevelHunter(int iExp) {
        int iSum = 0;
        for (int i = 0; i < m_lstExpToNextLevelHunter.Count; i++) {
            iSum += m_lstExpToNextLevelHunter[i];
            if (iExp < iSum) {
                return (byte)(i + 1);
            }
        }
        return (short)m_lstExpToNextLevelHunter.Count;
    }
    /// <summary>
    /// Hunter version of LevelToGainExp: experience already earned inside the current rank, or 0
    /// past the table's total.
    /// </summary>
    public int LevelToGainExpHunter(int iExp) {
        int iSum = 0;
        for (int i = 0; i < m_lstExpToNextLevelHunter.Count; i++) {
            iSum += m_lstExpToNextLevelHunter[i];
            if (iExp < iSum) {
                if (i == m_lstExpToNextLevelHunter.Count) {
                    return 0;
                }
                else {
                    return iExp - (iSum - m_lstExpToNextLevelHunter[i]);
                }
            }
        }
        return 0;
    }
    #endregion

    #region 생명길이
    /// <summary>
    /// Levels not present in the hunter table give 0.
    /// </summary>
    public int GetLifeCount(int iLevel) {
        if (m_dicLifeCount.ContainsKey(iLevel)) {
            return m_dicLifeCount[iLevel];
        }
        return 0;
    }
    #endregion

	#region 오프라인 보상
    /// <summary>
    /// Returns the cash of the first row whose minutes reach iMinute, so rows must be in ascending
    /// minutes. With rows (60, 10) and (120, 20): 30 gives 10, 90 gives 20, and 500 falls back to
    /// the last row's 20. The table needs at least one row.
    /// </summary>
    public int GetOffLineRuby(int iMinute) {
		for (int i = 0; i < m_lstOffLineRuby.Count; i++) {
			if (m_lstOffLineRuby[i].iMinute >= iMinute) {
				return m_lstOffLineRuby[i].iCash;
			}
		}
		return m_lstOffLineRuby[m_lstOffLineRuby.Count - 1].iCash;
    }
	#endregion

	#region botGrade
    /// <summary>
    /// Exact match on btSum within the map type's list; when nothing matches, the last row of that
    /// list is returned.
    /// </summary>
    public cBotGrade GetBotGrade(byte btSum, stMapInfo.e_Type eType) {
		for (int i = 0; i < m_dicBotGrade[eType].Count; i++) {
			if (m_dicBotGrade[eType][i].btSum == btSum) {
				return m_dicBotGrade[eType][i];
			}
		}
		return m_dicBotGrade[eType][m_dicBotGrade[eType].Count - 1];
    }
	#endregion

	#region botMastery
    /// <summary>
    /// Exact match on iSum, with the same fallback to the type's last row.
    /// </summary>
    public cBotMastery GetBotMastery(int iSum, stMapInfo.e_Type eType) {
		for (int i = 0; i < m_dicBotMastery[eType].Count; i++) {
			if (m_dicBotMastery[eType][i].iSum == iSum) {
				return m_dicBotMastery[eType][i];
			}
		}
		return m_dicBotMastery[eType][m_dicBotMastery[eType].Count - 1];
    }
	#endregion

	#region botStats
    /// <summary>
    /// Exact match on level, with the same fallback to the type's last row.
    /// </summary>
    public cBotStats GetBotStats(byte btLevel, stMapInfo.e_Type eType) {
		for (int i = 0; i < m_dicBotStats[eType].Count; i++) {
			if (m_dicBotStats[eType][i].btLevel == btLevel) {
				return m_dicBotStats[eType][i];
			}
		}
		return m_dicBotStats[eType][m_dicBotStats[eType].Count - 1];
    }
	#endregion

    #region 공식
    /// <summary>
    /// Key 0 always yields 0 and is never cached. Otherwise each branch extends its series from the
    /// first missing key up to iKey, reading earlier entries from the cache. Below, fN means
    /// parameter N of that type, and / on BigInteger truncates. A type without a branch here gets
    /// no values, so the final lookup throws for any key it has not already cached.
    /// </summary>
    public ScottGarland.BigInteger GetFormulaValue(e_FormulaType eFormulaType, int iKey, CUnit pUnit = null) {
        if (0 == iKey) return 0;

        if (false == m_dicFormulaType[eFormulaType].ContainsKey(iKey)) { 
            // 대기실 아지트 슬롯을 업그레이드 하는데 필요한 골드
            if (eFormulaType == e_FormulaType.azitNeedUpgradeGold) {
                // Key 1 is f0; key i adds i*f4/f5 (integer division) and prev/(i-1) to the
                // previous value, then every f1-th key is scaled by f2/f3. With f0=100, f4=10,
                // f5=1, key 2 is 100 + 20 + 100 = 220.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    }
                    else {
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + (ScottGarland.BigInteger)(i * m_dicFormulaValue[eFormulaType][4] / m_dicFormulaValue[eFormulaType][5]) + m_dicFormulaType[eFormulaType][i - 1] / (i - 1);
						if (0 == i % m_dicFormulaValue[eFormulaType][1]) {
							bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
						}
						m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 대기실 아지트 슬롯에 추가로 필요한 골드
            else if (eFormulaType == e_FormulaType.azitPlusGold) {
                // Same as azitNeedUpgradeGold except the growth term divides by i instead of i-1;
                // with f0=100, f4=10, f5=1, key 2 is 100 + 20 + 50 = 170.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    }
                    else {
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + (ScottGarland.BigInteger)(i * m_dicFormulaValue[eFormulaType][4] / m_dicFormulaValue[eFormulaType][5]) + m_dicFormulaType[eFormulaType][i - 1] / i;
						if (0 == i % m_dicFormulaValue[eFormulaType][1]) {
							bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
						}
						m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지에 필요한 몬스터가 드롭하는 골드
            else if (eFormulaType == e_FormulaType.stageMonsterGold) {
                // Keys 1 to 10 are all f0; each later key is the value ten keys back plus f1, so
                // the value rises by f1 once per block of ten. With f0=5, f1=3: key 11 is 8 and
                // key 21 is 11.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (1 <= i && i <= 10) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    } 
                    else {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaType[eFormulaType][i - 10] + m_dicFormulaValue[eFormulaType][1]);
                    }
                }
            }
            // 캐릭터 업그레이드에 필요한 골드
            else if (eFormulaType == e_FormulaType.characterLevelUpGold) {
                // Same recurrence as azitPlusGold: previous value plus i*f4/f5 plus previous/i,
                // scaled by f2/f3 on every f1-th key.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    }
                    else {
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + (ScottGarland.BigInteger)(i * m_dicFormulaValue[eFormulaType][4] / m_dicFormulaValue[eFormulaType][5]) + m_dicFormulaType[eFormulaType][i - 1] / (i);
						if (0 == i % m_dicFormulaValue[eFormulaType][1]) {
							bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
						}
						m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지몬스터 방어력
            else if (eFormulaType == e_FormulaType.stageMonsterDefence) {
                // Key 1 is taken from the passed unit's defence times 100, so pUnit must be given
                // whenever key 1 is not yet cached; later keys come from the cache and ignore
                // pUnit.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, pUnit.sCardInfo.biDefence * 100);
                    }
                    else {
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + m_dicFormulaValue[eFormulaType][4];
                        // Each key adds f4; it is also scaled by f2/f3 at key f0 and at every key
                        // where i + f0 is a multiple of f1.
                        if (i == m_dicFormulaValue[eFormulaType][0] || 0 == (i + m_dicFormulaValue[eFormulaType][0]) % m_dicFormulaValue[eFormulaType][1]) {
                            bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
                        }
                        m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지몬스터 HP
            else if (eFormulaType == e_FormulaType.stageMonsterHP) {
                // Key 1 is the unit's HP times 100, so pUnit is needed until that entry is cached.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, pUnit.sCardInfo.biHP * 100);
                    }
                    else {
                        // Each key adds i*f4 + f5 to the previous value, with the same f2/f3
                        // scaling points as defence.
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + (ScottGarland.BigInteger)(i * m_dicFormulaValue[eFormulaType][4]) + m_dicFormulaValue[eFormulaType][5];
                        if (i == m_dicFormulaValue[eFormulaType][0] || 0 == (i + m_dicFormulaValue[eFormulaType][0]) % m_dicFormulaValue[eFormulaType][1]) {
                            bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
                        }
                        m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지몬스터 공격력
            else if (eFormulaType == e_FormulaType.stageMonsterAttack) {
                // Key 1 is the unit's attack times 100; pUnit is needed until that entry is
                // cached.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i == 1) {
                        m_dicFormulaType[eFormulaType].Add(i, pUnit.sCardInfo.biAttack * 100);
                    }
                    else {
                        // Attack adds a flat f4 per key, with the same f2/f3 scaling points as
                        // defence.
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + m_dicFormulaValue[eFormulaType][4];
                        if (i == m_dicFormulaValue[eFormulaType][0] || 0 == (i + m_dicFormulaValue[eFormulaType][0]) % m_dicFormulaValue[eFormulaType][1]) {
                            bi = bi * m_dicFormulaValue[eFormulaType][2] / m_dicFormulaValue[eFormulaType][3];
                        }
                        m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지 귀환 필요 비용
            else if (eFormulaType == e_FormulaType.stageReturnPoint) {
                // Keys 1 to 30 are f0; each later key adds i/f1 (integer division) plus f2. With
                // f0=10, f1=10, f2=1, key 31 is 10 + 3 + 1 = 14.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i <= 30) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    }
                    else {
                        ScottGarland.BigInteger bi = m_dicFormulaType[eFormulaType][i - 1] + (ScottGarland.BigInteger)(i / m_dicFormulaValue[eFormulaType][1]) + m_dicFormulaValue[eFormulaType][2];

                        m_dicFormulaType[eFormulaType].Add(i, bi);
                    }
                }
            }
            // 스테이지 귀환 획득 루비 (기본 2배)
            else if (eFormulaType == e_FormulaType.stageReturn2xRuby) {
                // Keys 1 to 30 are f3. Later keys move the shared stage counters, which is why
                // they must be built in order and only once; the cache ensures each key passes
                // through here once.
                for (int i = m_dicFormulaType[eFormulaType].Count + 1; i <= iKey; i++) {
                    if (i <= 30) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][3]);
                    }
                    else {
                        // Each stage past 30 counts down m_iStageDiff. When it reaches zero, the
                        // look-back base drops by f1, is floored at f2, and the countdown restarts
                        // from the new base.
                        --m_iStageDiff;

                        if (0 >= m_iStageDiff) {
                            ++m_iDiffCount;

                            m_iStageBase -= m_dicFormulaValue[eFormulaType][1];

                            if (m_dicFormulaValue[eFormulaType][2] >= m_iStageBase) {
                                m_iStageBase = m_dicFormulaValue[eFormulaType][2];
                            }

                            m_iStageDiff = m_iStageBase;
                        }

                        // Stages up to 30 + f0 stay at f3. Later ones add f3 to the value
                        // m_iStageBase stages back and scale by f4/f5. With f0=65 and f1=5, the
                        // countdown hits zero at stage 95, so the base becomes 60, and stage 96
                        // uses stage 36.
                        if (i <= 30 + m_dicFormulaValue[eFormulaType][0]) {
                            m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][3]);
                        }
                        else {
                            ScottGarland.BigInteger bi = m_dicFormulaValue[eFormulaType][3];

                            // 2배
                            bi = (bi + m_dicFormulaType[eFormulaType][i - m_iStageBase]) * m_dicFormulaValue[eFormulaType][4] / m_dicFormulaValue[eFormulaType][5];

                            m_dicFormulaType[eFormulaType].Add(i, bi);
                        }
                    }
                }
            }
            // 스킬 레벨업으로 증가하는 스텟
            else if (eFormulaType == e_FormulaType.skillLevelStatsIncrease) {
                // This series starts at key 0, so the loop starts at Count rather than Count+1.
                // Keys 0 to 3 are 0 and keys 4 to 7 are f0.
                for (int i = m_dicFormulaType[eFormulaType].Count; i <= iKey; i++) {
                    if (0 <= i && i <= 3) {
                        m_dicFormulaType[eFormulaType].Add(i, 0);
                    } 
                    else if (4 <= i && i <= 7) {
                        m_dicFormulaType[eFormulaType].Add(i, m_dicFormulaValue[eFormulaType][0]);
                    }
                    else {
                        // Each later key scales the value four keys back, raised to at least f0,
                        // by a rate in hundredths of a percent. The rate is f1, except that the
                        // first four keys of each 40-key block from 40 to 279 use f2. With f0=100
                        // and f1=10500, key 8 is 100 * 10500 / 10000 = 105.
                        int iPercent = m_dicFormulaValue[eFormulaType][1];
                        if (40 <= i && i < 280) {
                            if (i % 40 == 0 || i % 40 == 1 || i % 40 == 2 || i % 40 == 3) {
                                iPercent = m_dicFormulaValue[eFormulaType][2];
                            }
                        }
                        ScottGarland.BigInteger biValue = m_dicFormulaType[eFormulaType][i - 4];
                        if (biValue < m_dicFormulaValue[eFormulaType][0]) {
                            biValue = m_dicFormulaValue[eFormulaType][0];
                        }
						m_dicFormulaType[eFormulaType].Add(i, biValue * iPercent / 10000);
                    }
                }
            }
        }
        // By now every key up to iKey has been added for the types above, so this lookup finds the
        // entry.
        return m_dicFormulaType[eFormulaType][iKey];
    }
    #endregion

    /// <summary>
    /// Weighted pick: a roll from 0 to 99 is compared with the running sum of btPercent. With
    /// weights 30, 50, 20, a roll of 45 passes 30 and lands under 80, picking the second row. If
    /// the weights add up to 100 or less and the roll is not reached, the first row is returned.
    /// </summary>
    public cBotMix GetBoxMix(stMapInfo.e_Type eType) {
        int iRand = CDefine.randSeed.Next(0, 100);
        int iSum = 0;
        for (int i = 0; i < m_dicBotMix[eType].Count; i++) {
            iSum += m_dicBotMix[eType][i].btPercent;
            if (iRand < iSum) {
                return m_dicBotMix[eType][i];
            }
        }
        return m_dicBotMix[eType][0];
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by a caller also change the parameters
    /// GetFormulaValue uses for keys it has not yet cached.
    /// </summary>
    public System.Collections.Generic.List<int> FormulaValue(e_FormulaType eFormulaType) {
        return m_dicFormulaValue[eFormulaType];
    }
}
