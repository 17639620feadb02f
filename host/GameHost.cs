using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity's part for the game in Assembly-CSharp: starts the stand-in servers and points the
/// game's addresses at them, sets the folders, packs the tables, builds each scene the game loads
/// (its view and its driver components), steps frames and plays typed touches.
/// </summary>
public static class GameHost
{
	/// <summary>Scene name -> its driver components (type names in Assembly-CSharp).</summary>
	public static readonly Dictionary<string, string[]> SceneTable = new Dictionary<string, string[]>
	{
		{ "Title", new[] { "CTitleUI" } },
		{ "Opening", new[] { "COpeningUI" } },
		{ "Loading", new[] { "CLoadingUI" } },
		{ "GamePlay", new[] { "CGamePlay", "CGamePlayUI" } },
		{ "Chaos", new[] { "CGamePlay", "CGamePlayUI" } },
		{ "GuildRaid", new[] { "CGamePlay", "CGamePlayUI" } },
		{ "Ending", new[] { "CEndingUI" } },
		{ "Editor", new[] { "CSoundEditorUI" } },
	};

	/// <summary>Scene name the code loads -> the scene that stands for it (the Ending's "main_ver2", a main scene not in src: the Loading scene, the game's way to its main map).</summary>
	public static readonly Dictionary<string, string> SceneAlias = new Dictionary<string, string>
	{
		{ "main_ver2", "Loading" },
	};

	/// <summary>Scene name -> the scene's other objects: each type on its own root named after it.</summary>
	public static readonly Dictionary<string, string[]> SceneObjects = new Dictionary<string, string[]>
	{
		{ "Title", new[] { "JoypadManager" } },
	};

	/// <summary>The servers' address (setting GAME_SERVER_HOST, an address of this machine; default the loopback).</summary>
	public static readonly string ServerHost = CDefine.Setting("GAME_SERVER_HOST", "127.0.0.1");
	public static string DataRoot { get; private set; }
	public static string RunDir { get; private set; }
	public static int HttpPort { get; private set; }
	public static int ChatPort { get; private set; }
	/// <summary>Real milliseconds each frame waits, so that replies from the servers can arrive.</summary>
	public static int FrameDelayMs = 2;
	/// <summary>Frames run after each typed command, so that coroutines go on.</summary>
	public static int IdleFrames = 5;
	public static readonly List<string> Messages = new List<string>();

	static readonly Assembly s_game = typeof(CDefine).Assembly;
	/// <summary>The game's classes whose static values the game changes as it plays (scene names, server settings, loaded resources).</summary>
	static readonly Type[] s_arrStaticState = { typeof(CDefine), typeof(ResourceSwitcher) };
	static Dictionary<FieldInfo, object> s_dicStaticStart;
	static MethodInfo s_stopServers;

