using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace App
{
	sealed class PhotoViewer : UserControl
	{
		PictureBox mPicture = new PictureBox();

		public PhotoViewer()
		{
			mPicture.Dock = DockStyle.Fill;
			mPicture.SizeMode = PictureBoxSizeMode.Zoom;
			Controls.Add(mPicture);
		}

		public PictureBox GetPictureBox()
		{
			return mPicture;
		}

		// Reads the file into memory, so the photo file stays unlocked.
		public void LoadImage(string path)
		{
			mPicture.Image = path.Length == 0 ? null : Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
		}
	}

	sealed class ModeDialog : Form
	{
		public ViewMode Mode;

		public ModeDialog()
		{
			ClientSize = new Size(200, 40);
			AddButton(ViewMode.In, 10);
			AddButton(ViewMode.Out, 110);
		}

		void AddButton(ViewMode mode, int left)
		{
			Button button = new Button();
			button.Text = mode.ToString();
			button.Left = left;
			button.Top = 10;
			button.Click += delegate
			{
				Mode = mode;
				Close();
			};
			Controls.Add(button);
		}
	}

	sealed class CodeEntryDialog : Form
	{
		public string Code = string.Empty;

		public CodeEntryDialog()
		{
			ClientSize = new Size(200, 70);
			TextBox box = new TextBox();
			box.Bounds = new Rectangle(10, 10, 180, 20);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Location = new Point(10, 40);
			ok.Click += delegate
			{
				Code = box.Text;
				Close();
			};
			AcceptButton = ok;
			Controls.Add(box);
			Controls.Add(ok);
		}
	}
}
