namespace App
{
	public enum ViewMode : byte
	{
		None,
		In,
		Out
	}

	public struct SubDictRec
	{
		public string Code;
		public string Name;
		public string Filename;
		public string Photo;
		public int FingerAdmin;
	}

	public struct TemplateData
	{
		public byte[] Template;
	}

	public struct LogTimeData
	{
		public uint Sub;
		public long Ticks;
		public byte Direction;
	}

	/// <summary>
	/// A class, so a row in a list can be changed in place.
	/// </summary>
	public sealed class Coordinates
	{
		public int Horizontal;
		public int Vertical;
	}
}
