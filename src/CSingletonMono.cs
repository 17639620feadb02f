using UnityEngine;

/// <summary>
/// The one MonoBehaviour of a type. Instance finds the live one (null when there is none);
/// newInstance also makes it, on its own GameObject that survives scene loads.
/// </summary>
public class CSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	static T s_pInstance;

	public static T Instance
	{
		get
		{
			if ((Object)s_pInstance == null)
				s_pInstance = (T)Object.FindObjectOfType(typeof(T));
			return s_pInstance;
		}
	}

	public static T newInstance
	{
		get
		{
			T pInstance = Instance;
			if ((Object)pInstance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				Object.DontDestroyOnLoad(go);
				pInstance = go.AddComponent<T>();
				s_pInstance = pInstance;
			}
			return pInstance;
		}
	}
}