	public static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>
	/// Starts a fresh game in strRunDir (default: setting GAME_DATA_DIR, else ./run): the servers
	/// (once per process), a reset engine and game singletons, the packed tables, the first scene.
	/// </summary>
	public static void Start(string strRunDir = null, string strFirstScene = "Title")
	{
		if (HttpPort == 0)
			StartServers();
		CSingleton<CNetClient>.Instance.Close();
		EngineLoop.Reset();
		EngineLoop.QuitRequested = false;
		ClearSingletons();
		ResetStaticState();
		CDefine.SetServers(ServerHost, (ushort)HttpPort, (ushort)ChatPort);
		Messages.Clear();
		DataRoot = Path.Combine(AppContext.BaseDirectory, "data");
		RunDir = Path.GetFullPath(strRunDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "run"));
		// Where the Android player reads its tables: the files folder's Assets/StreamingAssets (ResourceSwitcher).
		string strStreaming = Path.Combine(RunDir, "Assets", "StreamingAssets");
		PackTables(Path.Combine(DataRoot, "StreamingAssets"), strStreaming);
		EngineLoop.SetFolders(RunDir, strStreaming, DataRoot);
		EngineLoop.SceneBuilder = BuildScene;
		// In place of the patch scene (not in src): the game servers' list from the HTTP server, and the first one picked.
		try
		{
			SelectServerManager pServers = SelectServerManager.newInstance;
			pServers.SetServerInfo(new System.Net.Http.HttpClient().GetStringAsync(CDefine.SERVER_URL + "serverlist").Result);
			pServers.SelectServerOK(pServers.GetServerList()[0].iIndex);
		}
		catch (Exception e) { Say("no server list: " + e.Message); }
		// Also the patch scene's part: a first scene other than the title finds the client ready, its controls' tables loaded.
		if (strFirstScene != "Title")
		{
			CSingleton<CClient>.Instance.Init();
			for (int i = 0; i < 300 && !CSingleton<CClient>.Instance.IsControlLoadComplete(); ++i)
				Frames(1);
		}
		SceneManager.LoadScene(strFirstScene);
		Frames(1);
		// ... and hands the client the scene's UI, as every scene's Awake does (the Editor's does not); the account and the
		// player's save are read then, before the scene's Start, as they are at the title.
		if (strFirstScene != "Title")
		{
			CSingleton<CClient>.Instance.Init();
			CSingleton<CClient>.Instance.Update();
		}
	}

	public static void Stop()
	{
		s_stopServers?.Invoke(null, null);
		s_stopServers = null;
		HttpPort = 0;
	}

	static void StartServers()
	{
		HttpPort = Port("GAME_HTTP_PORT");
		ChatPort = Port("GAME_CHAT_PORT", HttpPort);
		// Another host's servers already there (its ports given): this game joins them as another player.
		if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HTTP_PORT")))
			try
			{
				new TcpClient(ServerHost, HttpPort).Dispose();
				Say("joining the servers at " + ServerHost + ":" + HttpPort + " and :" + ChatPort);
				return;
			}
			catch (SocketException) { }
		Type tServers = null;
		try { tServers = Assembly.Load("Servers").GetTypes().FirstOrDefault(t => t.Name == "StandInServers"); } catch (Exception) { }
		if (tServers == null)
			Say("no stand-in servers in the build (type StandInServers in stubs/Servers)");
		else
		{
			tServers.GetMethod("Start").Invoke(null, new object[] { ServerHost, HttpPort, ChatPort });
			s_stopServers = tServers.GetMethod("Stop");
		}
	}

	/// <summary>
	/// A fresh game starts the static values of s_arrStaticState as the first start found them, as a
	/// new process would, and loads its resources anew.
	/// </summary>
	static void ResetStaticState()
	{
		if (s_dicStaticStart == null)
			s_dicStaticStart = s_arrStaticState.SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				.Where(f => !f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
				.ToDictionary(f => f, f => f.GetValue(null));
		foreach (KeyValuePair<FieldInfo, object> kv in s_dicStaticStart)
			kv.Key.SetValue(null, kv.Value);
		ResourceSwitcher.ClearResourceFactory();
	}

	/// <summary>Forgets every CSingleton / CSingletonMono instance, so the next use makes a new one.</summary>
	static void ClearSingletons()
	{
		foreach (Type t in s_game.GetTypes().Concat(typeof(MonoBehaviour).Assembly.GetTypes()))
			foreach (Type tGeneric in new[] { typeof(CSingleton<>), typeof(CSingletonMono<>) })
			{
				if (t.IsGenericTypeDefinition || t.IsAbstract && t.IsSealed)
					continue;
				try { tGeneric.MakeGenericType(t).GetField("s_pInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }
				catch (Exception) { }
			}
	}

	// The setting's port, else a free one other than iTaken (a port freed again may be handed out twice).
	static int Port(string strSetting, int iTaken = 0)
	{
		string strValue = Environment.GetEnvironmentVariable(strSetting);
		if (!string.IsNullOrEmpty(strValue))
			return int.Parse(strValue);
		int iPort;
		do
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
		} while (iPort == iTaken);
		return iPort;
	}

	/// <summary>
	/// Unity's build step for StreamingAssets: each line of data/StreamingAssets/keys.txt
	/// ("relative-path key-prefix [CEncryptor]") turns the plain relative-path.xml into the run
	/// folder's relative-path, encrypted with key prefix + file name without extension (CBitcryptor
	/// unless marked). Other files are copied as they are.
	/// </summary>
	static void PackTables(string strFrom, string strTo)
	{
		Directory.CreateDirectory(strTo);
		if (!Directory.Exists(strFrom))
			return;
		var setPacked = new HashSet<string> { "keys.txt" };
		string strKeys = Path.Combine(strFrom, "keys.txt");
		foreach (string strLine in File.Exists(strKeys) ? File.ReadAllLines(strKeys) : new string[0])
		{
			string[] tok = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (tok.Length < 2 || tok[0].StartsWith("#"))
				continue;
			string strPlain = Path.Combine(strFrom, tok[0] + ".xml");
			if (!File.Exists(strPlain))
				continue;
			setPacked.Add(tok[0] + ".xml");
			string strOut = Path.Combine(strTo, tok[0]);
			Directory.CreateDirectory(Path.GetDirectoryName(strOut));
			string strKey = tok[1] + Path.GetFileNameWithoutExtension(tok[0]);
			if (tok.Length > 2 && tok[2] == "CEncryptor")
				CEncryptor.EncryptByteToFile(File.ReadAllBytes(strPlain), strOut, strKey);
			else
				CBitcryptor.EncryptByteToFile(File.ReadAllBytes(strPlain), strOut, strKey);
		}
		foreach (string strFile in Directory.GetFiles(strFrom, "*", SearchOption.AllDirectories))
		{
			string strRel = Path.GetRelativePath(strFrom, strFile).Replace('\\', '/');
			if (setPacked.Contains(strRel))
				continue;
			string strOut = Path.Combine(strTo, strRel);
			Directory.CreateDirectory(Path.GetDirectoryName(strOut));
			File.Copy(strFile, strOut, true);
		}
	}

	/// <summary>Builds a scene: its view data/Views/Scenes/NAME.txt (the UI root) and its drivers.</summary>
	static void BuildScene(string strScene)
	{
		string strName = strScene.StartsWith("5_") ? strScene.Substring(2) : strScene;
		strName = SceneAlias.TryGetValue(strName, out string strAlias) ? strAlias : strName;
		GameObject goView = EngineLoop.BuildView("Scenes/" + strName);
		string[] arrDriver;
		if (!SceneTable.TryGetValue(strName, out arrDriver))
		{
			Say("scene " + strScene + " has no driver");
			return;
		}
		// The drivers wake once their scene fields are set, as in a loaded scene.
		var go = new GameObject(strName);
		go.SetActive(false);
		foreach (string strType in arrDriver)
		{
			Type t = s_game.GetType(strType);
			if (t == null)
			{
				Say("scene " + strScene + ": driver " + strType + " is not in the build");
				continue;
			}
			Component c = go.AddComponent(t);
			FieldInfo f = t.GetField("m_goUIRoot");
			if (f != null && goView != null)
				f.SetValue(c, goView);
		}
		// The scene's buttons that name a function without a target send it to the scene's script.
		if (goView != null)
			foreach (UIButtonMessage msg in goView.GetComponentsInChildren<UIButtonMessage>(true))
				if (msg.target == null && !string.IsNullOrEmpty(msg.functionName))
					msg.target = go;
		go.SetActive(true);

		// A scene object that keeps itself across loads is there once, as the scene's own copy.
		string[] arrObject;
		if (SceneObjects.TryGetValue(strName, out arrObject))
			foreach (string strType in arrObject)
			{
				Type t = s_game.GetType(strType);
				if (t != null && UnityEngine.Object.FindObjectOfType(t) == null)
					new GameObject(strType).AddComponent(t);
			}
	}

	static void Say(string strMessage)
	{
		Messages.Add(strMessage);
		Console.Error.WriteLine("host: " + strMessage);
	}

	public static void Frames(int iCount)
	{
		for (int i = 0; i < iCount && !EngineLoop.QuitRequested; ++i)
		{
			EngineLoop.Frame();
			if (FrameDelayMs > 0)
				Thread.Sleep(FrameDelayMs);
		}
	}

	/// <summary>Runs one typed command and returns what it prints.</summary>
	public static string Run(string strLine)
	{
		string[] tok = strLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (tok.Length == 0)
			return string.Empty;
		string strResult = string.Empty;
		GameObject go = tok.Length > 1 ? FindActive(tok[1]) : null;
		switch (tok[0])
		{
			case "frames":
				Frames(tok.Length > 1 ? int.Parse(tok[1]) : 1);
				return string.Empty;
			case "click":
			case "press":
			case "release":
				if (go == null)
					return "no active " + (tok.Length > 1 ? tok[1] : "widget") + "\n";
				// As NGUI's UICamera: a click is a press, a release and the click.
				if (tok[0] != "release") go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				if (tok[0] != "press") go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				if (tok[0] == "click") go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			case "drag":
				// As NGUI's UICamera while a touch held on the widget moves: OnDrag with the move in pixels.
				if (go == null)
					return "no active " + (tok.Length > 1 ? tok[1] : "widget") + "\n";
				string[] arrDelta = (tok.Length > 2 ? tok[2] : "0 0").Split(' ', StringSplitOptions.RemoveEmptyEntries);
				go.SendMessage("OnDrag", new Vector2(float.Parse(arrDelta[0]), float.Parse(arrDelta[1])), SendMessageOptions.DontRequireReceiver);
				break;
			case "pad":
				// A gamepad plugged in under that name; with no name, its slot empties (unplugged).
				Input.joystickNames = new[] { strLine.Trim().Substring(3).Trim() };
				break;
			case "button":
				// Gamepad button N pushed for a frame, then let go.
				Input.SetKey("joystick button " + tok[1], true);
				Frames(1);
				Input.SetKey("joystick button " + tok[1], false);
				break;
			case "tilt":
				// The gamepad's left stick held at X Y (-1..1; 0 0 lets it go back).
				Input.SetAxis("X axis", float.Parse(tok[1]));
				Input.SetAxis("Y axis", float.Parse(tok[2]));
				break;
			case "type":
				UIInput input = go != null ? go.GetComponent<UIInput>() : null;
				if (input == null)
					return "no active input " + (tok.Length > 1 ? tok[1] : string.Empty) + "\n";
				input.value = tok.Length > 2 ? tok[2] : string.Empty;
				break;
			case "tap":
				// A touch on the screen itself: began for a frame, ended for a frame.
				Input.touches = new[] { new Touch { fingerId = 0, phase = TouchPhase.Began, tapCount = 1 } };
				Frames(1);
				Input.touches = new[] { new Touch { fingerId = 0, phase = TouchPhase.Ended, tapCount = 1 } };
				Frames(1);
				Input.touches = new Touch[0];
				break;
			case "ui":
				strResult = Screen();
				break;
			case "quit":
				// As a phone ends the app: the game hears the pause and the quit (and saves), then the program ends.
				EngineLoop.ApplicationQuit();
				return string.Empty;
			default:
				return "commands: frames N, click NAME, press NAME, release NAME, drag NAME DX DY, type NAME TEXT, tap, pad [NAME], button N, tilt X Y, ui, quit\n";
		}
		Frames(IdleFrames);
		return strResult;
	}

	static IEnumerable<GameObject> ActiveTree(GameObject go)
	{
		if (!go.activeInHierarchy)
			yield break;
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject g in ActiveTree(child.gameObject))
				yield return g;
	}

	static IEnumerable<GameObject> AllActive() => EngineLoop.Roots.SelectMany(ActiveTree);

	public static GameObject FindActive(string strName) => AllActive().FirstOrDefault(g => g.name == strName);

	/// <summary>The scene and every active widget: labels with their text, sprites with their sprite (and how full a bar is), toggles on or off, buttons; each playing sound with its clip.</summary>
	public static string Screen()
	{
		var sb = new StringBuilder("scene " + Scene + "\n");
		foreach (GameObject go in AllActive())
		{
			UILabel label = go.GetComponent<UILabel>();
			UISprite sprite = go.GetComponent<UISprite>();
			if (label != null)
				sb.Append("  " + go.name + " label \"" + label.text + "\"\n");
			else if (sprite != null)
				sb.Append("  " + go.name + " sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("0.00") : string.Empty) + "\n");
			else if (go.GetComponent<UIToggle>() != null)
				sb.Append("  " + go.name + " toggle " + (go.GetComponent<UIToggle>().value ? "on" : "off") + "\n");
			else if (go.GetComponent<UIButton>() != null || go.GetComponent<UIButtonMessage>() != null)
				sb.Append("  " + go.name + " button\n");
			AudioSource audio = go.GetComponent<AudioSource>();
			if (audio != null && audio.isPlaying)
				sb.Append("  " + go.name + " plays " + (audio.clip == null ? "nothing" : audio.clip.name) + (audio.mute ? " (muted)" : "") + "\n");
		}
		return sb.ToString();
	}
}
