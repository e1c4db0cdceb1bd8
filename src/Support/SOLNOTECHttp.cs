/*
 * An HTTP client bound by Link to a base address, a timeout and a content type. A request's path is
 * appended to the base address unless it is a full http(s) address itself. Every exchange records
 * whether it was answered, its status and, when nothing answered (no connection, a timeout, an
 * address that is not a valid URL), the reason; none of these is thrown to the caller. openStream
 * reads a server-sent-events stream on its own thread, handing each event to onEvent, until the
 * server closes it, it stays silent past the idle limit or closeStream is called; onDone is called
 * when it ends without closeStream or Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
namespace SOLNOTEC.Support
{
	public class SOLNOTECHttp : IDisposable
	{
		public Action<string> onConsole;
		public Action<string, Exception> onException;

		private readonly HttpClient client = new HttpClient();
		private string baseAddress = string.Empty;
		private string contentType;
		private volatile string bearer;
		private CancellationTokenSource stream;

		/// <summary>
		/// The callers always give (false, true); nothing in them says what the two options mean,
		///  so they are accepted and change nothing.
		/// </summary>
		public SOLNOTECHttp(bool first, bool second)
		{
		}

		/// <summary>
		/// True if the last exchange got an answer.
		/// </summary>
		public bool Answered { get; private set; }

		/// <summary>
		/// The HTTP status of the last exchange, 0 when it got no answer.
		/// </summary>
		public int Status { get; private set; }

		/// <summary>
		/// True if the last exchange was answered with a 2xx status.
		/// </summary>
		public bool Succeeded
		{
			get { return Answered && Status >= 200 && Status < 300; }
		}

		/// <summary>
		/// Why the last exchange got no answer, empty when it got one.
		/// </summary>
		public string NoAnswerReason { get; private set; } = string.Empty;

		/// <summary>
		/// An url-encoded form from alternating names and values.
		/// </summary>
		public static string form(string[] namesAndValues)
		{
			List<string> pairs = new List<string>();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				pairs.Add(Uri.EscapeDataString(namesAndValues[i]) + "=" + Uri.EscapeDataString(namesAndValues[i + 1]));
			return string.Join("&", pairs);
		}

		/// <summary>
		/// Binds this client to the base address that paths are appended to, the seconds a
		///  request may take and the content type of bodies sent without one.
		/// </summary>
		public void Link(string baseAddress, int timeoutSeconds, string contentType)
		{
			this.baseAddress = baseAddress;
			this.contentType = contentType;
			client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
		}

		/// <summary>
		/// Adds a header sent with every request.
		/// </summary>
		public void AddDefaultHeader(string name, string value)
		{
			client.DefaultRequestHeaders.TryAddWithoutValidation(name, value);
		}

		/// <summary>
		/// Sends the token as bearer authorization with every later request, replacing any
		///  earlier one.
		/// </summary>
		public void AddBearerAuthentication(string token)
		{
			bearer = token;
		}

		/// <summary>
		/// Sends a request with an optional body and extra headers and returns the answer text,
		///  or null when nothing answered.
		/// </summary>
		public string sendString(string method, string path, string body, Dictionary<string, string> headers, string contentType)
		{
			using (HttpResponseMessage response = send(method, path, body, headers, contentType, HttpCompletionOption.ResponseContentRead))
			{
				return response?.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			}
		}

		/// <summary>
		/// Posts a form and returns the answer text, or null when nothing answered.
		/// </summary>
		public string postString(string path, string form, Dictionary<string, string> headers, string contentType)
		{
			return sendString(HttpMethod.Post.Method, path, form, headers, contentType);
		}

		/// <summary>
		/// Closes any open stream and opens the event stream at url. Returns true when it was
		///  answered with a 2xx status and is being read; otherwise Answered, Status and
		///  NoAnswerReason tell why not.
		/// </summary>
		public bool openStream(string url, Action<string, string, string> onEvent, Action<string> onDone, int idleSeconds, Dictionary<string, string> headers)
		{
			closeStream();
			// The stream is asked for as event sources ask for one.
			Dictionary<string, string> all = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
			all["Accept"] = "text/event-stream";
			HttpResponseMessage response = send(HttpMethod.Get.Method, url, null, all, null, HttpCompletionOption.ResponseHeadersRead);
			if (response == null || !Succeeded)
			{
				response?.Dispose();
				return false;
			}
			CancellationTokenSource stop = new CancellationTokenSource();
			stream = stop;
			new Thread(() => read(response, stop, url, onEvent, onDone, idleSeconds)) { IsBackground = true }.Start();
			return true;
		}

		/// <summary>
		/// Ends the open stream, if any, without calling its onDone.
		/// </summary>
		public void closeStream()
		{
			Interlocked.Exchange(ref stream, null)?.Cancel();
		}

		/// <summary>
		/// Implements <c>IDisposable.Dispose</c>: closes the stream and the client.
		/// </summary>
		public void Dispose()
		{
			closeStream();
			client.Dispose();
		}

		/// <summary>
		/// Sends one request and records its outcome. Returns the answer, or null when nothing
		///  answered.
		/// </summary>
		private HttpResponseMessage send(string method, string path, string body, Dictionary<string, string> headers, string contentType, HttpCompletionOption completion)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), address(path));
				if (body != null)
				{
					request.Content = new StringContent(body);
					string type = string.IsNullOrEmpty(contentType) ? this.contentType : contentType;
					// Header values go as given, like the other headers.
					if (!string.IsNullOrEmpty(type) && request.Content.Headers.Remove("Content-Type"))
						request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				string token = bearer;
				if (!string.IsNullOrEmpty(token))
					request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
				// A request's own headers replace the bearer and default headers of the same name.
				foreach (KeyValuePair<string, string> h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
				{
					request.Headers.Remove(h.Key);
					request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				HttpResponseMessage response = client.SendAsync(request, completion).GetAwaiter().GetResult();
				Answered = true;
				Status = (int)response.StatusCode;
				NoAnswerReason = string.Empty;
				onConsole?.Invoke(method + " " + request.RequestUri + " " + Status);
				return response;
			}
			catch (Exception e)
			{
				Answered = false;
				Status = 0;
				NoAnswerReason = e.Message;
				onConsole?.Invoke(method + " " + path + " " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// A full http(s) address as it is, any other path appended to the base address.
		/// </summary>
		private Uri address(string path)
		{
			Uri full;
			if (Uri.TryCreate(path, UriKind.Absolute, out full) && (full.Scheme == Uri.UriSchemeHttp || full.Scheme == Uri.UriSchemeHttps))
				return full;
			return new Uri(baseAddress.TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/'));
		}

		/// <summary>
		/// Reads the stream line by line, calling onEvent at each blank line that ends an event
		///  with data. Lines starting with a colon are comments that only keep the stream alive.
		/// </summary>
		private void read(HttpResponseMessage response, CancellationTokenSource stop, string url,
			Action<string, string, string> onEvent, Action<string> onDone, int idleSeconds)
		{
			string type = null, data = null, id = null;
			try
			{
				using (response)
				using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
				{
					while (true)
					{
						string line;
						using (CancellationTokenSource idle = CancellationTokenSource.CreateLinkedTokenSource(stop.Token))
						{
							idle.CancelAfter(TimeSpan.FromSeconds(idleSeconds));
							line = reader.ReadLineAsync(idle.Token).AsTask().GetAwaiter().GetResult();
						}
						// The server has closed the stream.
						if (line == null)
							break;
						if (line == string.Empty)
						{
							if (data != null)
								onEvent?.Invoke(type, data, id);
							type = null;
							data = null;
							continue;
						}
						if (line.StartsWith(":"))
							continue;
						int colon = line.IndexOf(':');
						string field = colon < 0 ? line : line.Substring(0, colon);
						string value = colon < 0 ? string.Empty : line.Substring(colon + 1);
						if (value.StartsWith(" "))
							value = value.Substring(1);
						if (field == "event")
							type = value;
						else if (field == "data")
							data = data == null ? value : data + "\n" + value;
						else if (field == "id")
							id = value;
					}
				}
			}
			catch (Exception e)
			{
				// A cancelled read is the idle limit or closeStream, and a broken connection is an
				// end of the stream like a close; anything else is reported.
				if (!stop.IsCancellationRequested && !(e is OperationCanceledException) && !(e is IOException))
					onException?.Invoke("SOLNOTECHttp.openStream", e);
			}
			onConsole?.Invoke("SOLNOTECHttp stream ended " + url);
			if (!stop.IsCancellationRequested)
				onDone?.Invoke(url);
		}
	}
}
