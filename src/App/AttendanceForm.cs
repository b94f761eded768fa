using AxGrFingerXLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DBreeze;
using DBreeze.DataTypes;
using DBreeze.Transactions;
using GrFingerXLib;
using Jil;
using TGrFinger;
using THighResolutionTimer;
using PeldaRa;

namespace App
{
	public sealed partial class AttendanceForm : Form
	{
		#region Class Variables
		// User interface variables
		SynchronizationContext _uiContext;
		AxGrFingerXCtrl mAxGrFingerXCtrl1;

		int mSampleCount; // number of samples taken while enrolling a fingerprint

		uint mSelectedSub; // subscriber selected for enrollment
		bool mIsEnrollMode;
		bool mIsFingerPrompt = false; // ask for the direction of every record
		ViewMode mDirection;
		ConcurrentDictionary<uint, TemplateData> mUserFingerDict = new ConcurrentDictionary<uint, TemplateData>(); // linear dictionary from subscriber id to fingerprint
		ConcurrentDictionary<string, uint> mCodeDict = new ConcurrentDictionary<string, uint>(); // linear dictionary user code to subscriber id
		ConcurrentDictionary<uint, SubDictRec> mSubDict = new ConcurrentDictionary<uint, SubDictRec>(); // linear array from subscriber id to code, name, photo filename
		ConcurrentDictionary<ulong, uint> mCardDict = new ConcurrentDictionary<ulong, uint>(); // card number to subscriber id

		// Card Reader Variables
		bool misCardRead;
		bool mIsCardReader;
		bool misArduinoCardReader;
		ulong mPendingCard; // card waiting to be paired with a fingerprint
		bool mPlaySounds;
		
		HighResolutionTimer _timer;
		int _lastDay = -1;
		int _lastHour = -1;
		int _lastMinute = -1;
		bool _clearPending;
		byte _clearCountdown;
		byte _scanCounter;
		bool _pollBusy;

		System.Threading.Timer _messageTimer;
		bool _messageTimerActive;
		bool _isConnMonitoring;
		
		static DBreezeEngine dbreeze;
		bool _messageShown;

		HubClient hubClient;
		FingerReader fingerReader;
		CardReader cardReader;
		CardMonitor cardMonitor;
		SoundClip soundOk;
		SoundClip soundError;
		SoundClip soundNotice;

		#endregion

		#region constructor

		public AttendanceForm()
		{
			InitializeComponent();

			// Captured on the thread that builds the form, so later awaits can return to it.
			_uiContext = SynchronizationContext.Current;

			this.Text = string.Concat(Globals.ApplicationName, BlobLoader.GetText(1420), Globals.ApplicationVersion);
			_timer = new HighResolutionTimer(OnHighResTick, 1);
			_timer.Start();
			// Neither task is awaited. The constructor returns while the clock draws and the
			// device connects.
			DisplayDateTime();

			_isConnMonitoring = Properties.Settings.Default.MsgOnNetFault;
			mIsCardReader = Properties.Settings.Default.IsCardReader;
			misArduinoCardReader = Properties.Settings.Default.IsArduino;
			
			// create a data store that will accumulate events, if there is no network, 
			dbreeze = new DBreezeEngine(Path.Combine(Globals.DataDirectory, BlobLoader.GetText(1425)));
			BackColor = ColorTranslator.FromHtml(Properties.Settings.Default.BackgroundColor);
			
			// Setup look and feel
			tbCode.BackColor = tbName.BackColor = tbHour.BackColor = tbStatusUser2.BackColor = tbMinute.BackColor = buttonEnroll.BackColor = buttonAdmin.BackColor = buttonCapture.BackColor = buttonIdentify.BackColor = photoViewer.GetPictureBox().BackColor = BackColor;

			mIsFingerPrompt = Properties.Settings.Default.AskDirection;
			if (!mIsFingerPrompt)
			{
				SetDirection(ViewMode.In);
			}

			mPlaySounds = Properties.Settings.Default.PlaySounds;
			if (mPlaySounds)
			{
				soundOk = new SoundClip(Properties.Resources.SoundOk);
				soundError = new SoundClip(Properties.Resources.SoundError);
				soundNotice = new SoundClip(Properties.Resources.SoundNotice);
			}

			if (mIsCardReader)
			{
				cardReader = new CardReader();
				cardMonitor = new CardMonitor(((ICardDevice)cardReader).Port);
				StartCardMonitor();
				ShowCardPort();
			}

			ConnectDevice();
			StartPolling();
		}
		#endregion

