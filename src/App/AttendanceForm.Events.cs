using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jil;
using PeldaRa;

namespace App
{
	public sealed partial class AttendanceForm : Form
	{
		/// <summary>
		/// Keys are ignored while the code box is read-only.
		/// </summary>
		async void OnCodeKeyDown(object sender, KeyEventArgs e)
		{
			if (tbCode.ReadOnly)
			{
				return;
			}

			string code = tbCode.Text.Trim();
			if (e.KeyCode == Keys.Escape)
			{
				ClearDisplay(ResourceLoader.GetValue(4348) != 0);
				ShowAdminView(ResourceLoader.GetValue(4352) != 0);
				return;
			}

			if (e.KeyCode != Keys.Enter)
			{
				return;
			}

			// Enter first clears the enrollment target, so a stale subscriber is never reused for
			// the new code.
			mSelectedSub = 0u;
			ClearDisplay(ResourceLoader.GetValue(4364) != 0);
			if (code.Length == 0)
			{
				ShowAdminView(ResourceLoader.GetValue(4368) != 0);
				return;
			}

			await hubClient.SendAsync(string.Concat(BlobLoader.GetText(4012), code), null, null, ResourceLoader.GetValue(4372));
		}

		async void OnCodeEntryClick(object sender, EventArgs e)
		{
			CodeEntryDialog dialog = new CodeEntryDialog();
			dialog.ShowDialog();
			if (dialog.Code.Length == 0)
			{
				return;
			}

			string code = InputText.Normalize(dialog.Code);
			ClearDisplay(ResourceLoader.GetValue(4400) != 0);
			long ticks = Globals.Clock.NowTicks();

			uint sub;
			if (mCodeDict.TryGetValue(code, out sub))
			{
				// A known code is recorded by subscriber id. An unknown code is sent to the hub as
				// typed. Both carry no direction when prompting is on.
				await hubClient.SendAsync(string.Format(BlobLoader.GetText(3823), sub, ticks, (byte)(mIsFingerPrompt ? ViewMode.None : mDirection)), null, null, ResourceLoader.GetValue(4408));
				ShowSubscriber(sub, ResourceLoader.GetValue(4424) != 0);
				return;
			}

			await hubClient.SendAsync(string.Format(BlobLoader.GetText(4035), code, ticks, (byte)(mIsFingerPrompt ? ViewMode.None : mDirection)), null, null, ResourceLoader.GetValue(4432));
		}

		async void OnClearTemplateClick(object sender, EventArgs e)
		{
			// Clearing needs a selected subscriber.
			if (mSelectedSub == 0u)
			{
				ClearDisplay(ResourceLoader.GetValue(4464) != 0);
				return;
			}

			await hubClient.SendAsync(string.Format(BlobLoader.GetText(4070), mSelectedSub), null, null, ResourceLoader.GetValue(4468));
		}

		// Reads the hub's reply lines, fields split by '|'; a C line holds the card first.
		void OnHubReply(string reply)
		{
			foreach (string line in reply.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = line.Split('|');
				uint sub = uint.Parse(fields[fields[0] == "C" ? 2 : 1]);
				switch (fields[0])
				{
					case "S":
						SubDictRec rec = new SubDictRec();
						rec.Code = fields[2];
						rec.Name = fields[3];
						rec.Filename = fields[4];
						rec.Photo = fields[5];
						rec.FingerAdmin = int.Parse(fields[6]);
						mSubDict[sub] = rec;
						mCodeDict[InputText.Normalize(rec.Code)] = sub;
						break;
					case "F":
						TemplateData finger;
						if (fields[2].Length == 0)
						{
							mUserFingerDict.TryRemove(sub, out finger);
							break;
						}
						finger.Template = TemplateCodec.Decode(fields[2]);
						mUserFingerDict[sub] = finger;
						break;
					case "C":
						mCardDict[ulong.Parse(fields[1])] = sub;
						break;
					case "H":
						RebuildLogGrid(JSON.Deserialize<List<TimeDirectionRec>>(fields[2], Options.Default));
						break;
					case "U":
						// The code box picked this subscriber.
						mSelectedSub = sub;
						ShowSubscriber(sub, false);
						break;
				}
			}
		}

		async void OnCardRead(ulong card)
		{
			await _uiContext;
			uint sub;
			if (mCardDict.TryGetValue(card, out sub))
			{
				await RecordPass(sub);
				return;
			}
			// An unknown card waits for the next identified finger.
			mPendingCard = card;
		}

		void OnEnrollClick(object sender, EventArgs e)
		{
			if (mSelectedSub != 0u)
			{
				mSampleCount = 0;
				mIsEnrollMode = true;
			}
		}

		void OnAdminClick(object sender, EventArgs e)
		{
			ClearDisplay(true);
			ShowAdminView(false);
		}
	}
}
