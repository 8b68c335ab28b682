// Stand-in for the Unity engine's WWW and WWWForm: a real HTTP POST of the form through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		// Sent as a file part, which makes the whole form multipart.
		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			MultipartFormDataContent multipart = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields)
				multipart.Add(new StringContent(field.Value), field.Key);
			foreach (KeyValuePair<string, byte[]> file in files)
				multipart.Add(new ByteArrayContent(file.Value), file.Key, file.Key + ".dat");
			return multipart;
		}
	}

	/// <summary>
	/// Posts at once; a coroutine that yields it waits until isDone. error is null on success, else
	/// the HTTP status or the exception's message.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task request;

		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone => request.IsCompleted;

		public WWW(string url, WWWForm form)
		{
			request = Post(url, form.Content());
		}

		async Task Post(string url, HttpContent content)
		{
			try
			{
				using HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false);
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}
}
