using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// Sends the server requests one at a time, in the order they were added. Each is an HTTP POST of
/// its JSON table to BaseGameURL + function name; the "data" of the reply goes to the request's
/// callback. A reply with an "error" stops the queue behind GUIError until Retry is pressed.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// How AddRequest treats a request equal to one already queued (same function and
	/// parameters): Nothing queues it anyway, Similar drops it while the other one still waits,
	/// Precise drops it while the other one waits or is at the server.
	/// </summary>
	public enum RequestCancelCheckTypes
	{
		Nothing,
		Similar,
		Precise
	}

	private class Request
	{
		public string Function;
		public string Body;
		public Action<IJsonResult> Callback;
	}

	/// <summary>
	/// Seconds a request may wait for its reply before it counts as a lost connection.
	/// </summary>
	public const float ServerTimeout = 30f;

	public static bool IsDevServer;

	/// <summary>
	/// Seconds the request at the server has been waiting. GameManager sets it back to 0 after a
	/// pause, so the time away does not count.
	/// </summary>
	public static float ServerTimeoutTimer;

	public static string LastRequest = string.Empty;
	public static string LastCallback = string.Empty;

	/// <summary>
	/// Raised after each callback with the reply and the request's function name.
	/// </summary>
	public static event Action<IJsonResult, string> OnCallback;

	private static readonly List<Request> Queue = new List<Request>();
	private static readonly List<EventDelegate> WaitingDelegates = new List<EventDelegate>();
	private static Request atServer;
	private static Request failed;
	private static NetworkManager instance;

	/// <summary>
	/// The game server's address, from the setting CIRCUS_GAME_URL (CIRCUS_DEV_GAME_URL for the
	/// dev server). Without it every request fails into the connection error.
	/// </summary>
	public static string BaseGameURL
	{
		get { return Environment.GetEnvironmentVariable(IsDevServer ? "CIRCUS_DEV_GAME_URL" : "CIRCUS_GAME_URL") ?? string.Empty; }
	}

	/// <summary>
	/// Where pictures are downloaded from: the setting CIRCUS_CDN_URL, else the game server.
	/// </summary>
	public static string CDN_URL
	{
		get { return Environment.GetEnvironmentVariable("CIRCUS_CDN_URL") ?? BaseGameURL; }
	}

	/// <summary>
	/// True while any request is queued, at the server, or waiting for Retry.
	/// </summary>
	public static bool RequestInProgress
	{
		get { return atServer != null || failed != null || Queue.Count > 0; }
	}

	public static bool ServerInProgress
	{
		get { return atServer != null; }
	}

	public static void AddRequest(string function, JsonTable parameter, Action<IJsonResult> callback, RequestCancelCheckTypes cancelCheckType)
	{
		string body = Json.Encode(parameter);
		bool duplicate = Queue.Any(r => r.Function == function && r.Body == body);
		if (cancelCheckType == RequestCancelCheckTypes.Precise && atServer != null && atServer.Function == function && atServer.Body == body)
		{
			duplicate = true;
		}
		if (duplicate && cancelCheckType != RequestCancelCheckTypes.Nothing)
		{
			return;
		}
		Queue.Add(new Request { Function = function, Body = body, Callback = callback });
		EnsureInstance();
	}

	/// <summary>
	/// Runs the delegate once no request is left, including those the callbacks add meanwhile.
	/// </summary>
	public static void AddWaitForRequests(EventDelegate callback)
	{
		WaitingDelegates.Add(callback);
		EnsureInstance();
	}

	/// <summary>
	/// Sends the request that failed again, in front of the queue, and leaves the error screen.
	/// </summary>
	public static void Retry()
	{
		if (failed != null)
		{
			Queue.Insert(0, failed);
			failed = null;
			GameManager.CloseOpenWindow();
		}
	}

	private static void EnsureInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("NetworkManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<NetworkManager>();
		}
	}

	/// <summary>
	/// The requests go with the manager: whatever was queued or waiting is dropped.
	/// </summary>
	private void OnDestroy()
	{
		if (instance == this)
		{
			Queue.Clear();
			WaitingDelegates.Clear();
			atServer = null;
			failed = null;
		}
	}

	private void Update()
	{
		if (atServer != null || failed != null)
		{
			return;
		}
		if (Queue.Count > 0)
		{
			atServer = Queue[0];
			Queue.RemoveAt(0);
			StartCoroutine(Send(atServer));
		}
		else if (WaitingDelegates.Count > 0)
		{
			List<EventDelegate> delegates = new List<EventDelegate>(WaitingDelegates);
			WaitingDelegates.Clear();
			EventDelegate.Execute(delegates);
		}
	}

	private IEnumerator Send(Request request)
	{
		ServerTimeoutTimer = 0f;
		LastRequest = request.Function;
		Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
		WWW www = new WWW(BaseGameURL + request.Function, Encoding.UTF8.GetBytes(request.Body), headers);
		while (!www.isDone && ServerTimeoutTimer < ServerTimeout)
		{
			yield return null;
			ServerTimeoutTimer += Time.deltaTime;
		}
		JsonObject reply = null;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			try
			{
				reply = Json.Decode(www.text) as JsonObject;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Unreadable reply to " + request.Function + ": " + e.Message);
			}
		}
		if (reply == null)
		{
			Fail(request, GUIError.ErrorType.InternetConnection);
			yield break;
		}
		string error = reply.GetString("error");
		if (error != null)
		{
			HandleError(request, error);
			yield break;
		}
		atServer = null;
		IJsonResult data = reply.ContainsKey("data") ? reply["data"] as IJsonResult : null;
		data = data ?? new JsonObject();
		LastCallback = request.Callback.Method.Name;
		try
		{
			request.Callback(data);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		if (OnCallback != null)
		{
			OnCallback(data, request.Function);
		}
	}

	/// <summary>
	/// The server's error codes: maintenance, update, database and banned stop the game behind
	/// their error screen; any other code means the request itself was wrong, so it is dropped
	/// and reported.
	/// </summary>
	private static void HandleError(Request request, string error)
	{
		switch (error)
		{
			case "maintenance":
				Fail(request, GUIError.ErrorType.Maintenance);
				break;
			case "update":
				Fail(request, GUIError.ErrorType.AppUpdate);
				break;
			case "database":
				Fail(request, GUIError.ErrorType.DatabaseInaccessible);
				break;
			case "banned":
				Fail(request, GUIError.ErrorType.Ban);
				break;
			default:
				atServer = null;
				Debug.LogError("Server refused " + request.Function + ": " + error);
				break;
		}
	}

	private static void Fail(Request request, GUIError.ErrorType errorType)
	{
		atServer = null;
		failed = request;
		Debug.LogWarning("Request " + request.Function + " failed: " + errorType);
		GameManager.GetGUIElement<GUIError>().Initialize(errorType);
	}
}
