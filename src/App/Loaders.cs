using System.Collections.Generic;
using System.Windows.Forms;

namespace App
{
	// The product keeps its texts out of the source: each shows as "[id]", then the slots string.Format fills.
	static class BlobLoader
	{
		public static string GetText(int id)
		{
			string text = "[" + id + "]";
			switch (id)
			{
				case 2328:
				case 4070:
					return text + "{0}";
				case 3761:
					return text + "{0} {1}";
				case 2450:
				case 3786:
				case 3823:
				case 3858:
				case 4035:
					return text + "{0} {1} {2}";
			}
			return text;
		}
	}

	// The product's own values are hidden too; these are chosen from what each caller does with them.
	static class ResourceLoader
	{
		static readonly Dictionary<int, int> mValues = new Dictionary<int, int>();

		static ResourceLoader()
		{
			Set(5000, 3016, 3332, 3388, 4048, 4168, 4188, 4204, 4372, 4408, 4432, 4468);
			Set(10000, 3464, 3480, 3496, 4312);
			Set(1, 4020, 4160, 4220, 4348, 4364, 4400, 4424, 4032, 4152);
			Set(0, 3968, 4016, 4028, 4156, 4352, 4368, 4464, 4184);
			Set(2000, 3980);
			Set(3000, 4024, 4040);
			Set(20, 3052);
			Set(110, 3096);
			Set(80, 3108, 3120);
			Set((int)DataGridViewContentAlignment.MiddleLeft, 3100, 3112, 3124);
			Set(5, 3180);
			Set((int)DataGridViewAutoSizeRowsMode.AllCells, 3200);
			Set(4, 3984);
			Set(2, 4036);
		}

		static void Set(int value, params int[] ids)
		{
			foreach (int id in ids)
			{
				mValues[id] = value;
			}
		}

		public static int GetValue(int id)
		{
			return mValues[id];
		}
	}
}
