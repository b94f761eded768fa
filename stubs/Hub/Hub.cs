// Stand-in for the attendance hub server: answers the terminal's messages (known by the placeholder ids
// they hold) from FOLDER/subscribers.txt, serves FOLDER/Photos, and keeps templates, cards and passes in
// memory. Usage: Hub.exe PORT FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Hub
{
	public sealed class HubServer
	{
		HttpListener mListener = new HttpListener();
		string mFolder;
		Dictionary<uint, string[]> mSubscribers = new Dictionary<uint, string[]>();
		public Dictionary<uint, string> Templates = new Dictionary<uint, string>();
		public Dictionary<ulong, uint> Cards = new Dictionary<ulong, uint>();
		public List<long[]> Passes = new List<long[]>(); // sub, ticks, direction

		static void Main(string[] args)
		{
			new HubServer(int.Parse(args[0]), args[1]).Start();
			Thread.Sleep(Timeout.Infinite);
		}

		// Each line of subscribers.txt: sub|code|name|photo|fingerAdmin|finger.
		public HubServer(int port, string folder)
		{
			mFolder = folder;
			foreach (string line in File.ReadAllLines(Path.Combine(folder, "subscribers.txt")))
			{
				string[] fields = line.Split('|');
				mSubscribers[uint.Parse(fields[0])] = fields;
				if (fields[5].Length != 0)
				{
					Templates[uint.Parse(fields[0])] = Convert.ToBase64String(Encoding.UTF8.GetBytes(fields[5]));
				}
			}
			mListener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
		}

		public void Start()
		{
			mListener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context = mListener.GetContext();
				string photo = Path.Combine(mFolder, "Photos", Uri.UnescapeDataString(Path.GetFileName(context.Request.Url.AbsolutePath)));
				byte[] body = File.Exists(photo) ? File.ReadAllBytes(photo) : new byte[0];
				if (context.Request.HttpMethod == "POST")
				{
					try
					{
						body = Encoding.UTF8.GetBytes(Answer(new StreamReader(context.Request.InputStream).ReadToEnd()));
					}
					catch (Exception)
					{
						// An unknown code or subscriber: nothing to answer.
					}
				}
				else if (body.Length == 0)
				{
					context.Response.StatusCode = 404;
				}
				context.Response.Close(body, false);
			}
		}

		// A message is "[id]" then its values, single spaces between.
		string Answer(string message)
		{
			string id = message.Substring(1, message.IndexOf(']') - 1);
			string rest = message.Substring(id.Length + 2);
			string[] values = rest.Split(' ');
			string reply = string.Empty;
			switch (id)
			{
				case "2489":
				case "2504":
				case "2519":
				case "2410":
					foreach (uint sub in mSubscribers.Keys)
					{
						reply += SubscriberLine(sub);
					}
					foreach (KeyValuePair<uint, string> template in Templates)
					{
						reply += string.Format("F|{0}|{1}\n", template.Key, template.Value);
					}
					foreach (KeyValuePair<ulong, uint> card in Cards)
					{
						reply += string.Format("C|{0}|{1}\n", card.Key, card.Value);
					}
					break;
				case "2328":
					reply = SubscriberLine(uint.Parse(rest));
					break;
				case "4012":
					reply = SubscriberLine(FindCode(rest)) + "U|" + FindCode(rest);
					break;
				case "3786":
				case "3823":
				case "3858":
					reply = Record(uint.Parse(values[0]), values);
					break;
				case "4035":
					reply = Record(FindCode(values[0]), values);
					break;
				case "2450":
					Record(uint.Parse(values[0]), values);
					break;
				case "3993":
					string[] parts = rest.Split(new string[] { "[3395]" }, StringSplitOptions.None);
					Templates[uint.Parse(parts[0])] = parts[1];
					reply += string.Format("F|{0}|{1}\n", parts[0], parts[1]);
					break;
				case "4070":
					Templates.Remove(uint.Parse(rest));
					reply += string.Format("F|{0}|\n", rest);
					break;
				case "3761":
					Cards[ulong.Parse(values[1])] = uint.Parse(values[0]);
					reply += string.Format("C|{0}|{1}\n", values[1], values[0]);
					break;
			}
			return reply;
		}

		uint FindCode(string code)
		{
			return mSubscribers.First(subscriber => string.Equals(subscriber.Value[1], code, StringComparison.OrdinalIgnoreCase)).Key;
		}

		string SubscriberLine(uint sub)
		{
			string[] fields = mSubscribers[sub];
			return string.Format("S|{0}|{1}|{2}|{3}|{4}|{5}\n", sub, fields[1], fields[2], Path.GetFileName(fields[3]), fields[3], fields[4]);
		}

		// Records values[1] ticks and values[2] direction; direction 0 is Out after an In, else In. Answers the history, newest first, in seconds since 2000-01-01.
		string Record(uint sub, string[] values)
		{
			long ticks = long.Parse(values[1]);
			long direction = long.Parse(values[2]);
			long last = 0;
			foreach (long[] pass in Passes)
			{
				last = pass[0] == sub ? pass[2] : last;
			}
			if (direction == 0)
			{
				direction = last == 1 ? 2 : 1;
			}
			Passes.Add(new long[] { sub, ticks, direction });
			Console.WriteLine("pass: subscriber {0} at {1}, direction {2}", sub, new DateTime(ticks), direction);
			List<string> history = new List<string>();
			foreach (long[] pass in Passes)
			{
				if (pass[0] == sub)
				{
					history.Insert(0, string.Format("{{\"Time\":{0},\"Direction\":{1}}}", (int)(new DateTime(pass[1]) - new DateTime(2000, 1, 1)).TotalSeconds, pass[2]));
				}
			}
			return string.Format("H|{0}|[{1}]\n", sub, string.Join(",", history));
		}
	}
}
