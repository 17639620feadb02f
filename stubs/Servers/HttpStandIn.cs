// Stand-in for the game's HTTP server: answers each form `cmd` posted to ACCOUNT_URL (index.php)
// the way CWebManager.Send reads it (gzip body of row sets of string values, each set one
// strSection; PDO-ERRORCODE and PDO-DATAROWS headers), the time URLs from the clock (body of
// servertime.php, DATE header of time1..3), the list of game servers (serverlist), and files under
// cdn/ from the folder GAME_CDN_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public partial class HttpStandIn
{
	readonly ServerState m_state;
	readonly HttpListener m_listener = new HttpListener();
	readonly string m_strUrl;
	Thread m_thread;

	/// <summary>One answer: its row sets, each a list of rows (field name to string value).</summary>
	public class Reply : List<List<Dictionary<string, string>>>
	{
		/// <summary>Adds a row to the set of its section (the row's first pair names the section).</summary>
		public Reply Row(params object[] pairs)
		{
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				row[(string)pairs[i]] = Str(pairs[i + 1]);
			string strSection;
			row.TryGetValue("strSection", out strSection);
			List<Dictionary<string, string>> set = strSection == null ? null : Find(s => s.Count > 0 && s[0].ContainsKey("strSection") && s[0]["strSection"] == strSection);
			if (set == null)
			{
				set = new List<Dictionary<string, string>>();
				Add(set);
			}
			set.Add(row);
			return this;
		}

		public int Rows() { return this.Sum(s => s.Count); }
	}

	public static string Str(object value)
	{
		if (value == null)
			return string.Empty;
		if (value is bool)
			return (bool)value ? "1" : "0";
		if (value is DateTime)
			return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
		if (value is Enum)
			return Convert.ToInt64(value).ToString();
		return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public HttpStandIn(ServerState state, string strHost, int iPort)
	{
		m_state = state;
		m_listener.Prefixes.Add(m_strUrl = "http://" + strHost + ":" + iPort + "/");
		InitCommands();
	}

	public void Start()
	{
		m_listener.Start();
		m_thread = new Thread(Run);
		m_thread.IsBackground = true;
		m_thread.Name = "http stand-in";
		m_thread.Start();
	}

	public void Stop()
	{
		try { m_listener.Stop(); m_listener.Close(); } catch (Exception) { }
	}

	void Run()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = m_listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(context));
		}
	}

	void Serve(HttpListenerContext context)
	{
		try
		{
			HttpListenerResponse res = context.Response;
			string strPath = context.Request.Url.AbsolutePath.Trim('/');
			res.Headers["Date"] = (DateTime.UtcNow + StandInServers.TestClockShift).ToString("r");
			lock (m_state.Lock)
				m_state.Asked("/" + strPath);
			if (strPath.StartsWith("cdn"))
			{
				ServeFile(res, strPath.Substring(3).TrimStart('/'));
				return;
			}
			if (strPath == "serverlist")
			{
				// The list of game servers that the patch scene reads: both are served here, each with its own save file
				// and its name's text code (language table). The game finds its saves by a name that holds the save file's
				// name and takes every digit as the file's number, so neither name holds the other or a digit.
				Reply list = new Reply();
				for (int i = 1; i <= 2; ++i)
					list.Row("strSection", "SERVER_INFO", "iIndex", i, "btDefault", i, "bActive", 1, "strName", "Hunters " + i, "iNameCode", 32000010 + i, "btOrder", i,
						"strAddress", m_strUrl + "index.php", "strSaveFile", i == 1 ? "link" : "hunt", "strSaveFileRetail", i == 1 ? "link" : "hunt", "strCountry", string.Empty);
				Write(res, Encoding.UTF8.GetBytes(ToJson(list)), list.Rows());
				return;
			}
			if (strPath.StartsWith("servertime"))
			{
				Write(res, Gzip(Encoding.ASCII.GetBytes(Now.ToString("yyyy-MM-dd HH:mm:ss"))), 1);
				return;
			}
			if (strPath.StartsWith("time"))
			{
				Write(res, Gzip(Encoding.ASCII.GetBytes((DateTime.UtcNow + StandInServers.TestClockShift).ToString("r"))), 1);
				return;
			}

			string strBody;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				strBody = reader.ReadToEnd();
			Dictionary<string, string> form = ParseForm(strBody.Length > 0 ? strBody : context.Request.Url.Query.TrimStart('?'));
			string strCmd;
			form.TryGetValue("cmd", out strCmd);
			Reply reply = null;
			Func<Dictionary<string, string>, Reply> handler;
			if (strCmd != null && m_dicCommand.TryGetValue(strCmd, out handler))
			{
				lock (m_state.Lock)
				{
					m_state.Asked(strCmd);
					reply = handler(form);
				}
			}
			else if (strCmd != null && strCmd.StartsWith("billing_"))
			{
				reply = Billing(form);
			}
			if (reply == null)
			{
				// Nothing to answer: no rows, which the client takes as "stop here".
				Write(res, new byte[0], 0);
				return;
			}
			Write(res, Gzip(Encoding.ASCII.GetBytes(ToJson(reply))), Math.Max(1, reply.Rows()));
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("http stand-in: " + e);
			try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
		}
	}

	void Write(HttpListenerResponse res, byte[] body, int iRows)
	{
		res.Headers["PDO-ERRORCODE"] = "00000";
		res.Headers["PDO-DATAROWS"] = iRows.ToString();
		res.ContentType = "application/octet-stream";
		res.ContentLength64 = body.Length;
		res.OutputStream.Write(body, 0, body.Length);
		res.Close();
	}

	void ServeFile(HttpListenerResponse res, string strFile)
	{
		string strDir = Environment.GetEnvironmentVariable("GAME_CDN_DIR");
		string strPath = string.IsNullOrEmpty(strDir) ? null : Path.GetFullPath(Path.Combine(strDir, strFile));
		if (strPath == null || !strPath.StartsWith(Path.GetFullPath(strDir)) || !File.Exists(strPath))
		{
			res.StatusCode = 404;
			res.Close();
			return;
		}
		byte[] body = File.ReadAllBytes(strPath);
		res.ContentLength64 = body.Length;
		res.OutputStream.Write(body, 0, body.Length);
		res.Close();
	}

	static byte[] Gzip(byte[] data)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (GZipStream gz = new GZipStream(ms, CompressionLevel.Fastest, true))
				gz.Write(data, 0, data.Length);
			return ms.ToArray();
		}
	}

	static Dictionary<string, string> ParseForm(string strBody)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in strBody.Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int i = pair.IndexOf('=');
			string strKey = Unescape(i < 0 ? pair : pair.Substring(0, i));
			form[strKey] = i < 0 ? string.Empty : Unescape(pair.Substring(i + 1));
		}
		return form;
	}

	static string Unescape(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	/// <summary>JSON of the row sets; every value a string, non-ASCII as \u escapes.</summary>
	public static string ToJson(Reply reply)
	{
		StringBuilder sb = new StringBuilder("[");
		for (int s = 0; s < reply.Count; s++)
		{
			sb.Append(s > 0 ? ",[" : "[");
			for (int r = 0; r < reply[s].Count; r++)
			{
				sb.Append(r > 0 ? ",{" : "{");
				bool bFirst = true;
				foreach (KeyValuePair<string, string> kv in reply[s][r])
				{
					if (!bFirst)
						sb.Append(',');
					bFirst = false;
					Quote(sb, kv.Key);
					sb.Append(':');
					Quote(sb, kv.Value);
				}
				sb.Append('}');
			}
			sb.Append(']');
		}
		return sb.Append(']').ToString();
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			if (c == '"' || c == '\\')
				sb.Append('\\').Append(c);
			else if (c < 0x20 || c > 0x7e)
				sb.Append("\\u").Append(((int)c).ToString("x4"));
			else
				sb.Append(c);
		}
		sb.Append('"');
	}

	static long L(Dictionary<string, string> form, string strKey)
	{
		string s;
		long l;
		return form.TryGetValue(strKey, out s) && long.TryParse(s, out l) ? l : 0;
	}

	static string S(Dictionary<string, string> form, string strKey)
	{
		string s;
		return form.TryGetValue(strKey, out s) ? s : string.Empty;
	}

	/// <summary>
	/// Store purchases: unpaid unless a test's own call has set StandInServers.TestBillingPaid. A paid
	/// billing_diamond takes the shop row's diamond price (pricekcoin of the game's shop table) from the
	/// stored balance; each answer carries the balance.
	/// </summary>
	Reply Billing(Dictionary<string, string> form)
	{
		int iPrice = S(form, "cmd") == "billing_diamond" ? DiamondPrice(L(form, "shopindex")) : 0;
		bool bPaid;
		int iDiamond;
		lock (m_state.Lock)
		{
			ServerState.User user = m_state.GetUser(L(form, "userseq")) ?? m_state.GetUser(L(form, "userid"));
			iDiamond = user == null ? 0 : user.iDiamond;
			bPaid = StandInServers.TestBillingPaid && iDiamond >= iPrice;
			if (bPaid && user != null)
				iDiamond = user.iDiamond -= iPrice;
		}
		return new Reply().Row("strSection", "RESULT", "iResultCode", bPaid, "bReceipt", bPaid, "iIOSReturn", bPaid, "strOrderId", S(form, "orderId"),
			"strProductId", S(form, "productId"), "iDiamond", iDiamond, "iShopIndex", L(form, "shopindex"));
	}

	/// <summary>The diamond price of a shop row, from the game's shop table beside the host (none: more than any balance).</summary>
	static int DiamondPrice(long lShopIndex)
	{
		string strTable = Path.Combine(AppContext.BaseDirectory, "data", "StreamingAssets", "demong_shop_table.lkt.xml");
		System.Xml.Linq.XElement row = File.Exists(strTable) ? System.Xml.Linq.XDocument.Load(strTable).Descendants("row")
			.FirstOrDefault(r => (string)r.Attribute("index") == lShopIndex.ToString() && r.Attribute("pricekcoin") != null) : null;
		return row == null ? int.MaxValue : int.Parse((string)row.Attribute("pricekcoin"));
	}
}
