// Stand-in for the Unity engine (UnityEngine): coroutines and what they yield (WaitForSeconds, WaitForEndOfFrame, AsyncOperation, WWW, Ping).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 to 1 when done, where Unity reports intermediate loading progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float waitUntil;
		int waitFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.methodName = methodName;
			if (!owner || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= waitFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= waitUntil;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				if (stack.Count == 0) { done = true; return; }
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Messages.LogException(e); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				wait = y;
				waitFrame = Time.frameCount;
				if (y is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}
	}

	// A GET of the url's path and query from Application.server (never the url's own host), finished when made.
	public sealed class WWW
	{
		static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

		public WWW(string url)
		{
			if (Application.server == null) { Debug.Log("WWW " + url + ": no network"); return; }
			try
			{
				System.Net.Http.HttpResponseMessage answer = client.GetAsync(new Uri(new Uri(Application.server), new Uri(url).PathAndQuery)).Result;
				text = answer.Content.ReadAsStringAsync().Result;
				error = answer.IsSuccessStatusCode ? null : (int)answer.StatusCode + " " + answer.ReasonPhrase;
			}
			catch (AggregateException e) { error = e.InnerException.Message; }
		}
		/// <summary>
		/// Always true because the constructor blocks until the response arrives; Unity's WWW
		/// downloads in the background and is false until then.
		/// </summary>
		public bool isDone { get { return true; } }
		public string error { get; private set; } = "no network";
		public string text { get; private set; } = "";
		public string data { get { return text; } }
	}

	// Answered when Application.server's host takes a connection (the address the code names is never contacted).
	public sealed class Ping
	{
		public Ping(string address)
		{
			if (Application.server == null) return;
			Uri host = new Uri(Application.server);
			try { new System.Net.Sockets.TcpClient(host.Host, host.Port).Dispose(); isDone = true; }
			catch (System.Net.Sockets.SocketException) { }
		}
		/// <summary>
		/// Set during the constructor, which blocks on the connection; Unity's Ping stays false
		/// until a reply arrives later.
		/// </summary>
		public bool isDone { get; private set; }
	}
}
