using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Tests")]

namespace App
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new AttendanceForm());
		}
	}

	// Fields, so a test can point them elsewhere before it makes the form.
	static class Globals
	{
		public static string ApplicationName = Assembly.GetExecutingAssembly().GetName().Name;
		public static string ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		public static string DataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		public static string ServerAddress = Properties.Settings.Default.ServerAddress;
		public static int ServerPort = Properties.Settings.Default.ServerPort;
		public static Clock Clock = new Clock();
	}

	sealed class Clock
	{
		public DateTime Now()
		{
			return DateTime.Now;
		}

		public long NowTicks()
		{
			return Now().Ticks;
		}
	}
}
