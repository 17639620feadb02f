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
public class GameHost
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

	public const string ServerHost = "127.0.0.1";
	public string DataRoot { get; private set; }
	public string RunDir { get; private set; }
	public int HttpPort { get; private set; }
	public int ChatPort { get; private set; }
	/// <summary>Real milliseconds each frame waits, so that replies from the servers can arrive.</summary>
	public int FrameDelayMs = 2;
	/// <summary>Frames run after each typed command, so that coroutines go on.</summary>
	public int IdleFrames = 5;
	public readonly List<string> Messages = new List<string>();

	static readonly Assembly s_game = typeof(CDefine).Assembly;
	MethodInfo m_stopServers;

	public string Scene => SceneManager.GetActiveScene().name;

	/// <summary>Starts everything and loads the first scene.</summary>
	public void Start(string strFirstScene = "Title", string strRunDir = null)
	{
		StartServers();
		DataRoot = Path.Combine(AppContext.BaseDirectory, "data");
		RunDir = Path.GetFullPath(strRunDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "run"));
		string strStreaming = Path.Combine(RunDir, "StreamingAssets");
		PackTables(Path.Combine(DataRoot, "StreamingAssets"), strStreaming);
		EngineLoop.SetFolders(RunDir, strStreaming, DataRoot);
		EngineLoop.SceneBuilder = BuildScene;
		SceneManager.LoadScene(strFirstScene);
		Frames(1);
	}

	public void Stop()
	{
		m_stopServers?.Invoke(null, null);
	}

	void StartServers()
	{
		HttpPort = Port("GAME_HTTP_PORT");
		ChatPort = Port("GAME_CHAT_PORT");
		Type tServers = null;
		try { tServers = Assembly.Load("Servers").GetTypes().FirstOrDefault(t => t.Name == "StandInServers"); } catch (Exception) { }
		if (tServers == null)
			Say("no stand-in servers in the build (type StandInServers in stubs/Servers)");
		else
		{
			tServers.GetMethod("Start").Invoke(null, new object[] { ServerHost, HttpPort, ChatPort });
			m_stopServers = tServers.GetMethod("Stop");
		}
		CDefine.SetServers(ServerHost, (ushort)HttpPort, (ushort)ChatPort);
	}

	static int Port(string strSetting)
	{
		string strValue = Environment.GetEnvironmentVariable(strSetting);
		if (!string.IsNullOrEmpty(strValue))
			return int.Parse(strValue);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return iPort;
	}

	/// <summary>
	/// Unity's build step for StreamingAssets: copies data/StreamingAssets to the run folder,
	/// writing the files named in keys.txt ("plain-file packed-file key") CBitcryptor-encrypted.
	/// </summary>
	static void PackTables(string strFrom, string strTo)
	{
		Directory.CreateDirectory(strTo);
		if (!Directory.Exists(strFrom))
			return;
		var dicKeys = new Dictionary<string, string[]>();
		string strKeys = Path.Combine(strFrom, "keys.txt");
		if (File.Exists(strKeys))
			foreach (string strLine in File.ReadAllLines(strKeys))
			{
				string[] tok = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (tok.Length == 3 && !tok[0].StartsWith("#"))
					dicKeys[tok[0]] = tok;
			}
		foreach (string strFile in Directory.GetFiles(strFrom, "*", SearchOption.AllDirectories))
		{
			string strRel = Path.GetRelativePath(strFrom, strFile).Replace('\\', '/');
			if (strRel == "keys.txt")
				continue;
			string[] tok;
			string strOut = Path.Combine(strTo, dicKeys.TryGetValue(strRel, out tok) ? tok[1] : strRel);
			Directory.CreateDirectory(Path.GetDirectoryName(strOut));
			if (tok != null)
				CBitcryptor.EncryptByteToFile(File.ReadAllBytes(strFile), strOut, tok[2]);
			else
				File.Copy(strFile, strOut, true);
		}
	}

	/// <summary>Builds a scene: its view data/Views/Scenes/NAME.txt (the UI root) and its drivers.</summary>
	void BuildScene(string strScene)
	{
		string strName = strScene.StartsWith("5_") ? strScene.Substring(2) : strScene;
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
		go.SetActive(true);
	}

	void Say(string strMessage)
	{
		Messages.Add(strMessage);
		Console.Error.WriteLine("host: " + strMessage);
	}

	public void Frames(int iCount)
	{
		for (int i = 0; i < iCount && !EngineLoop.QuitRequested; ++i)
		{
			EngineLoop.Frame();
			if (FrameDelayMs > 0)
				Thread.Sleep(FrameDelayMs);
		}
	}

	/// <summary>Runs one typed command and returns what it prints.</summary>
	public string Command(string strLine)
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
			case "type":
				UIInput input = go != null ? go.GetComponent<UIInput>() : null;
				if (input == null)
					return "no active input " + (tok.Length > 1 ? tok[1] : string.Empty) + "\n";
				input.value = tok.Length > 2 ? tok[2] : string.Empty;
				break;
			case "ui":
				strResult = Screen();
				break;
			case "quit":
				EngineLoop.QuitRequested = true;
				return string.Empty;
			default:
				return "commands: frames N, click NAME, press NAME, release NAME, type NAME TEXT, ui, quit\n";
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

	/// <summary>The scene and every active widget: labels with their text, sprites with their sprite, buttons.</summary>
	public string Screen()
	{
		var sb = new StringBuilder("scene " + Scene + "\n");
		foreach (GameObject go in AllActive())
		{
			UILabel label = go.GetComponent<UILabel>();
			UISprite sprite = go.GetComponent<UISprite>();
			if (label != null)
				sb.Append("  " + go.name + " label \"" + label.text + "\"\n");
			else if (sprite != null)
				sb.Append("  " + go.name + " sprite " + sprite.spriteName + "\n");
			else if (go.GetComponent<UIButton>() != null || go.GetComponent<UIButtonMessage>() != null)
				sb.Append("  " + go.name + " button\n");
		}
		return sb.ToString();
	}
}
