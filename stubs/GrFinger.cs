// Stand-in for the fingerprint reader and its SDK: a finger is "placed" by writing its template bytes to
// the file named by the FINGER environment variable (default "finger"); each read consumes the file.
using System.Collections;
using System.IO;
using GrFingerXLib;

namespace GrFingerXLib
{
	public enum GRConstants
	{
		GR_ENROLL_NOT_READY,
		GR_ENROLL_SUFFICIENT,
		GR_ENROLL_GOOD,
		GR_ENROLL_VERY_GOOD,
		GR_ENROLL_MAX_LIMIT_REACHED,
		GR_NO_FINGER // the stand-in's own: nothing on the reader
	}
}

namespace AxGrFingerXLib
{
	public class AxGrFingerXCtrl
	{
	}
}

namespace TGrFinger
{
	public sealed class FingerReader
	{
		byte[] mTemplate;
		int mSamples;

		bool ReadFinger()
		{
			string path = System.Environment.GetEnvironmentVariable("FINGER") ?? "finger";
			if (!File.Exists(path))
			{
				return false;
			}
			mTemplate = File.ReadAllBytes(path);
			File.Delete(path);
			return true;
		}

		public int Capture()
		{
			return ReadFinger() ? 2 : 0;
		}

		public byte[] GetTemplate()
		{
			return mTemplate;
		}

		public int Enroll()
		{
			if (!ReadFinger())
			{
				return (int)GRConstants.GR_NO_FINGER;
			}
			mSamples++;
			return mSamples < 3 ? mSamples - 1 : (int)GRConstants.GR_ENROLL_GOOD;
		}

		public byte[] GetEnrollTemplate()
		{
			mSamples = 0;
			return mTemplate;
		}

		public bool Identify(ref System.Array template, System.Array reference)
		{
			return StructuralComparisons.StructuralEqualityComparer.Equals(template, reference);
		}
	}
}
