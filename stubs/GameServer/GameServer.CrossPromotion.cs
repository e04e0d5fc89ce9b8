// Stand-in for the server of the cross-promotion pop-up's menus (Alvario.Modules.CrossPromotion):
// the other games with their promotion rewards and the promo menu's texts (crosspromo), and the
// news articles a page at a time (mobilenews). The menus ask with a GET whose parameters are in the
// query and parse the bare JSON array of the answer, so these two are answered without the
// {"data": ...} around it; a missing or bad value answers 400 with the error. Its data is its own
// and holds no link or picture.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>A game of the games menu; one with a reward above 0 is promoted in the promo menu.</summary>
	public class PromoGame
	{
		public int ID;
		public string Header;
		public string Text;
		public string Identifier;
		public int Reward;
	}

	/// <summary>A news article of the news menu; its body is the menus' markup in an article element.</summary>
	public class PromoArticle
	{
		public string Date;
		public string Title;
		public string Teaser;
		public string Html;
	}

	public partial class GameServer
	{
		/// <summary>The game's own id (GameManager.GameId): the menus leave it out of their lists.</summary>
		public const int OwnGameID = 101;

		private static readonly string[] MenuFunctions = { "crosspromo", "mobilenews" };

		/// <summary>The games, the own one among them, as the games and promo menus list them.</summary>
		public readonly List<PromoGame> PromoGames = new List<PromoGame>
		{
			new PromoGame { ID = OwnGameID, Header = "This game", Text = "The game itself, which the menus leave out.", Identifier = "standin.circus" },
			new PromoGame { ID = 201, Header = "Sample game A", Text = "Sample game A: a stand-in entry with a reward.", Identifier = "standin.game.a", Reward = 50 },
			new PromoGame { ID = 202, Header = "Sample game B", Text = "Sample game B: a stand-in entry without one.", Identifier = "standin.game.b" }
		};

		/// <summary>The news, newest first; the news menu asks for them a page at a time.</summary>
		public readonly List<PromoArticle> PromoNews = new List<PromoArticle>
		{
			new PromoArticle { Date = "2024-06-01 10:00:00", Title = "Summer tour", Teaser = "The circus goes on tour.", Html = "<article><p>Three new towns wait for the big top.</p></article>" },
			new PromoArticle { Date = "2024-05-15 10:00:00", Title = "New artists", Teaser = "Two jugglers join the ring.", Html = "<article><p>They juggle <b>clubs</b> and rings:</p><ul><li>Anna</li><li>Ben</li></ul></article>" }
		};

		/// <summary>The promo menu's welcome text, and its notice when no promoted game is left.</summary>
		public string PromoWelcome = "Install a game below and get coins for it.";
		public string PromoEmpty = "You have every game of ours. Thank you!";

		/// <summary>
		/// The games menus' list (with the operating system and language asked for), or with
		/// mode=texts the promo menu's texts, each as the menus' JSON parses it.
		/// </summary>
		[Function("crosspromo")]
		private JToken CrossPromotionGames(JObject request)
		{
			Text(request, "lang");
			if (request["mode"] != null)
			{
				Require(Text(request, "mode") == "texts", "unknown mode " + request["mode"]);
				return new JArray(new JObject { { "crosspromo_welcome", PromoWelcome }, { "crosspromo_empty", PromoEmpty } });
			}
			Require(new[] { "android", "ios", "windows" }.Contains(Text(request, "os")), "unknown os " + request["os"]);
			return new JArray(PromoGames.Select(g => new JObject
			{
				{ "id", g.ID },
				{ "header", g.Header },
				{ "text", g.Text },
				{ "images", new JArray() },
				{ "link_url", string.Empty },
				{ "identifier", g.Identifier },
				{ "crosspromotion_active", g.Reward > 0 },
				{ "crosspromotion_reward", g.Reward },
				{ "crosspromotion_currency", string.Empty },
				{ "description_unity", g.Text }
			}));
		}

		/// <summary>The page of news articles from start, at most limit of them.</summary>
		[Function("mobilenews")]
		private JToken CrossPromotionNews(JObject request)
		{
			Text(request, "lang");
			int limit = Int(request, "limit");
			int start = Int(request, "start");
			Require(limit > 0 && start >= 0, "a page starts at 0 or later and holds at least one article");
			return new JArray(PromoNews.Skip(start).Take(limit).Select(a => new JObject
			{
				{ "date", a.Date },
				{ "icon", string.Empty },
				{ "title", a.Title },
				{ "teaser", a.Teaser },
				{ "html", a.Html }
			}));
		}

		/// <summary>
		/// Answers a request of the cross-promotion menus: the query's parameters go to the function,
		/// and its data is the answer. False for any other request.
		/// </summary>
		private bool AnswerMenu(string function, HttpListenerContext context)
		{
			if (!MenuFunctions.Contains(function))
			{
				return false;
			}
			JObject parameters = new JObject();
			foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null))
			{
				parameters[key] = context.Request.QueryString[key];
			}
			JObject reply = JObject.Parse(Answer(function, parameters.ToString(Formatting.None)));
			byte[] bytes = Encoding.UTF8.GetBytes((reply["data"] ?? reply).ToString(Formatting.None));
			context.Response.StatusCode = reply["data"] != null ? 200 : 400;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
			return true;
		}
	}
}
