using System.Drawing;
using System.Windows.Forms;

namespace App
{
	partial class AttendanceForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbMode;
		private System.Windows.Forms.DataGridView dgEvents;
		private System.Windows.Forms.Label lbTableEvents;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbDateTime;
		private System.Windows.Forms.PictureBox picF;
		private System.Windows.Forms.Label lbCompanyDetails;
		private PhotoViewer photoViewer;
		private System.Windows.Forms.Button buttonCapture;
		private System.Windows.Forms.Button buttonIdentify;
		private System.Windows.Forms.Button buttonEnroll;
		private System.Windows.Forms.TextBox tbDay;
		private System.Windows.Forms.TextBox tbStatusUser2;
		private System.Windows.Forms.TextBox tbMinute;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.TextBox tbCode;
		private System.Windows.Forms.TextBox tbHour;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button buttonAdmin;

		// Makes and lays out the window's controls, as the designer would.
		void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Font = new Font(FontFamily.GenericSansSerif, 14F);
			ClientSize = new Size(800, 480);
			Place(tbHour = new TextBox(), "tbHour", 10, 10, 60, 30);
			Place(label10 = new Label(), "label10", 75, 10, 10, 30);
			Place(tbMinute = new TextBox(), "tbMinute", 90, 10, 100, 30);
			Place(tbDateTime = new TextBox(), "tbDateTime", 200, 10, 150, 30);
			Place(tbDay = new TextBox(), "tbDay", 360, 10, 150, 30);
			Place(lbCompanyDetails = new Label(), "lbCompanyDetails", 520, 10, 270, 30);
			Place(panel1 = new Panel(), "panel1", 0, 55, 800, 2);
			Place(label3 = new Label(), "label3", 10, 70, 80, 30);
			Place(tbName = new TextBox(), "tbName", 100, 70, 440, 30);
			Place(label4 = new Label(), "label4", 10, 110, 80, 30);
			Place(tbCode = new TextBox(), "tbCode", 100, 110, 200, 30);
			Place(lbTableEvents = new Label(), "lbTableEvents", 10, 150, 530, 25);
			Place(dgEvents = new DataGridView(), "dgEvents", 10, 180, 530, 200);
			Place(lbMode = new Label(), "lbMode", 10, 390, 530, 40);
			Place(tbStatusUser2 = new TextBox(), "tbStatusUser2", 10, 440, 530, 30);
			Place(photoViewer = new PhotoViewer(), "photoViewer", 560, 70, 220, 250);
			Place(buttonIdentify = new Button(), "buttonIdentify", 560, 330, 105, 40);
			Place(buttonCapture = new Button(), "buttonCapture", 675, 330, 105, 40);
			Place(buttonEnroll = new Button(), "buttonEnroll", 560, 380, 105, 40);
			Place(buttonAdmin = new Button(), "buttonAdmin", 675, 380, 105, 40);
			Place(picF = new PictureBox(), "picF", 560, 430, 220, 40);
			tbCode.ReadOnly = true;
			tbCode.KeyDown += OnCodeKeyDown;
			dgEvents.Visible = lbMode.Visible = false;
			dgEvents.ReadOnly = true;
			dgEvents.AllowUserToAddRows = false;
			buttonIdentify.Text = "Code";
			buttonIdentify.Click += OnCodeEntryClick;
			buttonCapture.Text = "Clear";
			buttonCapture.Click += OnClearTemplateClick;
			buttonEnroll.Text = "Enroll";
			buttonEnroll.Click += OnEnrollClick;
			buttonAdmin.Text = "Close";
			buttonAdmin.Click += OnAdminClick;
			buttonIdentify.Visible = buttonCapture.Visible = buttonEnroll.Visible = buttonAdmin.Visible = false;
		}

		void Place(Control control, string name, int x, int y, int width, int height)
		{
			control.Name = name;
			control.Bounds = new Rectangle(x, y, width, height);
			Controls.Add(control);
		}
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
