// Stand-in for the card reader: a card is read by writing its number to the file named by the CARD
// environment variable (default "card"); the monitor consumes the file.
using System;
using System.IO;
using System.Threading;

namespace App
{
	public interface ICardDevice
	{
		string Port { get; }
	}

	public sealed class CardReader : ICardDevice
	{
		string ICardDevice.Port
		{
			get { return Environment.GetEnvironmentVariable("CARD") ?? "card"; }
		}
	}

	public sealed class CardMonitor
	{
		string mPort;
		Timer mTimer;

		public event Action<ulong> CardRead;

		public CardMonitor(string port)
		{
			mPort = port;
		}

		public void Start()
		{
			mTimer = new Timer(OnTick, null, 0, 200);
		}

		void OnTick(object state)
		{
			if (File.Exists(mPort))
			{
				string text = File.ReadAllText(mPort);
				File.Delete(mPort);
				CardRead(ulong.Parse(text.Trim()));
			}
		}
	}
}
