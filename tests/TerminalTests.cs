using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App;
using DBreeze;
using DBreeze.Transactions;
using Hub;
using Xunit;

namespace Tests
{
	// One terminal for the run, on its own UI thread, against the hub stand-in on a free port.
	public sealed class Terminal
	{
		public AttendanceForm Form;
		public HubServer Hub;
		public string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public Terminal()
		{
			Environment.SetEnvironmentVariable("FINGER", Path.Combine(Folder, "finger"));
			Environment.SetEnvironmentVariable("CARD", Path.Combine(Folder, "card"));
			Globals.DataDirectory = Directory.CreateDirectory(Folder).FullName;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Globals.ServerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Hub = new HubServer(Globals.ServerPort, "../../../../stubs/Hub/data");
			Hub.Start();
			// The hub shares this process: threads that the tests block must not starve its listener.
			ThreadPool.SetMinThreads(16, 16);
			App.Properties.Settings.Default["IsCardReader"] = true;
			App.Properties.Settings.Default["PlaySounds"] = true;
			ManualResetEvent shown = new ManualResetEvent(false);
			new Thread(() =>
			{
				Form = new AttendanceForm();
				Form.Load += delegate { shown.Set(); };
				Application.Run(Form);
			}) { IsBackground = true }.Start();
			shown.WaitOne(20000);
		}
	}

	public sealed class TerminalTests : IClassFixture<Terminal>
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		Terminal t;

		public TerminalTests(Terminal terminal)
		{
			t = terminal;
			Until(() => ((IDictionary<uint, SubDictRec>)Field("mSubDict")).Count == 3);
			Call("OnAdminClick", t.Form, EventArgs.Empty);
		}

		object Field(string name)
		{
			return typeof(AttendanceForm).GetField(name, Private).GetValue(t.Form);
		}

		void SetField(string name, object value)
		{
			typeof(AttendanceForm).GetField(name, Private).SetValue(t.Form, value);
		}

		object Call(string name, params object[] args)
		{
			MethodInfo method = typeof(AttendanceForm).GetMethod(name, Private, null, Array.ConvertAll(args, arg => arg.GetType()), null);
			return t.Form.Invoke(new Func<object>(() => method.Invoke(t.Form, args)));
		}

		string Text(string control)
		{
			return ((Control)Field(control)).Text;
		}

