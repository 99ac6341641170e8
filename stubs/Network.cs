// Stand-in for the game server connection: no socket. It prints each command that it would send
// to the server and the reason it disconnects with.
using System;

namespace Network
{
	public static class Net
	{
		public static Client cl = new Client();
	}

	public class Client
	{
		private bool connected;

		public void Connect()
		{
			this.connected = true;
		}

		public bool IsConnected()
		{
			return this.connected;
		}

		public void Disconnect(string reason, bool sendReasonToServer)
		{
			Console.WriteLine("disconnected: " + reason);
			this.connected = false;
		}
	}
}

public static class ConsoleNetwork
{
	public static void ClientRunOnServer(string command)
	{
		Console.WriteLine("to server: " + command);
	}
}
