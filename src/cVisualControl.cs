/*
 * Loads animation tables from an encrypted XML file and keeps per-state motion name lists,
 * per-character animation indices and speeds, and lobby idle-motion sequences; it also takes and
 * stores screenshots. LoadFromFile decrypts the table through WWW on Android in resource mode and
 * on Metro players, or straight from disk elsewhere, then passes the root element to
 * LoadAnimTable. The A00table section must come before A01anim and A02speed, because those only
 * record motions listed there. Screenshot runs coroutines on pUI that capture the frame, save a
 * PNG and record its path. UpdateLobbyMotion walks random lobby motion sequences on unscaled time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

public class CVisualControl : CControl {

#region class
	/// <summary>
	/// One lobby motion: a delay and the inclusive range of lobby-motion-table rows, iStartTable to
	/// iEndTable, that UpdateLobbyMotion steps through.
	/// </summary>
	public struct stLobbyMotion {
		public int	iIndex;
		public string strName;
		public float  fDelayTime;
		public int iStartTable;
		public int iEndTable;
	}
	
	/// <summary>
	/// One step of a lobby motion: its length in unscaled seconds and the motion and sub-state
	/// values handed back to the caller.
	/// </summary>
	public struct stLobbyMotionTable {
		public int iIndex;
		public float fDuration;
		public int iUserMotion;
		public float fSubState;
	}
#endregion class

	/// <summary>
	/// Paths of screenshots taken this session, newest last; GetScreenshotPath and
	/// GoPopupScreenShot read the last entry.
	/// </summary>
	List<string> m_lstScreenshot = new List<string>();
	/// <summary>
	/// Most recent captured or reloaded screenshot texture; it is destroyed before each replacement
	/// and in OnDestroy.
	/// </summary>
	Texture2D m_texCapture = null;

	/// <summary>
	/// A value of 0 means no capture is pending; see Update for how this and m_bCapture interact.
	/// </summary>
	float m_fCaptureTime = 0.0f;
	bool m_bCapture = false;
	/// <summary>
	/// Per-character animation data keyed by the index attribute of A01anim and A02speed rows.
	/// </summary>
	Dictionary<int, CAnimInfo> m_dicAnimInfo = new Dictionary<int, CAnimInfo>();

	/// <summary>
	/// Motion attribute names for each animator state, filled from A00table.
	/// </summary>
	Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion> m_dicAnimMotion = new Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion>();

	public CVisualControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {

	}

	#region init
	/// <summary>
	/// Deletes the saved PNG files as well, so screenshots do not outlive the control.
	/// </summary>
	override public void OnDestroy() {
		UnityEngine.Object.Destroy(m_texCapture);
		m_texCapture = null;
		ClearScreenshot();
		m_lstScreenshot = null;
	}

	/// <summary>
	/// Deletes every file in the Android file path whose extension contains ".png"; it returns
	/// quietly when that folder does not exist.
	/// </summary>
	void ClearScreenshot() {
		string strPath = string.Empty;
		strPath = CSingleton<CFileControl>.Instance.GetAndroidFilePath();

		DirectoryInfo dir = new DirectoryInfo(strPath);
		if(!dir.Exists) {
			return;
		}
		FileInfo[] info = dir.GetFiles();
		for(int i = 0; i < info.Length; i++) {
			if(info[i].Extension.Contains(".png")) {
				info[i].Delete();
			}
		}
		dir = null;
	}

	override public void Init() {

		// Removes screenshots left over from an earlier run before loading shaders.
		ClearScreenshot();
		LoadGameShader();
	}

	override public System.Collections.IEnumerator LoadFromFile() {
		if(GetLoadFromFileComplete()) yield break;
		TryLoadFromFile();

		// The decryption key is a fixed prefix plus the table's file name without extension.
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "anim_table.lkt";

		string strFile = Path.GetFileNameWithoutExtension(strFilePath);

		XElement Xmldoc = null;
		// Android in resource mode and the Metro players fetch the file through WWW and decrypt
		// the downloaded bytes; all other platforms decrypt the file directly from disk.
		if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.eTableLoadingMethod.Resource) ||
			Application.platform == RuntimePlatform.MetroPlayerARM ||
			Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86) {
			using (WWW wwwUrl = new WWW(strFilePath)) {
				yield return wwwUrl;
				// An error is only logged; decryption still runs on whatever bytes came back.
				if (wwwUrl.error != null) {
					CDefine.DebugLog("error : " + wwwUrl.error.ToString());
				}
				Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "YOUR_TABLE_KEY" + Path.GetFileName(strFile)));
                XmlReader xmlReader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(xmlReader);
            }    
		} else {
			Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "YOUR_TABLE_KEY" + Path.GetFileName(strFile)));
            XmlReader xmlReader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(xmlReader);
        }
        

		// Completion is flagged even when no document was produced.
		if(Xmldoc != null) {
			LoadAnimTable(Xmldoc);
		}
		LoadFromFileComplete();
	}

	/// <summary>
	/// Each child of the root is a section chosen by its element name, and unknown names are
	/// ignored. Empty attribute values are skipped everywhere, so fields keep their defaults.
	/// Sections share m_dicAnimMotion and m_dicAnimInfo, which makes their order in the file
	/// matter.
	/// </summary>
	private void LoadAnimTable(XElement Xmldoc) 
  {
		string strMotion = string.Empty;
		CAnimInfo animInfo = null;
		string strProductName = string.Empty;

		IEnumerable<XElement> elmentMd = Xmldoc.Elements();
		foreach (XElement maintable in elmentMd) 
    {
			switch(maintable.Name.ToString())
      {
        // Only the productName attribute is picked up from metadata rows.
        case "metadata":
          IEnumerable<XElement> elmentMetadata = maintable.Elements();
          foreach (XElement rowdata in elmentMetadata)
          {
            IEnumerable<XAttribute> elmentMetaAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentMetaAttribute)
            {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString()) 
              {
                case "productName":
                  strProductName = realdata.Value;
                  break;
              }
            }
          }
          break;
        // Each row maps a state, parsed from index as a byte and cast to e_State, to its motion
        // attribute names motion1, motion2 and so on, read until the first missing number.
        // Example: a row with motion1 and motion2 but no motion3 gives a two-name list. A repeated
        // state index throws on Add.
        case "A00table":
          IEnumerable<XElement> elmentMotions = maintable.Elements();
          foreach (XElement rowdata in elmentMotions) 
          {
            CAnimInfo.stAnimMotion sAnimMotion = new CAnimInfo.stAnimMotion();
            sAnimMotion.lstMotion = new List<string>();
            IEnumerable<XAttribute> elmentMotionAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentMotionAttribute) 
            {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString()) 
              {
                case "index":
                  sAnimMotion.eState = (CAnimatorController.e_State)byte.Parse(realdata.Value);
                  break;
              }
            }
            byte btCount = 1;
            strMotion = "motion" + btCount;
            while (rowdata.Attribute(strMotion) != null)
            {
              sAnimMotion.lstMotion.Add(rowdata.Attribute(strMotion).Value);
              strMotion = "motion" + ++btCount;
            }
            m_dicAnimMotion.Add(sAnimMotion.eState, sAnimMotion);
          }
          break;
        // Rows without a non-empty index are skipped. A row reuses the CAnimInfo already stored
        // under its index, for example one made by an earlier A02speed section, or else starts a
        // new one.
        case "A01anim":
          IEnumerable<XElement> elmentStates = maintable.Elements();
          foreach (XElement rowdata in elmentStates)
          {
            if (rowdata.Attribute("index") == null) continue;
            if (string.IsNullOrEmpty(rowdata.Attribute("index").Value)) continue;
            if(m_dicAnimInfo.ContainsKey(int.Parse(rowdata.Attribute("index").Value))) 
            {
              animInfo = m_dicAnimInfo[int.Parse(rowdata.Attribute("index").Value)];
            }
            else 
            {
              animInfo = new CAnimInfo();
            }
            // Adds an empty name-to-index map for every state from Idle up to Max; Add throws if
            // this CAnimInfo already has them, so an index may appear only once in A01anim.
            for (int j = (int)CAnimatorController.e_State.Idle; j < (int)CAnimatorController.e_State.Max; j++)
            {
              animInfo.dicAnimIndex.Add((CAnimatorController.e_State)j, new Dictionary<string, int>());
            }
            IEnumerable<XAttribute> elmentAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentAttribute) 
            {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString()) 
              {
              case "index":
                animInfo.iIndex = int.Parse(realdata.Value);
                  break;
              case "name":
                animInfo.strName = realdata.Value;
                  break;
              }
            }
            // For each state that has a motion list, every listed motion attribute present and
            // non-empty on the row is stored as an int animation index. Blank motions get no
            // entry, so CheckAnimState reports false for a state with none.
            for (int j = (int)CAnimatorController.e_State.Idle; j < (int)CAnimatorController.e_State.Max; j++)
            {
              if (m_dicAnimMotion.ContainsKey((CAnimatorController.e_State)j))
              {
                for (int k = 0; k < m_dicAnimMotion[(CAnimatorController.e_State)j].lstMotion.Count; k++)
                {
                  strMotion = m_dicAnimMotion[(CAnimatorController.e_State)j].lstMotion[k];
                  if (rowdata.Attribute(strMotion) != null && !string.IsNullOrEmpty(rowdata.Attribute(strMotion).Value))
                  {
                    if (!animInfo.dicAnimIndex[(CAnimatorController.e_State)j].ContainsKey(strMotion))
                      animInfo.dicAnimIndex[(CAnimatorController.e_State)j].Add(strMotion, int.Parse(rowdata.Attribute(strMotion).Value));
                  }
                }
              }
            }
            // Removing and re-adding stores this CAnimInfo under the row's parsed index, replacing
            // any earlier entry.
            if (m_dicAnimInfo.ContainsKey(animInfo.iIndex))
            {
              m_dicAnimInfo.Remove(animInfo.iIndex);
            }
            m_dicAnimInfo.Add(animInfo.iIndex, animInfo);
          }
          break;
        // Follows the same steps as A01anim but fills dicAnimSpeed and uses its own empty-map
        // rule, so an index may appear once per section. A missing or blank motion attribute gets
        // speed 1.0, so every listed motion of a known state has a speed. Example: motion1="1.5"
        // and no motion2 give {motion1: 1.5, motion2: 1.0}.
        case "A02speed":
          IEnumerable<XElement> elmentSpeeds = maintable.Elements();
          foreach (XElement rowdata in elmentSpeeds) 
          {
            if (rowdata.Attribute("index") == null) continue;;
            if (string.IsNullOrEmpty(rowdata.Attribute("index").Value)) continue;
            if(m_dicAnimInfo.ContainsKey(int.Parse(rowdata.Attribute("index").Value)))
            {
              animInfo = m_dicAnimInfo[int.Parse(rowdata.Attribute("index").Value)];
            }
            else 
            {
              animInfo = new CAnimInfo();
            }
            for (int j = (int)CAnimatorController.e_State.Idle; j < (int)CAnimatorController.e_State.Max; j++)
            {
              animInfo.dicAnimSpeed.Add((CAnimatorController.e_State)j, new Dictionary<string, float>());
            }
            IEnumerable<XAttribute> elmentAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentAttribute) 
            {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString()) 
              {
                case "index":
                  animInfo.iIndex = int.Parse(realdata.Value);
                  break;
                case "name":
                  animInfo.strName = realdata.Value;
                  break;
              }
            }
            for (int j = (int)CAnimatorController.e_State.Idle; j < (int)CAnimatorController.e_State.Max; j++)
            {
              if (m_dicAnimMotion.ContainsKey((CAnimatorController.e_State)j))
              {
                for (int k = 0; k < m_dicAnimMotion[(CAnimatorController.e_State)j].lstMotion.Count; k++)
                {
                  strMotion = m_dicAnimMotion[(CAnimatorController.e_State)j].lstMotion[k];
                  if (rowdata.Attribute(strMotion) != null && !string.IsNullOrEmpty(rowdata.Attribute(strMotion).Value))
                  {
                    if (!animInfo.dicAnimSpeed[(CAnimatorController.e_State)j].ContainsKey(strMotion))
                    {
                      // Invariant culture makes a decimal point parse the same on devices whose
                      // locale uses a comma.
                      float fAnimationSpeed = float.Parse(rowdata.Attribute(strMotion).Value, CultureInfo.InvariantCulture);
                      animInfo.dicAnimSpeed[(CAnimatorController.e_State)j].Add(strMotion, fAnimationSpeed);
                    }
                  }
                  else
                  {
                    if (!animInfo.dicAnimSpeed[(CAnimatorController.e_State)j].ContainsKey(strMotion))
                      animInfo.dicAnimSpeed[(CAnimatorController.e_State)j].Add(strMotion, 1.0f);
                  }
                }
              }
            }
            if (m_dicAnimInfo.ContainsKey(animInfo.iIndex))
            {
              m_dicAnimInfo.Remove(animInfo.iIndex);
            }
            m_dicAnimInfo.Add(animInfo.iIndex, animInfo);
          }
          break;
        // Lobby motions keyed by index; the first row with a given index is kept and later
        // duplicates are only logged. Blank attributes leave the struct's defaults of 0 or null.
        case "A03lobbyMotion":
          IEnumerable<XElement> elmentLobbyMotions = maintable.Elements();
          foreach (XElement rowdata in elmentLobbyMotions)
          {
            stLobbyMotion sLobbyMotion = new stLobbyMotion();
            IEnumerable<XAttribute> elmentLobbyMotionAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentLobbyMotionAttribute) {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString()) {
                case "index":
                  sLobbyMotion.iIndex = int.Parse(realdata.Value);
                  break;
                case "name":
                  sLobbyMotion.strName = realdata.Value;
                  break;
                case "delayTime":
                  sLobbyMotion.fDelayTime = float.Parse(realdata.Value, CultureInfo.InvariantCulture);
                  break;
                case "startTable":
                  sLobbyMotion.iStartTable = int.Parse(realdata.Value);
                  break;
                case "endTable":
                  sLobbyMotion.iEndTable = int.Parse(realdata.Value);
                  break;
              }
            }
            if (!m_dicLobbyMotion.ContainsKey(sLobbyMotion.iIndex))
            {
              m_dicLobbyMotion.Add(sLobbyMotion.iIndex, sLobbyMotion);
            }
            else
            {
              CDefine.DebugLog("m_dicLobbyMotion 중복키:" + sLobbyMotion.iIndex);
            }
          }
          break;
        // Lobby motion steps keyed by index, with the same first-row-wins rule for duplicates.
        case "A04lobbyMotionTable":
          IEnumerable<XElement> elmentLobbyMotionTables = maintable.Elements();
          foreach (XElement rowdata in elmentLobbyMotionTables)
          {
            stLobbyMotionTable sLobbyMotion = new stLobbyMotionTable();
            IEnumerable<XAttribute> elmentLobbyMotionTableAttribute = rowdata.Attributes();
            foreach (XAttribute realdata in elmentLobbyMotionTableAttribute)
            {
              if (string.IsNullOrEmpty(realdata.Value)) continue;
              switch(realdata.Name.ToString())
              {
                case "index":
                  sLobbyMotion.iIndex = int.Parse(realdata.Value);
                  break;
                case "duration":
                  sLobbyMotion.fDuration = float.Parse(realdata.Value, CultureInfo.InvariantCulture);
                  break;
                case "userMotion":
                  sLobbyMotion.iUserMotion = int.Parse(realdata.Value);
                  break;
                case "subState":
                  sLobbyMotion.fSubState = float.Parse(realdata.Value, CultureInfo.InvariantCulture);
                  break;
              }
            }
            if (!m_dicLobbyMotionTable.ContainsKey(sLobbyMotion.iIndex))
            {
              m_dicLobbyMotionTable.Add(sLobbyMotion.iIndex, sLobbyMotion);
            }
            else
            {
              CDefine.DebugLog("m_dicLobbyMotionTable 중복키:" + sLobbyMotion.iIndex);
            }
          }
          break;
      }
		}
    // Empties the parsed tree once its data has been copied into the dictionaries.
    Xmldoc.RemoveAll();
    Xmldoc = null;
	}
	#endregion init

	#region update
	/// <summary>
	/// Once Time.time passes a nonzero m_fCaptureTime, this clears the time and sets m_bCapture;
	/// the next call clears m_bCapture again, so the flag stays true for exactly one update.
	/// </summary>
	public override void Update() {

		if(m_bCapture == false && m_fCaptureTime != 0.0f && m_fCaptureTime < Time.time) {
			m_fCaptureTime = 0.0f;
			m_bCapture = true;
		} else if(m_bCapture == true) {
			m_bCapture = false;		
		}
	}

	/// <summary>
	/// Instantiates the Shader/Shader_1 prefab, keeps it across scene loads, and loads through
	/// ResourceSwitcher every shader used by the materials of its first child MeshRenderer.
	/// </summary>
	void LoadGameShader() {
		GameObject pShaderObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Shader/Shader_1"));
		UnityEngine.Object.DontDestroyOnLoad(pShaderObj);

		MeshRenderer render = pShaderObj.GetComponentInChildren<MeshRenderer>();
		for(int i=0; i<render.materials.Length; i++) {
			ResourceSwitcher.Load(render.materials[i].shader.name , typeof(Shader));
		}
	}

	#region 편의성 함수
	
	/// <summary>
	/// Returns null for an unknown index.
	/// </summary>
	public CAnimInfo GetAnimInfo(int iIndex)
  {
    return m_dicAnimInfo.ContainsKey(iIndex) ? m_dicAnimInfo[iIndex] : null;
	}
  /// <summary>
  /// True only when that character has at least one animation index recorded for the state from
  /// A01anim.
  /// </summary>
  public bool CheckAnimState(int iIndex, CAnimatorController.e_State eState)
  {
    return (m_dicAnimInfo.ContainsKey(iIndex) && m_dicAnimInfo[iIndex].dicAnimIndex.ContainsKey(eState) && m_dicAnimInfo[iIndex].dicAnimIndex[eState].Keys.Count > 0);
  }

  #region 플랫폼별 스크린 샷

  /// <summary>
  /// Waiting for end of frame lets ReadPixels read the finished frame. The whole screen is copied
  /// into a new texture, saved as PNG in the Android file path and recorded before the popup opens.
  /// The file name is "s" followed by year, month, hour, minute and second joined without
  /// separators or padding, then ".png".
  /// </summary>
  System.Collections.IEnumerator CaptureS2()
  {
    yield return new WaitForEndOfFrame();

    if (m_texCapture != null)
    {
      UnityEngine.Object.Destroy(m_texCapture);
    }

    int width = Screen.width;
    int height = Screen.height;

    m_texCapture = new Texture2D(width, height, TextureFormat.ARGB32, false);
    m_texCapture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
    m_texCapture.Apply();
    string strFile = "s" + DateTime.Now.Year + "" + DateTime.Now.Month + "" + DateTime.Now.Hour + "" + DateTime.Now.Minute + "" + DateTime.Now.Second + ".png";
    string strPath = string.Empty;
    strPath = CSingleton<CFileControl>.Instance.GetAndroidFilePath();
    var bytes = m_texCapture.EncodeToPNG();
    File.WriteAllBytes(strPath + "/" + strFile, bytes);
    m_lstScreenshot.Add(strPath + "/" + strFile);

    pUI.PopupScreenShot();
  }

  /// <summary>
  /// A second capture path: Unity's CaptureScreenshot writes the file, and GoPopupScreenShot waits
  /// for it to appear.
  /// </summary>
  void CaptureS()
  {
    pUI.StartCoroutine(TakeScreenShot());
  }

  /// <summary>
  /// The recorded path is persistentDataPath plus the bare file name passed to CaptureScreenshot,
  /// built the same way as in CaptureS2.
  /// </summary>
  System.Collections.IEnumerator TakeScreenShot()
  {
    yield return new WaitForSeconds(0f);

    string strFile = "s" + DateTime.Now.Year + "" + DateTime.Now.Month + "" + DateTime.Now.Hour + "" + DateTime.Now.Minute + "" + DateTime.Now.Second + ".png";
    string strPath = string.Empty;

    strPath = Application.persistentDataPath;

    Application.CaptureScreenshot(strFile);
    m_lstScreenshot.Add(strPath + "/" + strFile);

    pUI.StartCoroutine(GoPopupScreenShot());
  }

  /// <summary>
  /// Requires at least one recorded path. While the newest file is missing or cannot be opened or
  /// read, it starts a new copy of itself after a zero-second wait and ends, so it retries on later
  /// frames until the file is readable. Then it loads the bytes into a fresh texture and shows the
  /// popup.
  /// </summary>
  System.Collections.IEnumerator GoPopupScreenShot()
  {
    yield return new WaitForSeconds(0f);
    // Runs on every attempt, including each retry.
    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty (string.Empty, pUI);

    if (!File.Exists(m_lstScreenshot[m_lstScreenshot.Count - 1]))
    {
      pUI.StartCoroutine(GoPopupScreenShot());
      yield break;
    }

    if (m_texCapture != null)
    {
      UnityEngine.Object.Destroy(m_texCapture);
    }
    m_texCapture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);

    FileStream fs = null;
    try
    {
      fs = File.OpenRead(m_lstScreenshot[m_lstScreenshot.Count - 1]);
    }
    catch (System.Exception e)
    {
      CDefine.DebugLog(e.Message);
      pUI.StartCoroutine(GoPopupScreenShot());
      yield break;
    }

    byte[] bt = new byte[fs.Length];
    try
    {
      fs.Read(bt, 0, (int)fs.Length);
    }
    catch (Exception e)
    {
      CDefine.DebugLog(e.Message);
      pUI.StartCoroutine(GoPopupScreenShot());
      yield break;
    }

    // LoadImage replaces the contents and can resize the texture to the image, so the screen size
    // given at creation is only a starting size.
    m_texCapture.LoadImage(bt);
    m_texCapture.Apply();
    fs.Close();

    pUI.PopupScreenShot();
  }

  /// <summary>
  /// Starts CaptureS2 on pUI, so the capture happens at the end of the current frame.
  /// </summary>
  public void Screenshot(float fDelay)
  {
    pUI.StartCoroutine(CaptureS2());
  }
  #endregion 플랫폼별 스크린 샷
  /// <summary>
  /// True when no screenshot has been recorded this session.
  /// </summary>
  public bool EmptyScreenshot()
  {
    if (m_lstScreenshot.Count == 0) return true;
    return false;
  }

  /// <summary>
  /// Returns the newest screenshot path, or null when none exists.
  /// </summary>
  public string GetScreenshotPath()
  {
    if (EmptyScreenshot()) return null;
    return m_lstScreenshot[m_lstScreenshot.Count - 1];
  }

  /// <summary>
  /// Can be null before the first capture.
  /// </summary>
  public Texture2D GetScreenshot()
  {
    return m_texCapture;
  }
  #endregion 편의성 함수

  #region get;set;
  /// <summary>
  /// Returns the live list; replacing it changes what GetScreenshotPath and GoPopupScreenShot read.
  /// </summary>
  public List<string> lstScreenshot
	{
		get {
			return m_lstScreenshot;
		} 
		set {
			m_lstScreenshot = value;
		}
	}
	#endregion get;set;


	/// <summary>
	/// Returns the first state, counting up from Idle, whose enum name appears anywhere in
	/// strMotion; null, empty or unmatched text gives Idle. Because Contains tests substrings, a
	/// state whose name is a prefix of a later state's name wins for text containing the longer
	/// name.
	/// </summary>
	public CAnimatorController.e_State GetAnimAtString(string strMotion) {
		
		if(String.IsNullOrEmpty(strMotion)) {
			return CAnimatorController.e_State.Idle;
		}
		for(CAnimatorController.e_State ii = CAnimatorController.e_State.Idle; ii < CAnimatorController.e_State.Max; ii++) {
			if(strMotion.Contains(ii.ToString())) {
				return ii;
			}
		}
		return CAnimatorController.e_State.Idle;
	}

  /// <summary>
  /// Returns the live dictionary built from A00table.
  /// </summary>
  public Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion> GetDicAnimMotion()
  {
    return m_dicAnimMotion;
  }

  /// <summary>
  /// Lobby motions from A03lobbyMotion; UpdateLobbyMotion picks among keys 1 to Count.
  /// </summary>
  private Dictionary<int, stLobbyMotion> m_dicLobbyMotion = new Dictionary<int, stLobbyMotion>();

  /// <summary>
  /// Lobby motion steps from A04lobbyMotionTable, keyed by row number.
  /// </summary>
  private Dictionary<int, stLobbyMotionTable> m_dicLobbyMotionTable = new Dictionary<int, stLobbyMotionTable>();

  /// <summary>
  /// Current row in m_dicLobbyMotionTable; 0 means no sequence has been picked yet.
  /// </summary>
  private int m_iProgressLobbyMotion;
  /// <summary>
  /// Value of m_fTotalLobbyMotionTime when the current row started.
  /// </summary>
  private float m_fStartTimeLobbyMotion;
  /// <summary>
  /// The lobby motion whose rows are being played; its iEndTable decides when a new pick is made.
  /// </summary>
  private stLobbyMotion m_sLobbyMotion;

  /// <summary>
  /// Unscaled seconds added up since the last reset, so a time scale of 0 does not stall lobby
  /// motions.
  /// </summary>
  private float m_fTotalLobbyMotionTime;
  /// <summary>
  /// With progress back at 0, the next UpdateLobbyMotion picks a new random motion.
  /// </summary>
  public void ResetLobbyMotion()
  {
    m_fTotalLobbyMotionTime = 0;
    m_iProgressLobbyMotion = 0;
    m_fStartTimeLobbyMotion = 0f;
  }

  /// <summary>
  /// Call once per frame; iMotion and fSubState are written only when a row starts and otherwise
  /// keep the caller's values. When the current row's duration has passed, progress moves to the
  /// next row, which is reported while it is within iEndTable. Once past iEndTable, or at 0, a new
  /// motion is picked and its iStartTable row is reported. Example: startTable 3, endTable 4,
  /// durations 2 and 1 give row 3 at t=0, row 4 at t≈2 and a new pick at t≈3.
  /// </summary>
  public void UpdateLobbyMotion(ref int iMotion, ref float fSubState)
  {
    m_fTotalLobbyMotionTime += Time.unscaledDeltaTime;
    if (m_dicLobbyMotionTable.ContainsKey(m_iProgressLobbyMotion))
    {
      stLobbyMotionTable sLobbyMotionTable = m_dicLobbyMotionTable[m_iProgressLobbyMotion];
      if (m_fTotalLobbyMotionTime >= m_fStartTimeLobbyMotion + sLobbyMotionTable.fDuration)
      {
        m_fStartTimeLobbyMotion = m_fTotalLobbyMotionTime;
        m_iProgressLobbyMotion++;
        if (m_sLobbyMotion.iEndTable >= m_iProgressLobbyMotion)
        {
          stLobbyMotionTable sLobbyMotionTable1 = m_dicLobbyMotionTable[m_iProgressLobbyMotion];
          iMotion = sLobbyMotionTable1.iUserMotion;
          fSubState = sLobbyMotionTable1.fSubState;
        }
      }
    }
    if (m_iProgressLobbyMotion == 0 || m_sLobbyMotion.iEndTable < m_iProgressLobbyMotion)
    {
      // Next(0, Count) gives 0 to Count-1, so adding 1 yields 1 to Count; only motions numbered in
      // that range can be chosen, and a number with no entry changes nothing for this call.
      int iRandom = CDefine.randSeed.Next(0, m_dicLobbyMotion.Count) + 1;
      if (m_dicLobbyMotion.ContainsKey(iRandom))
      {
        m_sLobbyMotion = m_dicLobbyMotion[iRandom];
        m_iProgressLobbyMotion = m_sLobbyMotion.iStartTable;
        stLobbyMotionTable sLobbyMotionTable = m_dicLobbyMotionTable[m_iProgressLobbyMotion];
        iMotion = sLobbyMotionTable.iUserMotion;
        fSubState = sLobbyMotionTable.fSubState;
      }
    }
  }

  #endregion

}
