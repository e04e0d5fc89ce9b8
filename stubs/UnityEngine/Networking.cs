// Stand-in for the Unity engine's web requests (UnityEngine.WWW, WWWForm and
// UnityEngine.Networking.UnityWebRequest): real HTTP through HttpClient. A request starts when it is
// made; the frame loop waits for its answer before the next frame, and an error lands in `error`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
				return Encoding.UTF8.GetBytes(body);
			}
		}
	}

	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly Task task;
		private byte[] body = new byte[0];
		private string errorText;
		private Texture2D loadedTexture;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			task = Send(url, postData, headers);
			Engine.AddRequest(this);
		}

		public string url { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		/// <summary>
		/// Here this is only 0 before the answer and 1 after it. Unity's WWW reports the fraction
		/// downloaded in between.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? errorText : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? body : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>Images are not decoded: a blank texture of the size a PNG header gives (else 8 by 8).</summary>
		public Texture2D texture
		{
			get
			{
				if (loadedTexture == null)
				{
					byte[] b = bytes;
					bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
					int w = png ? (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19] : 8;
					int h = png ? (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] : 8;
					loadedTexture = new Texture2D(w, h);
				}
				return loadedTexture;
			}
		}

		internal void WaitForCompletion()
		{
			try
			{
				task.Wait();
			}
			catch (AggregateException)
			{
			}
		}

		private async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					body = await File.ReadAllBytesAsync(new Uri(address).LocalPath).ConfigureAwait(false);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							{
								if (request.Content != null)
								{
									request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
								}
							}
							else
							{
								request.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
					{
						body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
						{
							responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
						}
						if (!response.IsSuccessStatusCode)
						{
							errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		/// <summary>
		/// This does nothing here, so the request runs on. In Unity, Dispose aborts a running
		/// download and frees the object's resources.
		/// </summary>
		public void Dispose()
		{
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal WWW Request;

		public string text
		{
			get { return Request != null ? Request.text : string.Empty; }
		}

		public byte[] data
		{
			get { return Request != null ? Request.bytes : new byte[0]; }
		}
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	/// <summary>A GET or form POST sent on SendWebRequest, through the same HTTP path as WWW.</summary>
	public sealed class UnityWebRequest : IDisposable
	{
		private readonly byte[] postData;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		private WWW request;

		private UnityWebRequest(string url, byte[] postData, Dictionary<string, string> formHeaders)
		{
			this.url = url;
			this.postData = postData;
			if (formHeaders != null)
			{
				foreach (KeyValuePair<string, string> h in formHeaders)
				{
					headers[h.Key] = h.Value;
				}
			}
			downloadHandler = new DownloadHandler();
		}

		public string url { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get { return request != null && request.isDone; } }
		public string error { get { return request != null ? request.error : null; } }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, null, null);
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, formData.data, formData.headers);
		}

		/// <summary>
		/// This is empty here. Unity's UnityWebRequest.Dispose aborts a request still in flight and
		/// frees its native resources.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
