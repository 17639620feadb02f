using System.Collections.Generic;
using ChatServer;

/// <summary>
/// The network clients of the game, one per kind, made on first use. The chat client connects
/// to the address of ResourceSwitcher's "chat" setting.
/// </summary>
public class CNetClient : CSingleton<CNetClient>
{
	public enum E_CLIENT
	{
		CLIENT_CHAT,
	}

	Dictionary<E_CLIENT, object> m_dicClient = new Dictionary<E_CLIENT, object>();

	public object GetClient(E_CLIENT eClient)
	{
		object pClient;
		if (m_dicClient.TryGetValue(eClient, out pClient))
			return pClient;

		switch (eClient)
		{
			case E_CLIENT.CLIENT_CHAT:
				ResourceSwitcher.DefaultSetting pSetting = ResourceSwitcher.GetDefaultSetting("chat");
				if (pSetting == null)
					return null;
				pClient = new CChatClient(new CChatPacket(), pSetting.url, pSetting.port, "chat");
				break;
		}
		m_dicClient[eClient] = pClient;
		return pClient;
	}
}