		#region messages and display

		async void ShowMessage(string text, int durationMs)
		{
			// An empty text is a clear request. It is ignored while a timed message is still
			// showing.
			if (_messageTimerActive && text.Length == 0)
			{
				return;
			}
			_messageShown = true;
			// Controls are touched only after returning to the UI context.
			await _uiContext;

			if (text.Length == 0)
			{
				lbMode.Visible = false;
				return;
			}

			// The first character is a colour flag and is not displayed, so the text needs at
			// least one character.
			lbMode.ForeColor = text.Substring(0, 1) == BlobLoader.GetText(470) ? Color.Red : Color.Green;
			if (mPlaySounds)
			{
				(lbMode.ForeColor == Color.Red ? soundError : soundNotice).Play();
			}
			lbMode.Text = text.Substring(1);
			lbMode.Visible = true;
			lbMode.BringToFront();
			lbMode.Refresh();

			if (durationMs > 0)
			{
				_messageTimerActive = true;
				// One-shot timer: it fires once after durationMs and never repeats.
				_messageTimer = new System.Threading.Timer(OnMessageTimeout, null, durationMs, Timeout.Infinite);
			}
		}

		async void ShowSubscriber(uint sub, bool resetScreen)
		{
			// Zero means no subscriber.
			if (sub == 0u)
			{
				return;
			}

			SubDictRec rec;
			if (!mSubDict.TryGetValue(sub, out rec))
			{
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(2328), sub), null, null, ResourceLoader.GetValue(3016));
				return;
			}

			tbName.Text = rec.Name;
			tbCode.Text = rec.Code;
			string photoPath = Path.Combine(Globals.DataDirectory, BlobLoader.GetText(2343), TextUtil.Clean(rec.Filename));
			if (File.Exists(photoPath))
			{
				photoViewer.LoadImage(photoPath);
			}
			else
			{
				// The old photo is cleared first, so a failed or slow download never leaves the
				// previous person's picture. Download errors are swallowed.
				photoViewer.LoadImage(string.Empty);
				try
				{
					string result = await PhotoDownloader.DownloadAsync(Globals.ServerAddress, Globals.ServerPort, Path.GetDirectoryName(photoPath), Globals.DataDirectory, BlobLoader.GetText(2343), string.Empty, BlobLoader.GetText(2352), rec.Photo);
					if (result.Length != 0)
					{
						photoViewer.LoadImage(photoPath);
					}
				}
				catch
				{
				}
			}

