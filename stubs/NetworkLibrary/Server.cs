// Stand-in for the network library's TCP client (NetworkLibrary.Server.Client), a replacement
// written from src/ChatServer/CChatClient.cs: a TCP socket to host:port carrying the frames of
// Packet.cs. This wire format has no encryption: the crypt handshake ends when the socket is
// connected, and OnInitCryptCallBack is raised then.
// The owner calls Process() once a frame on the game's thread. It connects when no socket is
// open and RETRY_CONNECT_MS have passed since pConnectInfo.lTryConnectTime (0 = at once), hands
// the packets that the receive thread framed to ProcessPacket, reports a lost link to
// OnDisconnected (once per connection), and then runs Update.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace NetworkLibrary
{
	public static class Server
	{
		public class ConnectInfo
		{
			public Socket socket;
			public long lTryConnectTime;	// Environment.TickCount64 of the last attempt, in ms
			public string strIP;
			public int iPort;
		}

		public class Connection
		{
			private readonly object m_lock = new object();
			private Socket m_socket;

			internal void Attach(Socket socket)
			{
				lock (m_lock) m_socket = socket;
			}

			/// <summary>Sends one packet; dropped when no socket is connected. (No encryption: bEncrypt is not used.)</summary>
			public void SendPacket(PKS_PACKET packet, bool bEncrypt)
			{
				byte[] frame = PacketCodec.Encode(packet);
				lock (m_lock)
				{
					if (m_socket == null)
						return;
					try { m_socket.Send(frame); }
					catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { Close(); }
				}
			}

			/// <summary>Closes the socket; the receive thread then reports the lost link.</summary>
			public void Disconnect()
			{
				lock (m_lock) Close();
			}

			private void Close()
			{
				if (m_socket == null)
					return;
				try { m_socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
				m_socket.Close();
				m_socket = null;
			}
		}

		public class Client
		{
			public const long RETRY_CONNECT_MS = 5000;

			public ConnectInfo m_pConnectInfo = new ConnectInfo();
			public Connection m_connection = new Connection();

			private readonly global::Packet m_packetType;
			private readonly string m_strName;
			private bool m_bConnecting;
			// Received packets and link events (LinkEvent), in arrival order.
			private readonly ConcurrentQueue<object> m_queueEvent = new ConcurrentQueue<object>();

			private class LinkEvent
			{
				public Socket socket;	// null: the attempt failed
				public bool bUp;
			}

			public Client(global::Packet packetType, string strIP, int iPort, string strName)
			{
				m_packetType = packetType;
				m_strName = strName;
				m_pConnectInfo.strIP = strIP;
				m_pConnectInfo.iPort = iPort;
			}

			public ConnectInfo pConnectInfo { get { return m_pConnectInfo; } }

			public virtual void OnInitCryptCallBack() { }
			public virtual void OnDisconnected() { }
			public virtual void ProcessPacket(PKS_PACKET packet) { }
			public virtual void Update() { }

			public void Process()
			{
				if (m_pConnectInfo.socket == null && !m_bConnecting &&
					Environment.TickCount64 - m_pConnectInfo.lTryConnectTime >= RETRY_CONNECT_MS)
				{
					m_bConnecting = true;
					m_pConnectInfo.lTryConnectTime = Environment.TickCount64;
					Thread thread = new Thread(Run);
					thread.IsBackground = true;
					thread.Name = m_strName;
					thread.Start();
				}

				object ev;
				while (m_queueEvent.TryDequeue(out ev))
				{
					PKS_PACKET packet = ev as PKS_PACKET;
					if (packet != null)
					{
						ProcessPacket(packet);
						continue;
					}

					LinkEvent link = (LinkEvent)ev;
					if (link.bUp)
					{
						m_bConnecting = false;
						m_pConnectInfo.socket = link.socket;
						m_connection.Attach(link.socket);
						OnInitCryptCallBack();
					}
					else if (link.socket == null)
					{
						m_bConnecting = false;
					}
					else if (link.socket == m_pConnectInfo.socket)
					{
						m_connection.Disconnect();
						OnDisconnected();
						if (m_pConnectInfo.socket == link.socket)
						{
							link.socket.Close();
							m_pConnectInfo.socket = null;
						}
					}
				}

				Update();
			}

			// Receive thread: connects, then frames and decodes packets until the link ends.
			private void Run()
			{
				Socket socket = null;
				try
				{
					socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					socket.Connect(m_pConnectInfo.strIP, m_pConnectInfo.iPort);
				}
				catch (Exception e)
				{
					Log.PrintError(m_strName + " connect " + m_pConnectInfo.strIP + ":" + m_pConnectInfo.iPort + " failed: " + e.Message);
					if (socket != null)
						socket.Close();
					m_queueEvent.Enqueue(new LinkEvent());
					return;
				}

				m_queueEvent.Enqueue(new LinkEvent { socket = socket, bUp = true });
				try
				{
					using (NetworkStream stream = new NetworkStream(socket, false))
					{
						byte[] frame;
						while ((frame = PacketCodec.ReadFrame(stream)) != null)
						{
							PKS_PACKET packet = PacketCodec.Decode(m_packetType, frame);
							if (packet != null)
								m_queueEvent.Enqueue(packet);
						}
					}
				}
				catch (Exception e)
				{
					// A closed or reset link just ends the loop; anything else is a bad frame.
					if (!(e is IOException || e is ObjectDisposedException))
						Log.PrintError(m_strName + " receive: " + e.Message);
				}
				m_queueEvent.Enqueue(new LinkEvent { socket = socket });
			}
		}
	}
}
