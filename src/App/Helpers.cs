using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace App
{
	static class TimeCode
	{
		// Seconds since 2000-01-01 local time; 0 means no time.
		public static DateTime ToDateTime(int seconds)
		{
			return seconds == 0 ? DateTime.MinValue : new DateTime(2000, 1, 1).AddSeconds(seconds);
		}
	}

	static class DateText
	{
		public static string FormatDate(DateTime date)
		{
			return date.ToShortDateString();
		}

		public static string FormatTime(DateTime time)
		{
			return time == DateTime.MinValue ? string.Empty : time.ToString("HH:mm");
		}
	}

	static class TextUtil
	{
		public static string Clean(object value)
		{
			return string.Concat(value.ToString().Split(Path.GetInvalidFileNameChars()));
		}
	}

	static class InputText
	{
		public static string Normalize(string text)
		{
			return text.Trim().ToUpperInvariant();
		}
	}

	static class TemplateCodec
	{
		public static string Encode(byte[] template)
		{
			return Convert.ToBase64String(template);
		}

		public static byte[] Decode(string text)
		{
			return Convert.FromBase64String(text);
		}
	}

	static class GridStyles
	{
		public sealed class LeftTextColumn : DataGridViewTextBoxColumn
		{
			public LeftTextColumn(string header, int width, DataGridViewContentAlignment alignment)
			{
				HeaderText = header;
				Width = width;
				DefaultCellStyle.Alignment = alignment;
			}
		}
	}

	// Lets "await context" go on at once when already on that context, else post the rest to it.
	static class ContextAwaiter
	{
		public static Awaiter GetAwaiter(this SynchronizationContext context)
		{
			return new Awaiter(context);
		}

		public struct Awaiter : INotifyCompletion
		{
			SynchronizationContext mContext;

			public Awaiter(SynchronizationContext context)
			{
				mContext = context;
			}

			public bool IsCompleted
			{
				get { return SynchronizationContext.Current == mContext; }
			}

			public void OnCompleted(Action continuation)
			{
				mContext.Post(state => continuation(), null);
			}

			public void GetResult()
			{
			}
		}
	}
}
