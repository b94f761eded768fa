using System.Configuration;
using System.IO;
using System.Media;

namespace App.Properties
{
	// Application settings; the defaults stand in App.config too, so App.exe.config can change them.
	sealed class Settings : ApplicationSettingsBase
	{
		public static readonly Settings Default = new Settings();

		[ApplicationScopedSetting, DefaultSettingValue("True")]
		public bool MsgOnNetFault { get { return (bool)this["MsgOnNetFault"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("False")]
		public bool IsCardReader { get { return (bool)this["IsCardReader"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("False")]
		public bool IsArduino { get { return (bool)this["IsArduino"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("#DDE6F0")]
		public string BackgroundColor { get { return (string)this["BackgroundColor"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("False")]
		public bool AskDirection { get { return (bool)this["AskDirection"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("False")]
		public bool PlaySounds { get { return (bool)this["PlaySounds"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("localhost")]
		public string ServerAddress { get { return (string)this["ServerAddress"]; } }

		[ApplicationScopedSetting, DefaultSettingValue("8080")]
		public int ServerPort { get { return (int)this["ServerPort"]; } }
	}

	// The sounds are embedded, short and silent placeholders.
	static class Resources
	{
		public static Stream SoundOk { get { return Sound("SoundOk"); } }
		public static Stream SoundError { get { return Sound("SoundError"); } }
		public static Stream SoundNotice { get { return Sound("SoundNotice"); } }

		static Stream Sound(string name)
		{
			return typeof(Resources).Assembly.GetManifestResourceStream(name);
		}
	}
}

namespace App
{
	sealed class SoundClip
	{
		SoundPlayer mPlayer;

		public SoundClip(Stream stream)
		{
			mPlayer = new SoundPlayer(stream);
		}

		public void Play()
		{
			mPlayer.Play();
		}
	}
}
