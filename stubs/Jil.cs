// Stand-in for the Jil JSON library (not served by the registry): hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Jil
{
	public sealed class Options
	{
		public static readonly Options Default = new Options();
	}

	public static class JSON
	{
		public static string Serialize<T>(T value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static T Deserialize<T>(string text, Options options)
		{
			return JsonConvert.DeserializeObject<T>(text);
		}
	}
}
