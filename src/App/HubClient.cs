using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App
{
	sealed class HubClient
	{
		HttpClient mClient = new HttpClient();
		string mAddress;
		Action<string> mOnReply;

		public HubClient(string address, int port, Action<string> onReply)
		{
			mAddress = string.Format("http://{0}:{1}/", address, port);
			mOnReply = onReply;
		}

		// Without onFailure, a hub that can't be reached, times out or answers an error throws.
		public async Task SendAsync(string message, Action<string> onReply, Func<Task> onFailure, int timeoutMs)
		{
			string reply;
			try
			{
				using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMs))
				{
					HttpResponseMessage response = await mClient.PostAsync(mAddress, new StringContent(message), timeout.Token);
					reply = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
				}
			}
			catch (Exception) when (onFailure != null)
			{
				await onFailure();
				return;
			}
			(onReply ?? mOnReply)(reply);
		}
	}

	static class PhotoDownloader
	{
		// Returns the path of the downloaded photo, or "" when the server has none.
		public static async Task<string> DownloadAsync(string address, int port, string directory, string rootDirectory, string folder, string query, string tempName, string name)
		{
			using (HttpClient client = new HttpClient())
			{
				HttpResponseMessage response = await client.GetAsync(string.Format("http://{0}:{1}/{2}/{3}{4}", address, port, Uri.EscapeDataString(folder), Uri.EscapeDataString(name), query));
				if (response.StatusCode == HttpStatusCode.NotFound)
				{
					return string.Empty;
				}
				byte[] data = await response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync();
				string tempPath = Path.Combine(rootDirectory, tempName);
				File.WriteAllBytes(tempPath, data);
				Directory.CreateDirectory(directory);
				string path = Path.Combine(directory, Path.GetFileName(name));
				File.Move(tempPath, path);
				return path;
			}
		}
	}
}