		// Waits, ten seconds at most, until the condition holds on the UI thread.
		void Until(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !(bool)t.Form.Invoke(condition); i++)
			{
				Thread.Sleep(100);
			}
			Assert.True((bool)t.Form.Invoke(condition));
		}

		// Writes the file that a stand-in reader watches, in one move, and waits until it is read.
		void Place(string reader, string text)
		{
			string path = Path.Combine(t.Folder, reader);
			File.WriteAllText(path + ".tmp", text);
			File.Move(path + ".tmp", path);
			Until(() => !File.Exists(path));
		}

		void Click(string button)
		{
			t.Form.Invoke(new Action(((Button)Field(button)).PerformClick));
		}

		Form Dialog()
		{
			Form dialog = null;
			Until(() => (dialog = Application.OpenForms[Application.OpenForms.Count - 1]) != t.Form);
			return dialog;
		}

		string Stored()
		{
			using (Transaction tran = ((DBreezeEngine)Field("dbreeze")).GetTransaction())
			{
				return string.Concat(tran.SelectForward<uint, string>("[2435]").Select(row => row.Value));
			}
		}

		[Fact]
		public void StartShowsTitleAndClock()
		{
			int hour = DateTime.Now.Hour;
			Until(() => Text("tbHour") == (hour % 12 == 0 ? 12 : hour % 12).ToString() && Text("tbMinute").EndsWith(hour < 12 ? "[2428]" : "[2421]") && Text("tbDay") == DateTime.Now.DayOfWeek.ToString());
			Assert.Equal(Globals.ApplicationName + "[1420]" + Globals.ApplicationVersion, t.Form.Text);
			Assert.Equal("#DDE6F0", System.Drawing.ColorTranslator.ToHtml(t.Form.BackColor));
		}

		[Fact]
		public void FingerPassShowsPersonHistoryAndPhotoAndUnknownFingerRecordsNothing()
		{
			string photo = Path.Combine(t.Folder, "[2343]", "blank.png");
			File.Delete(photo);
			int passes = t.Hub.Passes.Count;
			Place("finger", "anna-finger");
			Until(() => t.Hub.Passes.Count == passes + 1 && Text("tbName") == "Anna Kovacs" && ((DataGridView)Field("dgEvents")).Rows.Count > 0 && File.Exists(photo));
			Until(() => Text("tbName").Length == 0);
			Place("finger", "nobody");
			Until(() => Text("lbMode") == "2828]");
			Assert.Equal(passes + 1, t.Hub.Passes.Count);
		}

		[Fact]
		public void OfflinePassesAreKeptWithTheirDirectionThenExported()
		{
			object hubClient = Field("hubClient");
			SetField("hubClient", new HubClient("localhost", 1, null));
			int passes = t.Hub.Passes.Count;
			Place("finger", "anna-finger");
			Until(() => Stored().Contains("\"Direction\":1"));
			SetField("mIsFingerPrompt", true);
			Place("finger", "anna-finger");
			Form dialog = Dialog();
			dialog.Invoke(new Action(((Button)dialog.Controls[1]).PerformClick));
			Until(() => Stored().Contains("\"Direction\":2"));
			SetField("mIsFingerPrompt", false);
			SetField("hubClient", hubClient);
			((Task)Call("ExportLog")).Wait();
			Assert.Equal(string.Empty, Stored());
			Assert.Equal(passes + 2, t.Hub.Passes.Count);
		}

		[Fact]
		public void GridPairsPassesInTimeOrder()
		{
			int day = (int)(DateTime.Today - new DateTime(2000, 1, 1)).TotalSeconds;
			Call("OnHubReply", string.Format("H|1|[{{\"Time\":{0},\"Direction\":2}},{{\"Time\":{1},\"Direction\":2}},{{\"Time\":{2},\"Direction\":1}}]", day + 46800, day + 43200, day + 28800));
			Until(() => string.Join(" ", ((DataGridView)Field("dgEvents")).Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value + "-" + row.Cells[2].Value)) == "08:00-12:00 -13:00");
		}

		void OpenAdminAndPickBela()
		{
			Place("finger", "admin-finger");
			Until(() => !((TextBox)Field("tbCode")).ReadOnly && ((Button)Field("buttonEnroll")).Visible);
			t.Form.Invoke(new Action(() => ((TextBox)Field("tbCode")).Text = "b200"));
			Call("OnCodeKeyDown", Field("tbCode"), new KeyEventArgs(Keys.Enter));
			Until(() => (uint)Field("mSelectedSub") == 2 && Text("tbName") == "Bela Nagy");
		}

		[Fact]
		public void AdminPicksByCodeEnrollsClearsAndRecordsByCode()
		{
			OpenAdminAndPickBela();
			Click("buttonEnroll");
			for (int i = 0; i < 3; i++)
			{
				Place("finger", "bela-new");
			}
			Until(() => t.Hub.Templates[2] == "YmVsYS1uZXc=" && ((TextBox)Field("tbCode")).ReadOnly);
			int passes = t.Hub.Passes.Count;
			Place("finger", "bela-new");
			Until(() => t.Hub.Passes.Count == passes + 1 && t.Hub.Passes[passes][0] == 2);
			OpenAdminAndPickBela();
			Click("buttonCapture");
			Until(() => !t.Hub.Templates.ContainsKey(2) && !((IDictionary<uint, TemplateData>)Field("mUserFingerDict")).ContainsKey(2));
			t.Form.BeginInvoke(new Action(((Button)Field("buttonIdentify")).PerformClick));
			Form dialog = Dialog();
			dialog.Invoke(new Action(() =>
			{
				dialog.Controls[0].Text = "a100";
				((Button)dialog.AcceptButton).PerformClick();
			}));
			Until(() => t.Hub.Passes.Count == passes + 2 && Text("tbName") == "Anna Kovacs");
			Call("OnCodeKeyDown", Field("tbCode"), new KeyEventArgs(Keys.Escape));
			Until(() => ((TextBox)Field("tbCode")).ReadOnly);
		}

		[Fact]
		public void CardLinksToNextFingerThenRecordsPasses()
		{
			Until(() => Text("tbStatusUser2") == Path.Combine(t.Folder, "card"));
			int passes = t.Hub.Passes.Count;
			Place("card", "777");
			Until(() => (ulong)Field("mPendingCard") == 777);
			Place("finger", "anna-finger");
			Until(() => t.Hub.Cards.ContainsKey(777) && (ulong)Field("mPendingCard") == 0);
			Place("card", "777");
			Until(() => t.Hub.Passes.Count == passes + 1);
		}
	}
}
