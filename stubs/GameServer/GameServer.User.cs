// Stand-in for the game's server: the account, login, translations and the player's status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>The texts the server hands out per language; a language it lacks gets English.</summary>
		public readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>
		{
			{
				"English", new Dictionary<string, string>
				{
					{ "Okay", "Okay" },
					{ "Yes", "Yes" },
					{ "No", "No" },
					{ "Retry", "Retry" },
					{ "popup_changeAccount_failure", "Name or password is wrong." },
					{ "popup_internetConnectionMissing", "No internet connection! Try again?" }
				}
			}
		};

		/// <summary>
		/// A device login: the first device to log in owns the player, and a session id handed out
		/// before stands for it (the game logs in with the one it keeps); another device gets no
		/// session.
		/// </summary>
		[Function("user__login")]
		private JToken Login(JObject request)
		{
			string version = Text(request, "version");
			JObject reply = new JObject();
			if (request["deviceID"] != null)
			{
				string device = Text(request, "deviceID");
				if (Player.DeviceID == null)
				{
					Player.DeviceID = device;
				}
				if (Player.DeviceID != device && !Player.Sessions.Contains(device))
				{
					reply["warning"] = "unknownDevice";
					return reply;
				}
			}
			else
			{
				string name = Text(request, "name");
				string password = Text(request, "password");
				if (Player.Password == null || name != Player.Name || password != Player.Password)
				{
					reply["warning"] = "wrongLogin";
					return reply;
				}
			}
			Player.Ssid = Guid.NewGuid().ToString("N");
			Player.Sessions.Add(Player.Ssid);
			reply["ssid"] = Player.Ssid;
			reply["serverVersion"] = version;
			return reply;
		}

		/// <summary>Gives the player a name and password, so name and password logins work.</summary>
		[Function("user__registerAccount")]
		private JToken RegisterAccount(JObject request)
		{
			string password = Text(request, "password");
			Require(password.Length == 32, "the password must come as its MD5 hash");
			Player.Password = password;
			return new JObject { { "success", true }, { "password", password } };
		}

		[Function("user__getTranslation")]
		private JToken GetTranslation(JObject request)
		{
			string language = Text(request, "lang");
			Dictionary<string, string> texts;
			if (!Translations.TryGetValue(language, out texts))
			{
				texts = Translations["English"];
			}
			return JObject.FromObject(texts);
		}

		/// <summary>The player and the configuration, as user__getItemConf gives it.</summary>
		[Function("user__initGame")]
		private JToken InitializeGame(JObject request)
		{
			JObject reply = (JObject)GetItemConf(request);
			reply["player"] = Player.ToJson();
			return reply;
		}

		/// <summary>The player's data and the ids of the news running now.</summary>
		[Function("user__statusUpdate")]
		private JToken StatusUpdate(JObject request)
		{
			double now = Now;
			return new JObject { { "player", Player.ToJson() }, { "news", new JArray(News.Where(n => n.Start <= now && now <= n.End).Select(n => n.ID)) } };
		}

		[Function("user__refreshLT")]
		private JToken RefreshLoginTimer(JObject request)
		{
			Text(request, "os");
			return Player.Totals(new JObject());
		}

		/// <summary>Error reports are kept, newest last.</summary>
		public readonly List<string> ErrorReports = new List<string>();

		[Function("user__logError")]
		private JToken LogError(JObject request)
		{
			ErrorReports.Add(Text(request, "error"));
			return new JObject();
		}

		/// <summary>
		/// Several calls in one: each entry's "request" is answered with its "data" as that
		/// function would be, and the results come back in the entries' order.
		/// </summary>
		[Function("batch__processCalls")]
		private JToken ProcessCalls(JObject request)
		{
			JArray requests = request["requests"] as JArray;
			Require(requests != null, "requests must be a list");
			JArray results = new JArray();
			foreach (JObject entry in requests.Cast<JObject>())
			{
				string function = Text(entry, "request");
				JObject data = entry["data"] as JObject ?? new JObject();
				JObject answer = JObject.Parse(Answer(function, data.ToString()));
				JObject result = answer["data"] as JObject ?? new JObject { { "warning", (string)answer["error"] } };
				result["requestID"] = entry["requestID"];
				results.Add(result);
			}
			return new JObject { { "results", results } };
		}
	}
}
