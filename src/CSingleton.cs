/// <summary>
/// One instance per type, made on first use and kept for the whole run.
/// </summary>
public class CSingleton<T> where T : class, new()
{
	static T s_pInstance;

	public static T Instance
	{
		get
		{
			if (s_pInstance == null)
				s_pInstance = new T();
			return s_pInstance;
		}
	}
}
