// Stand-in for the iTween animation kit: MoveTo moves an object through the points of a path over "time"
// seconds (straight between points, linear ease); iTweenPath keeps named paths placed in the scene.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	Vector3[] m_Path;
	float m_fTime;
	float m_fElapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3[] path = args["path"] as Vector3[];
		// Only the "path" key drives the move; keys such as "position" or "easetype", which real
		// iTween honours, are ignored.
		if (path == null || path.Length == 0) throw new System.ArgumentException("iTween.MoveTo: no path");
		iTween tween = target.AddComponent<iTween>();
		tween.m_Path = path;
		tween.m_fTime = args["time"] != null ? System.Convert.ToSingle(args["time"]) : 1f;
	}

	void Update()
	{
		m_fElapsed += Time.deltaTime;
		float f = m_fTime > 0f ? Mathf.Clamp01(m_fElapsed / m_fTime) : 1f;
		float fPos = f * (m_Path.Length - 1);
		int i = Mathf.Min((int)fPos, m_Path.Length - 1);
		// Straight lines between points; real iTween curves through them.
		transform.position = (i + 1 < m_Path.Length) ? Vector3.Lerp(m_Path[i], m_Path[i + 1], fPos - i) : m_Path[i];
		if (f >= 1f) Destroy(this);
	}
}

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();
	static Dictionary<string, iTweenPath> s_paths = new Dictionary<string, iTweenPath>();

	void OnEnable() { s_paths[pathName.ToLower()] = this; }

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && s_paths.TryGetValue(requestedName.ToLower(), out path) && path != null) return path.nodes.ToArray();
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
