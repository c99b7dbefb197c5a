// Stand-in for Unity's WWW/WWWForm: a URL whose host has a folder under the web root (setting UNITY_WEB_ROOT) is served from it
// (GET returns the file at the URL's path; POST stores the fields and files under <host>/posted/); file:// reads local files;
// any other URL goes through HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add((fieldName, contents, fileName, mimeType)); }
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static int posts;
		readonly Task<(string text, string error)> request;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) request = Task.FromResult(((string)null, "Invalid URL " + url));
			else if (uri.IsFile) request = Task.FromResult(ReadFile(uri.LocalPath));
			else if (Directory.Exists(Path.Combine(Host.webRoot, uri.Host))) request = Task.FromResult(Serve(uri, form));
			else request = Fetch(url, form);
		}

		static (string, string) ReadFile(string path)
		{
			return File.Exists(path) ? (File.ReadAllText(path), (string)null) : ((string)null, "Couldn't open file " + path);
		}

		static (string, string) Serve(Uri uri, WWWForm form)
		{
			string site = Path.Combine(Host.webRoot, uri.Host);
			if (form == null) return ReadFile(Path.Combine(site, uri.AbsolutePath.TrimStart('/')));
			string folder = Path.Combine(site, "posted", (++posts).ToString("000") + "_" + Path.GetFileName(uri.AbsolutePath));
			Directory.CreateDirectory(folder);
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> f in form.fields) text.Append(f.Key).Append('=').Append(f.Value.Replace("\n", "\\n")).Append('\n');
			File.WriteAllText(Path.Combine(folder, "fields.txt"), text.ToString());
			foreach (var file in form.files) File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(file.fileName)), file.data);
			return ("OK " + uri.AbsolutePath + " stored " + form.fields.Count + " fields, " + form.files.Count + " files", null);
		}

		static async Task<(string, string)> Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response;
				if (form == null) response = await client.GetAsync(url);
				else
				{
					MultipartFormDataContent content = new MultipartFormDataContent();
					foreach (KeyValuePair<string, string> f in form.fields) content.Add(new StringContent(f.Value), f.Key);
					foreach (var file in form.files) content.Add(new ByteArrayContent(file.data), file.field, file.fileName);
					response = await client.PostAsync(url, content);
				}
				string body = await response.Content.ReadAsStringAsync();
				return response.IsSuccessStatusCode ? (body, (string)null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (Exception e)
			{
				return ((string)null, e.Message);
			}
		}

		/// <summary>
		/// This is internal here, whereas Unity's WWW makes isDone public.
		/// </summary>
		internal bool isDone { get { return request.IsCompleted; } }
		/// <summary>
		/// Progress is only 0 until done and 1 after, unlike Unity, which reports fractional
		/// download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? request.Result.error : null; } }
		public string text { get { return isDone ? request.Result.text ?? string.Empty : string.Empty; } }
	}
}
