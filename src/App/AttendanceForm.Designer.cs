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
