// Stand-in for the game's server (not a rebuilt server): answers over HTTP on 127.0.0.1 each function
// the client's NetworkRequests send, with a reply built from the request's values and the in-memory
// state of one player. A request is a POST of the JSON parameter table to /<function>; the reply is
// {"data": ...}, or {"error": code} for an unknown function ("unknownFunction"), a missing or bad
// value ("badValue"), a session that is not the player's ("session") or a fault of the stand-in
// itself ("serverError"). Error reports (user__logError) are taken with any session, or none. The
// payment module's purchase validation (a form POST to /payment__validate) is answered in plain text,
// the cross-promotion menus' GETs (GameServer.CrossPromotion.cs) with the bare JSON of the data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>Marks a method as the handler of one server function.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class FunctionAttribute : Attribute
	{
		public FunctionAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>Thrown by a handler to answer with an error code.</summary>
	public sealed class ServerError : Exception
	{
		public ServerError(string code, string message) : base(message)
		{
			Code = code;
		}

		public string Code { get; private set; }
	}

	public partial class GameServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>();
		private readonly object gate = new object();
		private Thread thread;

		/// <summary>Every function asked for, in order.</summary>
		public readonly List<string> Calls = new List<string>();

		public GameServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				foreach (FunctionAttribute function in method.GetCustomAttributes<FunctionAttribute>())
				{
					functions.Add(function.Name, method);
				}
			}
			Player = new PlayerState();
		}

		/// <summary>The address the client is pointed at, ending in a slash.</summary>
		public string Url { get; private set; }

		public PlayerState Player { get; set; }

		/// <summary>
		/// The server's clock in Unix seconds. A host whose game time runs faster than the wall
		/// clock sets it to follow the game, so timers on both sides agree.
		/// </summary>
		public Func<double> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

		protected double Now
		{
			get { return Clock(); }
		}

		public IEnumerable<string> Functions
		{
			get { return functions.Keys; }
		}

		public GameServer Start()
		{
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			return this;
		}

		public void Dispose()
		{
			if (listener.IsListening)
			{
				listener.Stop();
			}
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				string function = context.Request.Url.AbsolutePath.Trim('/');
				if (AnswerMenu(function, context))
				{
					continue;
				}
				bool payment = function == PaymentValidationPath;
				string reply = payment ? ValidatePurchase(body) : Answer(function, body);
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = payment ? "text/plain" : "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		/// <summary>The reply text to one request: the function's name and its JSON parameters.</summary>
		public string Answer(string function, string body)
		{
			JObject reply = new JObject();
			lock (gate)
			{
				Calls.Add(function);
				MethodInfo method;
				if (!functions.TryGetValue(function, out method))
				{
					reply["error"] = "unknownFunction";
					return reply.ToString(Formatting.None);
				}
				try
				{
					JObject request = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
					JToken ssid = request["ssid"];
					if (function != "user__logError" && ssid != null && ssid.Type == JTokenType.String && Player.Ssid != null && (string)ssid != Player.Ssid)
					{
						throw new ServerError("session", "ssid is not the player's session");
					}
					reply["data"] = (JToken)method.Invoke(this, new object[] { request }) ?? new JObject();
				}
				catch (Exception e)
				{
					Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					reply["error"] = cause is ServerError ? ((ServerError)cause).Code : cause is JsonException ? "badValue" : "serverError";
					reply["message"] = cause.Message;
				}
			}
			return reply.ToString(Formatting.None);
		}

		/// <summary>An integer parameter; missing or not a number answers badValue.</summary>
		protected static int Int(JObject request, string key)
		{
			JToken token = request[key];
			int value;
			if (token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float))
			{
				return (int)token;
			}
			if (token != null && token.Type == JTokenType.String && int.TryParse((string)token, out value))
			{
				return value;
			}
			throw new ServerError("badValue", "parameter " + key + " must be a number");
		}

		/// <summary>A text parameter; missing answers badValue.</summary>
		protected static string Text(JObject request, string key)
		{
			JToken token = request[key];
			if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Object || token.Type == JTokenType.Array)
			{
				throw new ServerError("badValue", "parameter " + key + " is missing");
			}
			return (string)token;
		}

		protected static bool Flag(JObject request, string key)
		{
			JToken token = request[key];
			return token != null && (token.Type == JTokenType.Boolean ? (bool)token : token.Type == JTokenType.Integer && (int)token != 0);
		}

		protected static void Require(bool condition, string message)
		{
			if (!condition)
			{
				throw new ServerError("badValue", message);
			}
		}
	}
}