			if (resetScreen)
			{
				_clearPending = true;
				_clearCountdown = (byte)ResourceLoader.GetValue(3052);
			}
		}

		async void RebuildLogGrid(List<TimeDirectionRec> records)
		{
			await _uiContext;

			dgEvents.Rows.Clear();
			dgEvents.Columns.Clear();
			dgEvents.Visible = true;
			dgEvents.Columns.AddRange(new DataGridViewColumn[] {
				new GridStyles.LeftTextColumn(BlobLoader.GetText(2369), ResourceLoader.GetValue(3096), (DataGridViewContentAlignment)ResourceLoader.GetValue(3100)),
				new GridStyles.LeftTextColumn(BlobLoader.GetText(2378), ResourceLoader.GetValue(3108), (DataGridViewContentAlignment)ResourceLoader.GetValue(3112)),
				new GridStyles.LeftTextColumn(BlobLoader.GetText(2393), ResourceLoader.GetValue(3120), (DataGridViewContentAlignment)ResourceLoader.GetValue(3124))
			});

			// pair every entry with the exit that follows it
			ViewMode last = ViewMode.Out;
			List<Coordinates> pairs = new List<Coordinates>();
			// Walks the records from last to first. An In opens a new row with no exit. An Out
			// closes the open row if the step before was an In, otherwise it becomes a row with no
			// entry. For example, walking In 8:00, Out 12:00, Out 13:00 gives rows (8:00, 12:00)
			// and (0, 13:00).
			for (int i = records.Count - 1; i >= 0; i--)
			{
				int time = records[i].Time;
				ViewMode direction = (ViewMode)records[i].Direction;
				if (direction == ViewMode.In)
				{
					Coordinates pair = new Coordinates();
					pair.Horizontal = time;
					pair.Vertical = 0;
					pairs.Add(pair);
					last = ViewMode.In;
				}
				else
				{
					if (last == ViewMode.In)
					{
						pairs[pairs.Count - 1].Vertical = time;
					}
					else
					{
						Coordinates pair = new Coordinates();
						pair.Horizontal = 0;
						pair.Vertical = time;
						pairs.Add(pair);
					}
					last = ViewMode.Out;
				}
			}

			// Rows are dropped from the front, so the rows built last in the walk are the ones
			// kept.
			while (pairs.Count > ResourceLoader.GetValue(3180))
			{
				pairs.RemoveAt(0);
			}

			foreach (Coordinates pair in pairs)
			{
				DateTime inTime = TimeCode.ToDateTime(pair.Horizontal);
				DateTime outTime = TimeCode.ToDateTime(pair.Vertical);
				dgEvents.Rows.Add(new object[] {
					DateText.FormatDate(pair.Horizontal == 0 ? outTime : inTime),
					DateText.FormatTime(inTime),
					DateText.FormatTime(outTime)
				});
			}

			dgEvents.AutoSizeRowsMode = (DataGridViewAutoSizeRowsMode)ResourceLoader.GetValue(3200);
			dgEvents.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			if (dgEvents.CurrentCell != null)
			{
				dgEvents.CurrentCell.Selected = false;
			}
		}

		async Task DisplayDateTime()
		{
			DateTime now = Globals.Clock.Now();
			// Returns before switching threads, so the display is redrawn at most once per minute.
			if (now.Minute == _lastMinute)
			{
				return;
			}
			_lastMinute = now.Minute;
			await _uiContext;

			int hour = now.Hour;
			if (hour != _lastHour)
			{
				_lastHour = hour;
				// 12-hour display, for example 0 → 12, 12 → 12, 13 → 1.
				int displayHour = hour <= 12 ? (hour == 0 ? 12 : hour) : hour - 12;
				tbHour.Text = displayHour.ToString();
				if (hubClient != null)
				{
					await hubClient.SendAsync(BlobLoader.GetText(2410), null, null, ResourceLoader.GetValue(3332));
				}
			}

			// The minute is padded to two digits, for example 5 → "05", with the suffix chosen by
			// whether the hour is before noon.
			tbMinute.Text = string.Concat(_lastMinute.ToString().PadLeft(2, '0'), hour < 12 ? BlobLoader.GetText(2428) : BlobLoader.GetText(2421));
			if (now.Day != _lastDay)
			{
				_lastDay = now.Day;
				tbDateTime.Text = DateText.FormatDate(now);
				tbDay.Text = now.DayOfWeek.ToString();
			}
		}

		// Clears the message; with all, the person and the history too.
		void ClearDisplay(bool all)
		{
			ShowMessage(string.Empty, 0);
			if (all)
			{
				tbName.Text = tbCode.Text = string.Empty;
				photoViewer.LoadImage(string.Empty);
				dgEvents.Visible = false;
				_clearPending = false;
			}
		}

		// The message timer ran out.
		void OnMessageTimeout(object state)
		{
			_messageTimerActive = false;
			ShowMessage(string.Empty, 0);
		}

		void SetDirection(ViewMode mode)
		{
			mDirection = mode;
		}

		void ShowReaderError(GRConstants code)
		{
			ShowMessage(string.Concat(BlobLoader.GetText(470), (int)code), 0);
		}

		void OnHighResTick()
		{
			DisplayDateTime();
		}

		void ShowCardPort()
		{
			tbStatusUser2.Text = ((ICardDevice)cardReader).Port;
		}

		void ShowAdminView(bool admin)
		{
			tbCode.ReadOnly = !admin;
			buttonIdentify.Visible = buttonCapture.Visible = buttonEnroll.Visible = buttonAdmin.Visible = admin;
			mIsEnrollMode = mIsEnrollMode && admin;
		}

		#endregion

		#region server communication

		async Task ConnectDevice()
		{
			fingerReader = new FingerReader();
			hubClient = new HubClient(Globals.ServerAddress, Globals.ServerPort, OnHubReply);
			await LoadFromHub();
		}

		void StartPolling()
		{
			System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer(components);
			poll.Interval = 250;
			poll.Tick += OnPollTick;
			poll.Start();
		}

		async void OnPollTick(object sender, EventArgs e)
		{
			if (_pollBusy)
			{
				return;
			}
			_pollBusy = true;
			try
			{
				if (_clearPending && --_clearCountdown == 0)
				{
					ClearDisplay(true);
				}
				await ScanLoop();
				// Kept passes go up every 256th poll.
				if (++_scanCounter == 0)
				{
					await ExportLog();
				}
			}
			catch (Exception ex)
			{
				if (_isConnMonitoring)
				{
					ShowMessage(string.Concat(BlobLoader.GetText(470), ex.Message), 3000);
				}
			}
			finally
			{
				_pollBusy = false;
			}
		}

		// Keeps a pass the hub did not take, for ExportLog to send later.
		Task KeepPass(uint sub, long ticks, byte direction)
		{
			LogTimeData data = new LogTimeData();
			data.Sub = sub;
			data.Ticks = ticks;
			data.Direction = direction;
			using (Transaction tran = dbreeze.GetTransaction())
			{
				Row<uint, string> last = tran.Max<uint, string>(BlobLoader.GetText(2435));
				tran.Insert<uint, string>(BlobLoader.GetText(2435), last.Exists ? last.Key + 1 : 1u, JSON.Serialize(data));
				tran.Commit();
			}
			return Task.CompletedTask;
		}

		async Task ExportLog()
		{
			List<uint> sentKeys = new List<uint>();
			// Rows are deleted only after every row has been sent. If a send throws, this
			// transaction ends without removing anything, so every row, including any already
			// sent, is read again on the next export.
			using (Transaction tran = dbreeze.GetTransaction())
			{
				foreach (Row<uint, string> row in tran.SelectForward<uint, string>(BlobLoader.GetText(2435), false))
				{
					LogTimeData data = JSON.Deserialize<LogTimeData>(row.Value, Options.Default);
					await hubClient.SendAsync(string.Format(BlobLoader.GetText(2450), data.Sub, data.Ticks, data.Direction), null, null, ResourceLoader.GetValue(3388));
					sentKeys.Add(row.Key);
				}
			}

			if (sentKeys.Count > 0)
			{
				using (Transaction tran = dbreeze.GetTransaction())
				{
					foreach (uint key in sentKeys)
					{
						tran.RemoveKey<uint>(BlobLoader.GetText(2435), key);
					}
					tran.Commit();
				}
			}
		}

		async Task LoadFromHub()
		{
			await hubClient.SendAsync(BlobLoader.GetText(2489), null, null, ResourceLoader.GetValue(3464));
			await hubClient.SendAsync(BlobLoader.GetText(2504), null, null, ResourceLoader.GetValue(3480));
			await hubClient.SendAsync(BlobLoader.GetText(2519), null, null, ResourceLoader.GetValue(3496));
		}

		#endregion

		#region identification methods

		void IdentifyFinger(ConcurrentDictionary<uint, TemplateData> fingers, ref Array template, out uint sub)
		{
			foreach (KeyValuePair<uint, TemplateData> finger in fingers)
			{
				if (fingerReader.Identify(ref template, finger.Value.Template))
				{
					sub = finger.Key;
					return;
				}
			}
			sub = 0u;
		}

		void StartCardMonitor()
		{
			cardMonitor.CardRead += OnCardRead;
			cardMonitor.Start();
		}

		async Task ScanLoop()
		{
			if (mIsEnrollMode)
			{
				int result = fingerReader.Enroll();
				// Negative results are error codes and are shown as they are. The enroll state is
				// kept.
				if (result < 0)
				{
					ShowReaderError((GRConstants)result);
					return;
				}

				bool done = ResourceLoader.GetValue(3968) != 0;
				switch ((GRConstants)result)
				{
					case GRConstants.GR_ENROLL_NOT_READY:
					case GRConstants.GR_ENROLL_SUFFICIENT:
						mSampleCount += 1;
						// The number shown is one more than the samples counted so far.
						ShowMessage(string.Concat(BlobLoader.GetText(3598), TextUtil.Clean(mSampleCount + 1), BlobLoader.GetText(3663)), ResourceLoader.GetValue(3980));
						// Forces completion once the sample count passes the limit, even if
						// quality never reached good.
						if (mSampleCount > ResourceLoader.GetValue(3984))
						{
							done = true;
						}
						break;
					case GRConstants.GR_ENROLL_GOOD:
						done = true;
						break;
					case GRConstants.GR_ENROLL_VERY_GOOD:
						done = true;
						break;
					case GRConstants.GR_ENROLL_MAX_LIMIT_REACHED:
						done = true;
						break;
				}

				if (!done)
				{
					return;
				}

				await SendTemplate(mSelectedSub);
				ShowAdminView(ResourceLoader.GetValue(4016) != 0);
				ClearDisplay(ResourceLoader.GetValue(4020) != 0);
				ShowMessage(BlobLoader.GetText(3684), ResourceLoader.GetValue(4024));
				return;
			}

			ClearDisplay(ResourceLoader.GetValue(4028) != 0);
			int status = fingerReader.Capture();
			// Only these two capture results go on to matching. Any other result waits for the
			// next poll.
			if (status != ResourceLoader.GetValue(4032) && status != ResourceLoader.GetValue(4036))
			{
				return;
			}

			Array template = fingerReader.GetTemplate();
			uint sub;
			IdentifyFinger(mUserFingerDict, ref template, out sub);
			// Zero means the template matched no enrolled subscriber.
			if (sub == 0u)
			{
				ShowMessage(BlobLoader.GetText(2828), ResourceLoader.GetValue(4040));
				return;
			}

			// While a card is waiting, the fingerprint only links that card to the subscriber. No
			// attendance is recorded.
			if (mPendingCard != 0)
			{
				mCardDict[mPendingCard] = sub;
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(3761), sub, mPendingCard), null, null, ResourceLoader.GetValue(4048));
				mPendingCard = 0;
				return;
			}

			await RecordPass(sub);
		}

		async Task RecordPass(uint sub)
		{
			long ticks = Globals.Clock.NowTicks();
			SubDictRec rec;
			if (!mSubDict.TryGetValue(sub, out rec))
			{
				// The ticks are read once, before any hub call or dialog, so the recorded time is
				// when the finger was identified, not when a direction was chosen.
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(3786), sub, ticks, (byte)(mIsFingerPrompt ? ViewMode.None : mDirection)), null, null, ResourceLoader.GetValue(4168));
				return;
			}

			// An admin fingerprint opens the admin view instead of recording a pass.
			if (rec.FingerAdmin == ResourceLoader.GetValue(4152))
			{
				ShowSubscriber(sub, ResourceLoader.GetValue(4156) != 0);
				ShowAdminView(ResourceLoader.GetValue(4160) != 0);
				return;
			}

			if (mIsFingerPrompt)
			{
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(3823), sub, ticks, (byte)ResourceLoader.GetValue(4184)), null, async () =>
				{
					ModeDialog dialog = new ModeDialog();
					dialog.ShowDialog();
					// Closing the dialog without a direction records nothing.
					if (dialog.Mode != ViewMode.None)
					{
						await KeepPass(sub, ticks, (byte)dialog.Mode);
					}
				}, ResourceLoader.GetValue(4188));
			}
			else
			{
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(3858), sub, ticks, (byte)mDirection), null, async () =>
				{
					await KeepPass(sub, ticks, (byte)mDirection);
				}, ResourceLoader.GetValue(4204));
			}

			if (mPlaySounds)
			{
				soundOk.Play();
			}
			ShowSubscriber(sub, ResourceLoader.GetValue(4220) != 0);
		}

		#endregion

		#region enrollment methods

		async Task SendTemplate(uint sub)
		{
			// Sends the template built from the enroll samples for the selected subscriber.
			byte[] template = fingerReader.GetEnrollTemplate();
			await hubClient.SendAsync(string.Concat(new object[] {
				BlobLoader.GetText(3993),
				sub,
				BlobLoader.GetText(3395),
				TemplateCodec.Encode(template)
			}), null, null, ResourceLoader.GetValue(4312));
		}

		#endregion
	}
}
