// Stand-in for the high resolution timer library: one background thread calls the callback every period.
using System.Threading;

namespace THighResolutionTimer
{
	public delegate void HighResolutionTimerCallback();

	public sealed class HighResolutionTimer
	{
		HighResolutionTimerCallback mCallback;
		int mPeriodMs;

		public HighResolutionTimer(HighResolutionTimerCallback callback, int periodMs)
		{
			mCallback = callback;
			mPeriodMs = periodMs;
		}

		public void Start()
		{
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Start();
		}

		void Run()
		{
			while (true)
			{
				mCallback();
				Thread.Sleep(mPeriodMs);
			}
		}
	}
}
