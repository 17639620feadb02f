/*
 * Manages the game's audio through a name-keyed dictionary of Unity AudioSources. The dictionary
 * is filled from a global root prefab, from objects passed to AddFile, and on demand from
 * per-sound prefabs. Every play, stop, pause and query first resolves the name into the shared
 * m_pAudioSource cache through GetAudioSource, then acts on that cached source. Update runs each
 * frame: it loads the root prefab once, cycles the music playlist that fits the current scene, and
 * fires sounds queued with a delay. LoadFromFile separately reads an encrypted XML table that maps
 * character or monster indexes to per-motion sound names, which GetMotionSound looks up.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class CSoundControl : CControl
{
    /// <summary>
    /// A sound queued by Play(string, float). Update plays strName once Time.time reaches
    /// fStartTime, which is an absolute time rather than a delay, then drops the entry.
    /// </summary>
    public class CDelaySound
    {
        public string strName;
        public float fStartTime;
    }
    
    /// <summary>
    /// Every known source, keyed by name. The name substrings are what the mute and volume setters
    /// filter on. Entries can hold null or destroyed sources; SetAudioSource drops them on lookup
    /// and the setters skip them.
    /// </summary>
    public Dictionary<string, AudioSource> m_dicSound = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Pending delayed sounds in insertion order. Update and Delete remove from this list in place.
    /// </summary>
    private List<CDelaySound> m_lstDelaySound = new List<CDelaySound>();
    /// <summary>
    /// Parent for sources loaded by SetAudioSource, found by the object name AudioSource when first
    /// needed. RemoveFile clears it.
    /// </summary>
    private GameObject  m_goAudioSource = null;
    /// <summary>
    /// The source most recently resolved by SetAudioSource. Public methods read it right after
    /// GetAudioSource, and Stop and the stop helpers reset it to null.
    /// </summary>
    private AudioSource m_pAudioSource = null;
    /// <summary>
    /// Set once Sound_Root has been loaded. Until then Update retries every frame and does nothing
    /// else.
    /// </summary>
    private bool        m_bLoadSoundRoot = false;
    /// <summary>
    /// When true, Update starts no music in the gameplay scene.
    /// </summary>
    public bool         m_bBGMOff = false;
    /// <summary>
    /// Key of the current music track, recorded by SaveLastBGM_fan so that the next track can stop
    /// it.
    /// </summary>
    private string      m_strLastBGM = string.Empty;
    /// <summary>
    /// Key of the current sound with a fan, ENV, che or sig prefix; it is stopped when another such
    /// sound starts.
    /// </summary>
    private string      m_strLastFan = string.Empty;

    /// <summary>
    /// Each playlist cursor starts at its list's last entry, so the first advance wraps to index 0
    /// and the list plays from the start. Example: a three-entry list starts at index 2, and the
    /// first update plays index 0.
    /// </summary>
    private string m_strEndingBGM = CDefine.strListEndingBGM[CDefine.strListEndingBGM.Length - 1];
    private string m_strTitleBGM = CDefine.strListTitleBGM[CDefine.strListTitleBGM.Length - 1];
    private string m_strOpeningBGM_mago = CDefine.strListOpeningBGM_mago[CDefine.strListOpeningBGM_mago.Length - 1];
    private string m_strOpeningBGM_cave = CDefine.strListOpeningBGM_cave[CDefine.strListOpeningBGM_cave.Length - 1];
    private string m_strOpeningBGM_final_battle = CDefine.strListOpeningBGM_final_battle[CDefine.strListOpeningBGM_final_battle.Length - 1];
    private string m_strOpeningBGM_pursuit = CDefine.strListOpeningBGM_pursuit[CDefine.strListOpeningBGM_pursuit.Length - 1];

    /// <summary>
    /// Cursor for the main playlist. The list can be swapped through strCurrentListMainBGM, and
    /// UpdateMainBGM only advances when this cursor is found in the current list.
    /// </summary>
    private string m_strMainBGM = CDefine.strListMainBGM[CDefine.strListMainBGM.Length - 1];
    private string[] m_strCurrentListMainBGM = CDefine.strListMainBGM;

    /// <summary>
    /// Empty until the first gameplay or action update, which seeds it with a random entry from the
    /// map's list.
    /// </summary>
    private string m_strGamePlayBGM = string.Empty;
    private string m_strActionBGM = string.Empty;

    private string m_strResultBGM = CDefine.strListResultBGM[CDefine.strListResultBGM.Length - 1];

    /// <summary>
    /// Sound table rows keyed by their index attribute. The first row loaded for an index is kept.
    /// </summary>
    private Dictionary<int, stSoundTable> m_dicSoundTable = new Dictionary<int, stSoundTable>();

    public List<CDelaySound> lstDelaySound
    {
        get { return m_lstDelaySound; }
        set { m_lstDelaySound = value; }
    }
    public string strMainBGM
    {
        get { return m_strMainBGM; }
        set { m_strMainBGM = value; }
    }
    public string[] strCurrentListMainBGM { get { return m_strCurrentListMainBGM; } set { m_strCurrentListMainBGM = value; } }
    public string strGamePlayBGM
    {
        get { return m_strGamePlayBGM; }
        set { m_strGamePlayBGM = value; }
    }
    public string strActionBGM
    {
        get { return m_strActionBGM; }
        set { m_strActionBGM = value; }
    }
    public CSoundControl(CControl.EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
    {  
    }

    /// <summary>
    /// Clears the delay queue and the dictionary, then drops both references, so both collections
    /// are null afterwards.
    /// </summary>
    public override void OnDestroy()
    {
        Clear();
        m_lstDelaySound = null;

        ClearSound();
        m_dicSound = null;
    }

    /// <summary>
    /// Empties the dictionary without destroying any GameObject; the sources stay in the scene but
    /// can no longer be reached through this class. Keys are copied first because a Dictionary
    /// cannot be changed while its Keys are being enumerated.
    /// </summary>
    private void ClearSound()
    {
        List<string> lstRemove = new List<string>();

        foreach (string strKey in m_dicSound.Keys)
        {
            lstRemove.Add(strKey);
        }

        for (int i = 0; i < lstRemove.Count; ++i)
        {
            m_dicSound[lstRemove[i]] = null;
            m_dicSound.Remove(lstRemove[i]);
        }

        m_dicSound.Clear();
        lstRemove.Clear();
        lstRemove = null;
    }

    /// <summary>
    /// Drops every entry except the current gameplay track. Sources that are not playing are
    /// destroyed with their GameObject. Playing ones keep running but leave the dictionary, so a
    /// later lookup of that name loads a fresh prefab instance.
    /// </summary>
    public void ClearFXSound()
    {
        List<string> lstRemove = new List<string>();

        foreach (string strKey in m_dicSound.Keys)
        {
            if (strKey != m_strGamePlayBGM)
                lstRemove.Add(strKey);
        }

        for (int i = 0; i < lstRemove.Count; ++i)
        {
            if (m_dicSound[lstRemove[i]] != null && m_dicSound[lstRemove[i]].gameObject != null && !m_dicSound[lstRemove[i]].isPlaying)
                GameObject.Destroy(m_dicSound[lstRemove[i]].gameObject);

            m_dicSound[lstRemove[i]] = null;
            m_dicSound.Remove(lstRemove[i]);
        }

        lstRemove.Clear();
        lstRemove = null;
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Coroutine that loads sound_table.lkt from streaming assets; once GetLoadFromFileComplete
    /// reports true, a second run exits at once. Android in cryptor mode and the Windows Store
    /// players fetch the bytes through WWW; other platforms decrypt straight from the file path.
    /// Both branches decrypt, parse the XML and pass the root element to LoadSoundTable.
    /// </summary>
    override public IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete() == true)
            yield break;

        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "sound_table.lkt";
        // strFile drops the extension, so the suffix of the decrypt key is the base name
        // sound_table, not the full file name.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXMLResourceMode.XRM_CRYPTOR)
            || 
            Application.platform == RuntimePlatform.WSAPlayerX86
            || Application.platform == RuntimePlatform.WSAPlayerX64
            || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding here suspends the coroutine until the request completes.
                yield return wwwUrl;

                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                // The downloaded bytes are decrypted here, while the other branch decrypts from
                // the file path. Both feed an XmlReader over an in-memory stream.
                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "calmetro" + System.IO.Path.GetFileName(strFile)));
                
				System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
                Xmldoc = XElement.Load(xmlReader);
            }
        }
        else
        {
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + System.IO.Path.GetFileName(strFile)));
            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
            Xmldoc = XElement.Load(xmlReader);
        }

        // A null document leaves the table empty, but the load is still marked complete.
        if (Xmldoc != null)
        {
            LoadSoundTable(Xmldoc);
        }
        
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's pc and mon children; each row becomes one stSoundTable whose dicMotion maps
    /// a motion attribute name to a sound key. Only the attribute names listed in each switch are
    /// stored, and other child names of the root are ignored. The two branches accept different
    /// name sets but build rows the same way.
    /// </summary>
    private void LoadSoundTable(XElement Xmldoc)
    {
        string temps = string.Empty;

        IEnumerable<XElement> elements = Xmldoc.Elements();
        foreach (var item in elements)
        {
            string strPCorMon = item.Name.ToString();
            switch (strPCorMon)
            {
                case "pc":
                    {
                        IEnumerable<XElement> RowsOfpc = item.Elements();
                        foreach (var xElement in RowsOfpc)
                        {
                            stSoundTable stTemp;
                            stTemp = new stSoundTable();
                            stTemp.dicMotion = new Dictionary<string, string>();

                            IEnumerable<XAttribute> AttributesOfElement = xElement.Attributes();
                            foreach (var xAttribute in AttributesOfElement)
                            {
                                // Empty attributes are skipped. An empty index leaves iIndex as
                                // the new stSoundTable set it, and an empty motion stores no key,
                                // so GetMotionSound returns an empty string for it.
                                if (string.IsNullOrEmpty(xAttribute.Value))
                                    continue;

                                switch (xAttribute.Name.ToString())
                                {
                                    case "index":
                                        // int.Parse throws FormatException on a non-numeric index.
                                        stTemp.iIndex = int.Parse(xAttribute.Value);                                        
                                        break;
                                    case "name":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "조준":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "발사":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "장전":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "타격":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "걷기":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "달리기":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "회피":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "시작대사":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									
                                    case "피격":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "사망":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "사망2":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "사망직전":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;

                                    case "PVP시작1":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "PVP시작2":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "PVP파이트":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;

                                }
                            }

                            // Numbered attributes are read outside the switch: the prefix plus 1,
                            // 2, 3 and so on, stopping at the first missing number. Example:
                            // attributes numbered 1, 2 and 4 store only 1 and 2. Unlike the switch
                            // cases, these are added even when their value is empty.
                            byte iAttackIndex = 1;
                            temps = "공격" + iAttackIndex.ToString();
                            if (xElement.Attribute(temps) != null)
                            {
                                while (xElement.Attribute(temps) != null)
                                {
                                    stTemp.dicMotion.Add(temps, xElement.Attribute(temps).Value);
                                    ++iAttackIndex;
                                    temps = "공격" + iAttackIndex.ToString();
                                }
                            }                       

                            // A later row with the same index is dropped, so the first one in
                            // document order wins.
                            if (!m_dicSoundTable.ContainsKey(stTemp.iIndex))
                                m_dicSoundTable.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    break;
                // Monster rows use their own set of motion names, with the same index, empty-value
                // and numbered-attribute rules as pc rows.
                case "mon":
                    {
                        IEnumerable<XElement> RowsOfmon = item.Elements();
                        foreach (var xElement in RowsOfmon)
                        {
                            stSoundTable stTemp;
                            stTemp = new stSoundTable();
                            stTemp.dicMotion = new Dictionary<string, string>();

                            IEnumerable<XAttribute> AttributesOfElement = xElement.Attributes();
                            foreach (var xAttribute in AttributesOfElement)
                            {
                                if (string.IsNullOrEmpty(xAttribute.Value))
                                    continue;

                                switch (xAttribute.Name.ToString())
                                {
                                    case "index":
                                        stTemp.iIndex = int.Parse(xAttribute.Value);                                        
                                        break;
                                    case "name":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "생성":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "사망":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "피격":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "걷기":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "달리기":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "기상":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                    case "소환":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "충돌":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "도망":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "점프시작":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
									case "점프끝":
                                        if (!stTemp.dicMotion.ContainsKey(xAttribute.Name.ToString()))
                                            stTemp.dicMotion.Add(xAttribute.Name.ToString(), xAttribute.Value.ToString());
                                        break;
                                }
                            }

                            byte iAttackIndex = 1;
                            temps = "공격" + iAttackIndex.ToString();
                            if (xElement.Attribute(temps) != null)
                            {
                                while (xElement.Attribute(temps) != null)
                                {
                                    stTemp.dicMotion.Add(temps, xElement.Attribute(temps).Value);
                                    ++iAttackIndex;
                                    temps = "공격" + iAttackIndex.ToString();
                                }
                            }

                            if (!m_dicSoundTable.ContainsKey(stTemp.iIndex))
                                m_dicSoundTable.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    break;
                default :
                    break;
            }
        }        

        // Clears the parsed tree once its values have been copied into m_dicSoundTable.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Instantiates GlobalPrefabs/Sound_Root once and keeps it across scene loads. It registers by
    /// name every plain AudioSource beneath it, inactive ones included. If the prefab cannot be
    /// loaded, the flag stays false and Update tries again next frame.
    /// </summary>
    public void LoadSoundRoot()
    {
        if (m_bLoadSoundRoot == false)
        {
            UnityEngine.Object pObject = ResourceSwitcher.Load("GlobalPrefabs/Sound_Root");
            if (pObject == null)
                return;

            GameObject pGameObject = (GameObject)UnityEngine.Object.Instantiate(pObject);
            UnityEngine.Object.DontDestroyOnLoad(pGameObject);
            AudioSource[] arrAudioSource = pGameObject.GetComponentsInChildren<AudioSource>(true);
            for (int i = 0; i < arrAudioSource.Length; ++i)
            {
                if (IsAudioSourceType(arrAudioSource[i]))
                {
                    // When two children share a name, the first one returned is kept; later ones
                    // stay in the scene but cannot be reached by name.
                    if (!m_dicSound.ContainsKey(arrAudioSource[i].name))
                        m_dicSound.Add(arrAudioSource[i].name, arrAudioSource[i]);
                }
            }

            m_bLoadSoundRoot = true;
        }
    }

    /// <summary>
    /// Registers the plain AudioSources under an object that already exists, inactive ones
    /// included, and keeps the first source for each name as LoadSoundRoot does. InitVolume is
    /// called after registration, so the option control runs with the new sources already in
    /// m_dicSound.
    /// </summary>
    public void AddFile(GameObject pGameObject)
    {
        AudioSource[] arrAudioSource = pGameObject.GetComponentsInChildren<AudioSource>(true);

        for (int i = 0; i < arrAudioSource.Length; ++i)
        {
            if (IsAudioSourceType(arrAudioSource[i]))
            {
                if (!m_dicSound.ContainsKey(arrAudioSource[i].name))
                    m_dicSound.Add(arrAudioSource[i].name, arrAudioSource[i]);
            }
        }

        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(EControlID.CI_OPTION_CONTROL);
        pOptionControl.InitVolume();
    }
	/// <summary>
	/// Forgets the named entries without destroying their objects, and ignores names that are not
	/// present. It clears both caches, so the next lookup resolves again from the dictionary or a
	/// prefab.
	/// </summary>
	public void RemoveFile(List<string> lstSoundName)
	{
	    for (int i = 0; i < lstSoundName.Count; ++i)
	    {
	        if (m_dicSound.ContainsKey(lstSoundName[i]))
	        {
	            m_dicSound[lstSoundName[i]] = null;
	            m_dicSound.Remove(lstSoundName[i]);
	        }
	    }

	    m_pAudioSource = null;
	    m_goAudioSource = null;
	}
	
    /// <summary>
    /// Each frame this loads the root prefab if needed and picks the music routine for the current
    /// scene. It then fires delayed sounds that are due. The music routines only start a new track
    /// when the current one has stopped, so calling them every frame advances the playlist when a
    /// track ends.
    /// </summary>
    public override void Update()
    {
        LoadSoundRoot();
        if (m_bLoadSoundRoot == false)
            return;
        
        // Scene music waits until pUI exists and the client reports default settings loaded. The
        // delayed sounds below are processed either way.
        if (pUI != null && CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete() == true)
        {
            if (pUI.strThisScene == CDefine.strScenePatch || pUI.strThisScene == CDefine.strSceneTitle)
            {
                if (pUI.strThisScene == CDefine.strScenePatch)
                {
                    // In the patch scene, title music waits until the patch state is past
                    // EPS_GENERATE_BASE_DIFFERENT_LIST, comparing the enum values as integers.
                    if ((int)EPatchState.EPS_GENERATE_BASE_DIFFERENT_LIST < (int)CSingleton<CState>.Instance.m_ePatchState)
                    {
                        UpdateTitleBGM();
                    }
                }
                else if (pUI.strThisScene == CDefine.strSceneTitle)
                {
                    UpdateTitleBGM();
                }
            }
            else if (pUI.strThisScene == CDefine.strSceneOpening)
            {
                UpdateOpeningBGM();
            }
            else if (pUI.strThisScene == CDefine.strSceneGamePlay)
            {
                CGamePlay pGamePlay = CSingletonMono<CGamePlay>.Instance;
                // Music plays only while bLoadingPanel is true; otherwise the last track is
                // stopped each frame.
                if (pGamePlay != null && pGamePlay.bLoadingPanel == true)
                {
                    if (m_bBGMOff == false)
                    {
                        // A map with action music plays it instead of gameplay music.
                        // UpdateActionBGM returns false only when the map has none.
                        if (UpdateActionBGM() == false)
                            UpdateGamePlayBGM();
                    }
                }
                else
                {
                    StopLastBGM();
                }
            }
            else if (pUI.strThisScene == CDefine.strSceneResult || pUI.strThisScene == CDefine.strSceneResultMuhan || pUI.strThisScene == CDefine.strSceneResultPVP)
            {
            }
            else if (pUI.strThisScene == CDefine.strSceneEnding)
            {
                UpdateEndingBGM();
            }
            else if (pUI.strThisScene == CDefine.strSceneLoading)
            {
                StopLastBGM();
            }
            else
            {
                // Every scene not named above falls back to the main playlist.
                UpdateMainBGM();
            }
        }

        CDelaySound pDelaySound = null;
        // The index advances only when nothing is removed, because RemoveAt shifts the next entry
        // into slot i. Example: a sound queued at Time.time 10 with a 1.5 second delay plays on
        // the first Update where Time.time is at least 11.5. Entries play through Play(string), so
        // mute settings and last-track stops apply when the sound fires.
        for (int i = 0; i < m_lstDelaySound.Count; )
        {
            pDelaySound = m_lstDelaySound[i];
            if (pDelaySound != null)
            {
                if (pDelaySound.fStartTime <= Time.time)
                {
                    this.Play(pDelaySound.strName);
                    m_lstDelaySound[i] = null;
                    m_lstDelaySound.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                ++i;
            }
        }
    }

    public void Clear()
    {
        ClearDelaySound();
    }

    /// <summary>
    /// Empties the delay queue; the list ends empty because of the final Clear.
    /// </summary>
    public void ClearDelaySound()
    {
        for (int i = 0; i < m_lstDelaySound.Count; ++i)
        {
            m_lstDelaySound.RemoveAt(i);
        }

        m_lstDelaySound.Clear();
    }

    /// <summary>
    /// Cancels every pending delayed play whose name equals strName, using the same
    /// remove-or-advance loop as Update. Sounds that are already playing are not affected.
    /// </summary>
    public void Delete(string strName)
    {
        CDelaySound pDelaySound = null;
        for (int i = 0; i < m_lstDelaySound.Count; )
        {
            pDelaySound = m_lstDelaySound[i];
            if (pDelaySound != null)
            {
                if (pDelaySound.strName == strName)
                {
                    m_lstDelaySound[i] = null;
                    m_lstDelaySound.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// Compares the exact type, so subclasses of AudioSource are not registered by LoadSoundRoot or
    /// AddFile.
    /// </summary>
    public bool IsAudioSourceType(AudioSource audiosource)
    {
        System.Type t = audiosource.GetType();

        if (t == typeof(AudioSource))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the source for strKey, or null when it cannot be resolved. Callers compare the
    /// result with false, which uses Unity's implicit object-to-bool conversion and so also treats
    /// destroyed objects as missing.
    /// </summary>
    public AudioSource GetAudioSource(string strKey)
    {
        if (SetAudioSource(strKey) == true)
            return m_pAudioSource;
        
        return null;
    }

    /// <summary>
    /// Resolves strKey into m_pAudioSource in three steps: the cached source if its name matches,
    /// then the dictionary, then a prefab at Prefabs/zSound/ plus the key. Returns false for a null
    /// or empty key, or when no prefab with an AudioSource exists.
    /// </summary>
    bool SetAudioSource(string strKey)
    {
        if (string.IsNullOrEmpty(strKey))
            return false;
        
        // Unity's overloaded != treats a destroyed source as null, so a stale cache falls through
        // to the lookups below.
        if (m_pAudioSource != null && m_pAudioSource.name == strKey)
            return true;

        m_pAudioSource = null;

        if (m_dicSound.ContainsKey(strKey))
        {
            m_pAudioSource = m_dicSound[strKey];
            if (m_pAudioSource == null)
            {
                // Removing the stale entry lets the Add below reuse the same key without a
                // duplicate-key exception.
                m_dicSound.Remove(strKey);
            }
            else
            {
                return true;
            }
        }

        // The prefab is loaded by key, so the key must match the prefab's name under
        // Prefabs/zSound.
        UnityEngine.Object pObject = ResourceSwitcher.Load("Prefabs/zSound/" + strKey);
        if (pObject == null)
            return false;

        GameObject pGameObject = (GameObject)UnityEngine.Object.Instantiate(pObject);
        AudioSource pAudioSource = (AudioSource)pGameObject.GetComponent(typeof(AudioSource));
        if (pAudioSource == null)
            return false;

        // Renaming the clone to the key keeps later cache name checks and the name-based mute and
        // volume filters matching this entry.
        pAudioSource.name = strKey;
        m_dicSound.Add(strKey, pAudioSource);

        if (m_dicSound.ContainsKey(strKey))
        {
            m_pAudioSource = m_dicSound[strKey];

            // The parent is searched for by name only while it has not been found, so a missing
            // object is searched for again on each load.
            if (m_goAudioSource == null)
                m_goAudioSource = GameObject.Find("AudioSource");

            if (m_goAudioSource != null)
                m_pAudioSource.transform.parent = m_goAudioSource.transform;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like Play(string) but skips the last-track bookkeeping, so it does not stop the
    /// previous music or ambience. If the lookup fails, it tries the prefab load again itself.
    /// </summary>
    public void AudioSourceSinglePlay(string strKey)
    {
        if (strKey == null || strKey == string.Empty)
            return;
        
        if (GetAudioSource(strKey) == false)
        {
            UnityEngine.Object pObject = ResourceSwitcher.Load("Prefabs/zSound/" + strKey);
            GameObject pGameObject = (GameObject)UnityEngine.Object.Instantiate(pObject);
            AudioSource pAudioSource = (AudioSource)pGameObject.GetComponent(typeof(AudioSource));
            
            if (pAudioSource == null)
                return;

            pAudioSource.name = strKey;
            m_dicSound.Add(strKey, pAudioSource);

            if (m_dicSound.ContainsKey(strKey))
                m_pAudioSource = m_dicSound[strKey];
        }

        // Mute is checked after loading, so a muted sound is still instantiated and registered.
        if (IsMute(strKey))
            return;

        m_pAudioSource.gameObject.SetActive(true);
        m_pAudioSource.Play();
    }

    /// <summary>
    /// Classifies sounds by name: a key containing bgm in any letter case follows the BGM option,
    /// and every other key follows the FX option. Example: N_BGM_x is muted only when BGM sound is
    /// off.
    /// </summary>
    bool IsMute(string strKey)
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(EControlID.CI_OPTION_CONTROL);
        if (pOptionControl.GetBGMSoundOn() == false && strKey.ToLower().Contains("bgm") == true)
            return true;
        
        if (pOptionControl.GetFXSoundOn() == false && strKey.ToLower().Contains("bgm") == false)
            return true;

        return false;
    }
    
    /// <summary>
    /// Returns false for a name that cannot be resolved. Resolving the name may instantiate its
    /// prefab as a side effect.
    /// </summary>
    public bool IsPlaying(string strKey)
    {
        if (GetAudioSource(strKey) == false)
            return false;

        return m_pAudioSource.isPlaying;
    }

    /// <summary>
    /// Clip length in seconds, or 0 when the name cannot be resolved.
    /// </summary>
    public float GetSoundLength(string strKey)
    {
        if (GetAudioSource(strKey) == false)
            return 0f;

        return m_pAudioSource.clip.length;
    }

    public void StopBcast()
    {
		// Stop can remove and re-add the entry of a destroyed source, so this loop iterates a
		// copy of the keys.
		foreach (string strKey in new List<string>(m_dicSound.Keys))
        {
            if (strKey.Contains("bcast") == true || strKey.Contains("bcomm") == true)
            {
                Stop(strKey);
            }
        }
    }

    /// <summary>
    /// Iterates a copy of the keys because IsPlaying goes through SetAudioSource, which can remove
    /// stale entries and add new ones.
    /// </summary>
    public bool IsBcastPlaying()
    {
        foreach (string strKey in new List<string>(m_dicSound.Keys))
        {
            if (strKey.Contains("bcast") == true || strKey.Contains("bcomm") == true)
            {
                if (IsPlaying(strKey) == true)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// SaveLastBGM_fan runs before the lookup because it may call Stop, which changes
    /// m_pAudioSource and then clears it. GetAudioSource then points the cache at strKey again.
    /// Playing the current music key again stops it and restarts it.
    /// </summary>
    public void Play(string strKey)
    {
        SaveLastBGM_fan(strKey);
        if (GetAudioSource(strKey) == false)
            return;
        
        if (IsMute(strKey))
            return;

        // The GameObject is activated first because Unity does not play a source on an inactive
        // object, and root or prefab sources may be inactive.
        m_pAudioSource.gameObject.SetActive(true);
        m_pAudioSource.Play();
    }

    /// <summary>
    /// With bContinue true, a source that is already playing is left alone and its last-track
    /// record is not touched. Otherwise this is Play(strKey), which restarts the sound.
    /// </summary>
    public void Play(string strKey, bool bContinue)
    {
        if (GetAudioSource(strKey) == false)
            return;
        
        if (bContinue && m_pAudioSource.isPlaying == true)
            return;

        Play(strKey);
    }

    public void PlayBGM(string strKey)
    {
        SaveLastBGM_fan(strKey);

        if (GetAudioSource(strKey) == false)
            return;
      
        if (IsMute(strKey))
            return;

        m_pAudioSource.gameObject.SetActive(true);
        m_pAudioSource.Play();
    }

    /// <summary>
    /// Resolves the source now, loading its prefab if needed, and queues it; a name that cannot be
    /// resolved is not queued. The previous music or ambience stops when the sound is queued, and
    /// SaveLastBGM_fan runs again when Update fires the entry.
    /// </summary>
    public void Play(string strKey, float fDelay)
    {
        SaveLastBGM_fan(strKey);

        if (GetAudioSource(strKey) == false)
            return;
         
        CDelaySound pDelaySound = new CDelaySound();
        pDelaySound.strName = strKey;
        pDelaySound.fStartTime = fDelay + Time.time;
        m_lstDelaySound.Add(pDelaySound);
    }

    public void Pause(string strKey)
    {
        if (GetAudioSource(strKey) == false)
            return;

        m_pAudioSource.Pause();
    }

    /// <summary>
    /// Pauses the track recorded as the last music. Before any music has played, the empty key
    /// fails the lookup and nothing happens.
    /// </summary>
    public void PauseLastBGM()
    {
        if (GetAudioSource(m_strLastBGM) == false)
            return;

        m_pAudioSource.Pause();
    }

    /// <summary>
    /// Resumes or restarts the last music without the mute check or SetActive step that Play
    /// applies.
    /// </summary>
    public void PlayLastBGM()
    {
        if (GetAudioSource(m_strLastBGM) == false)
            return;

        m_pAudioSource.Play();
    }

    /// <summary>
    /// Clearing the cache after stopping makes the next call resolve its key again.
    /// </summary>
    public void Stop(string strKey)
    {
        if (GetAudioSource(strKey) == false)
            return;

        m_pAudioSource.Stop();
        m_pAudioSource = null;
    }

    public void StopLastBGM()
    {
        if (GetAudioSource(m_strLastBGM) == false)
            return;

        m_pAudioSource.Stop();
        m_pAudioSource = null;
    }

    public void StopLastFan()
    {
        if (GetAudioSource(m_strLastFan) == false)
            return;

        m_pAudioSource.Stop();
        m_pAudioSource = null;
    }

    /// <summary>
    /// Plays the clip as a one-shot on the registered source, so overlapping plays do not cut each
    /// other off. IsMute is not consulted here, but the source's own mute flag still applies.
    /// </summary>
    public void PlayOneShot(string strKey)
    {
        SaveLastBGM_fan(strKey);

        if (GetAudioSource(strKey) == false)
            return;

        m_pAudioSource.PlayOneShot(m_pAudioSource.clip);
    }

    /// <summary>
    /// Unity plays the clip on a temporary source at the given position, so the registered source's
    /// mute and volume settings do not apply.
    /// </summary>
    public void PlayClipAtPoint(string strKey, Vector3 position)
    {
        SaveLastBGM_fan(strKey);

        if (GetAudioSource(strKey) == false)
            return;

        AudioSource.PlayClipAtPoint(m_pAudioSource.clip, position);
    }

    public void PlayClipAtPoint(string strKey, Vector3 position, float volume)
    {
        SaveLastBGM_fan(strKey);

        if (GetAudioSource(strKey) == false)
            return;

        AudioSource.PlayClipAtPoint(m_pAudioSource.clip, position, volume);
    }

    /// <summary>
    /// Records strKey as the current music or ambience by its prefix, stopping the previous one
    /// first. Keys starting with BGM or N_BGM (case-sensitive) replace m_strLastBGM. Keys starting
    /// with fan, ENV, che or sig replace m_strLastFan; other keys are ignored. Example: playing
    /// BGM_b after BGM_a stops BGM_a, and then playing fan_1 leaves BGM_b running.
    /// </summary>
    void SaveLastBGM_fan(string strKey)
    {
        if (string.IsNullOrEmpty(strKey))
            return;
        
        // The length check keeps Substring(0, 3) in range; the five-character prefix has its own
        // length check.
        if (strKey.Length < 3)
            return;

        if (strKey.Substring(0, 3).Equals("BGM") == true || (strKey.Length >= 5 && strKey.Substring(0, 5).Equals("N_BGM") == true))
        {
            Stop(m_strLastBGM);
            m_strLastBGM = strKey;
        }
        else if (strKey.Substring(0, 3).Equals("fan") == true || strKey.Substring(0, 3).Equals("ENV") == true
                || strKey.Substring(0, 3).Equals("fan") == true || strKey.Substring(0, 3).Equals("ENV") == true
                || strKey.Substring(0, 3).Equals("che") == true || strKey.Substring(0, 3).Equals("sig") == true)
        {
            Stop(m_strLastFan);
            m_strLastFan = strKey;
        }
    }

    /// <summary>
    /// Sets the mute flag on every registered source, skipping null entries.
    /// </summary>
    public void SoundMute(bool bValue)
    {
        foreach(AudioSource pAudioSource in m_dicSound.Values)
	    {
		    if (pAudioSource == null)
		        continue;
		    
		    pAudioSource.mute = bValue;
	    }
    }

    /// <summary>
    /// BGM-named sources are matched case-insensitively, the same rule IsMute uses.
    /// </summary>
    public void BGMVolume(float fValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if ( pAudioSource.name.ToLower().Contains("bgm") == true )
                pAudioSource.volume = fValue;
        }
    }

    public void BGMMute(bool bValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if ( pAudioSource.name.ToLower().Contains("bgm") == true )
                pAudioSource.mute = bValue;
        }
    }

    public void FXMute(bool bValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if (pAudioSource.name.ToLower().Contains("bgm") == false)
                pAudioSource.mute = bValue;
        }
    }

    /// <summary>
    /// Sources whose name contains running get 30 percent of the value, so 0.8 becomes 0.24. The
    /// ENV and broadcast setters below also cover non-bgm sources, so whichever setter runs last
    /// decides their volume.
    /// </summary>
    public void FXVolume(float fValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if (pAudioSource.name.ToLower().Contains("bgm") == false)
            {
                if (pAudioSource.name.Contains("running") == true)
                {
                    pAudioSource.volume = fValue * 0.3f;
                }
                else
                {
                    pAudioSource.volume = fValue;
                }
            }
        }
    }

    /// <summary>
    /// The bcast and bcomm matches are case-sensitive, unlike the bgm checks.
    /// </summary>
    public void BroadCastMute(bool bValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if (pAudioSource.name.Contains("bcast") == true || pAudioSource.name.Contains("bcomm") == true)
                pAudioSource.mute = bValue;
        }
    }

    /// <summary>
    /// ENV is matched case-sensitively anywhere in the name.
    /// </summary>
    public void ENVVolume(float fValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if (pAudioSource.name.Contains("ENV") == true )
                pAudioSource.volume = fValue;
        }
    }

    public void BroadCastVolume(float fValue)
    {
        foreach (AudioSource pAudioSource in m_dicSound.Values)
        {
            if (pAudioSource == null)
                continue;

            if (pAudioSource.name.Contains("bcast") == true || pAudioSource.name.Contains("bcomm") == true)
                pAudioSource.volume = fValue;
        }
    }
    /// <summary>
    /// When its track has stopped, this advances the main playlist: it finds the cursor in
    /// m_strCurrentListMainBGM, moves to the next entry and plays it. The last entry wraps to the
    /// first. If the cursor is not in the current list, nothing is played and the cursor stays.
    /// </summary>
    public void UpdateMainBGM()
    {
        if (IsPlaying(m_strMainBGM) == false)
        {

            for (int i = 0; i < m_strCurrentListMainBGM.Length; i++)
            {
                if (m_strCurrentListMainBGM[i] == m_strMainBGM)
                {
                    if ((m_strCurrentListMainBGM.Length - 1) == i)
                    {
                        m_strMainBGM = m_strCurrentListMainBGM[0];
                    }
                    else
                    {
                        m_strMainBGM = m_strCurrentListMainBGM[i + 1];
                    }
                    PlayBGM(m_strMainBGM);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Applies the same cursor and wrap rule to the title list.
    /// </summary>
    public void UpdateTitleBGM()
    {
        if (IsPlaying(m_strTitleBGM) == false)
        {
            
            for (int i = 0; i < CDefine.strListTitleBGM.Length; ++i)
            {
                if (CDefine.strListTitleBGM[i] == m_strTitleBGM)
                {
                    if ((CDefine.strListTitleBGM.Length - 1) == i)
                    {
                        m_strTitleBGM = CDefine.strListTitleBGM[0];
                    }
                    else
                    {
                        m_strTitleBGM = CDefine.strListTitleBGM[i + 1];
                    }
                    PlayBGM(m_strTitleBGM);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cycles one of four opening lists chosen by the global iOpeningBGM value, with the same wrap
    /// rule as the other playlists.
    /// </summary>
    public void UpdateOpeningBGM()
    {
        string strBGM = string.Empty;
        string [] strListString = null;
        // The value 1 and any value not listed fall back to the mago list. Each of the other cases
        // keeps its own cursor field, and the advanced value is written back to it.
        switch (CSingleton<CGlobalUI>.Instance.iOpeningBGM)
        {
            case 2:
                strBGM = m_strOpeningBGM_cave;
                strListString = CDefine.strListOpeningBGM_cave;
                break;
            case 3:
                strBGM = m_strOpeningBGM_final_battle;
                strListString = CDefine.strListOpeningBGM_final_battle;
                break;
            case 4:
                strBGM = m_strOpeningBGM_pursuit;
                strListString = CDefine.strListOpeningBGM_pursuit;
                break;
            default:
                strBGM = m_strOpeningBGM_mago;
                strListString = CDefine.strListOpeningBGM_mago;
                break;
        }
        // strBGM is a local copy, so the advanced value is stored back into the opening cursor.
        if (IsPlaying(strBGM) == false)
        {
            
            for (int i = 0; i < strListString.Length; ++i)
            {
                if (strListString[i] == strBGM)
                {
                    if ((strListString.Length - 1) == i)
                    {
                        strBGM = strListString[0];
                    }
                    else
                    {
                        strBGM = strListString[i + 1];
                    }
                    PlayBGM(strBGM);
                    switch (CSingleton<CGlobalUI>.Instance.iOpeningBGM)
                    {
                        case 2: m_strOpeningBGM_cave = strBGM; break;
                        case 3: m_strOpeningBGM_final_battle = strBGM; break;
                        case 4: m_strOpeningBGM_pursuit = strBGM; break;
                        default: m_strOpeningBGM_mago = strBGM; break;
                    }
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Applies the same cursor and wrap rule to the ending list.
    /// </summary>
    public void UpdateEndingBGM()
    {
        if (IsPlaying(m_strEndingBGM) == false)
        {
            
            for (int i = 0; i < CDefine.strListEndingBGM.Length; ++i)
            {
                if (CDefine.strListEndingBGM[i] == m_strEndingBGM)
                {
                    if ((CDefine.strListEndingBGM.Length - 1) == i)
                    {
                        m_strEndingBGM = CDefine.strListEndingBGM[0];
                    }
                    else
                    {
                        m_strEndingBGM = CDefine.strListEndingBGM[i + 1];
                    }
                    PlayBGM(m_strEndingBGM);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cycles the current map's music list. The first call seeds the cursor with a random entry and
    /// then advances, so the first track played is the one after the random pick. Example: with
    /// list A, B, C and B drawn, C plays first. The cursor is not reset here, so if it is not in a
    /// new map's list, nothing plays.
    /// </summary>
    public void UpdateGamePlayBGM()
    {
        if (IsPlaying(m_strGamePlayBGM) == false)
        {
            CMapManager pMapManager = (CMapManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_MAP_MANAGER); 
            stMapInfo stMapInfo = pMapManager.sMapInfo;

            if (m_strGamePlayBGM == string.Empty)
                m_strGamePlayBGM = stMapInfo.lstBGM[UnityEngine.Random.Range(0, stMapInfo.lstBGM.Count)];

            for (int i = 0; i < stMapInfo.lstBGM.Count; ++i)
            {
                if (stMapInfo.lstBGM[i] == m_strGamePlayBGM)
                {
                    if ((stMapInfo.lstBGM.Count - 1) == i)
                    {
                        m_strGamePlayBGM = stMapInfo.lstBGM[0];
                    }
                    else
                    {
                        m_strGamePlayBGM = stMapInfo.lstBGM[i + 1];
                    }
                    PlayBGM(m_strGamePlayBGM);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same seeding and wrap rules as UpdateGamePlayBGM, over the map's action list.
    /// Returns true whenever that list is non-empty, even when no new track starts.
    /// </summary>
    public bool UpdateActionBGM()
    {
        CMapManager pMapManager = (CMapManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager.GetActionBGM().Count == 0)
            return false;

        if (IsPlaying(m_strActionBGM) == false)
        {
            if (m_strActionBGM == string.Empty)
                m_strActionBGM = pMapManager.GetActionBGM()[UnityEngine.Random.Range(0, pMapManager.GetActionBGM().Count)];

            for (int i = 0; i < pMapManager.GetActionBGM().Count; ++i)
            {
                if (pMapManager.GetActionBGM()[i] == m_strActionBGM)
                {
                    if ((pMapManager.GetActionBGM().Count - 1) == i)
                    {
                        m_strActionBGM = pMapManager.GetActionBGM()[0];
                    }
                    else
                    {
                        m_strActionBGM = pMapManager.GetActionBGM()[i + 1];
                    }
                    PlayBGM(m_strActionBGM);
                    break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Update does not call this method. When invoked, it cycles the result list with the same
    /// cursor rule.
    /// </summary>
    public void UpdateResultBGM()
    {
        if (IsPlaying(m_strResultBGM) == false)
        {

            for (int i = 0; i < CDefine.strListResultBGM.Length; ++i)
            {
                if (CDefine.strListResultBGM[i] == m_strResultBGM)
                {
                    if ((CDefine.strListResultBGM.Length - 1) == i)
                    {
                        m_strResultBGM = CDefine.strListResultBGM[0];
                    }
                    else
                    {
                        m_strResultBGM = CDefine.strListResultBGM[i + 1];
                    }
                    PlayBGM(m_strResultBGM);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stops sources whose name contains BGM, ENV or fan, all matched case-sensitively, so names
    /// with a lower-case bgm are not stopped.
    /// </summary>
    public void StopCheerAll()
    {
        foreach(AudioSource pAudioSource in m_dicSound.Values)
	    {
		    if (pAudioSource == null)
		        continue;

		    if(pAudioSource.name.Contains("BGM") == true || pAudioSource.name.Contains("ENV") == true || pAudioSource.name.Contains("fan") == true)
                pAudioSource.Stop();
	    }
    }

    /// <summary>
    /// Returns the sound key for one motion of a table row, or an empty string when the row or the
    /// motion is missing.
    /// </summary>
    public string GetMotionSound(int iAnimIndex, string strMotion)
    {
        if (!m_dicSoundTable.ContainsKey(iAnimIndex))
            return string.Empty;

        if (!m_dicSoundTable[iAnimIndex].dicMotion.ContainsKey(strMotion))
            return string.Empty;

        return m_dicSoundTable[iAnimIndex].dicMotion[strMotion];
    }
    /// <summary>
    /// An unknown index yields a fresh stSoundTable rather than a stored row.
    /// </summary>
    public stSoundTable GetSoundTable(int iAnimIndex)
    {
        if (!m_dicSoundTable.ContainsKey(iAnimIndex))
            return new stSoundTable();

        return m_dicSoundTable[iAnimIndex];
    }
}
