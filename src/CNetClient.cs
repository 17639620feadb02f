using System.Collections.Generic;
using ChatServer;

/// <summary>
/// The network clients of the game, one per kind, made on first use. The chat client connects
/// to the address of ResourceSwitcher's "chat" setting; Update drives them from the game's thread.
/// </summary>
public class CNetClient : CSingleton<CNetClient>
{
	public enum E_CLIENT
	{
		CLIENT_CHAT,
	}

	Dictionary<E_CLIENT, NetworkLibrary.Server.Client> m_dicClient = new Dictionary<E_CLIENT, NetworkLibrary.Server.Client>();

	public object GetClient(E_CLIENT eClient)
	{
		NetworkLibrary.Server.Client pClient;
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

	/// <summary>Disconnects every client and forgets them; the next GetClient makes new ones.</summary>
	public void Close()
	{
		foreach (NetworkLibrary.Server.Client pClient in m_dicClient.Values)
			pClient.m_connection.Disconnect();
		m_dicClient.Clear();
	}

	/// <summary>Once a frame: each client connects when due, takes in its packets and runs its own update.</summary>
	public void Update()
	{
		foreach (NetworkLibrary.Server.Client pClient in m_dicClient.Values)
			pClient.Process();
	}
}
