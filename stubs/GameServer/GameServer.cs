// Stand-in for the two servers the game calls: Yahoo's TimeService (ServerTimeChecker: this machine's clock as
// <Timestamp>Unix seconds</Timestamp>) and the global-vars CDN (SceneLoader.LoadGlobalVariables: a global-vars
// text file). Listens on 127.0.0.1 only; the player reaches it with --server.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer
{
	public static void Main(string[] args)
	{
		int port = 8080;
		string globalvars = Path.Combine("src", "Assets", "Resources", "globalvars.txt");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--globalvars") globalvars = args[i + 1];
		}
		Start(port, globalvars);
		Console.WriteLine("Serving http://127.0.0.1:" + port + "/ (global vars: " + globalvars + ")");
		Thread.Sleep(Timeout.Infinite);
	}

	// Answers in the background until the listener is stopped.
	public static HttpListener Start(int port, string globalvars)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		_ = Serve(listener, globalvars);
		return listener;
	}

	static async Task Serve(HttpListener listener, string globalvars)
	{
		while (listener.IsListening)
		{
			HttpListenerContext request = await listener.GetContextAsync();
			string path = request.Request.Url.AbsolutePath, body = null;
			if (path == "/TimeService/V1/getTime") body = "<Result><Timestamp>" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "</Timestamp></Result>";
			else if (path == "/globalvars.txt") body = File.ReadAllText(globalvars);
			request.Response.StatusCode = body == null ? 404 : 200;
			Console.WriteLine("GameServer: " + request.Request.Url.PathAndQuery + " " + request.Response.StatusCode);
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
			request.Response.OutputStream.Write(bytes, 0, bytes.Length);
			request.Response.Close();
		}
	}
}
