// Stand-in for the game's server (not here): starts the REST endpoints and the WebSocket on 127.0.0.1.
// Usage: GameServer [--urls http://127.0.0.1:5180] [--data server-data.json]; env GAMESERVER_URL also sets the URL.

namespace GameServer;

public static class ServerHost
{
	/// <summary>The state of the server last started in this process.</summary>
	public static ServerState State { get; private set; }

	public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:5180", string dataFile = null)
	{
		var state = ServerState.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "server-data.json"));
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls(url);
		builder.Services.AddSingleton(state);
		var app = builder.Build();
		app.UseWebSockets();
		RestApi.Map(app, state);
		Operator.Map(app, state);
		SocketHub.Map(app, state);
		// Stopping drops the open sockets (else the stop waits for the clients to close them).
		app.Lifetime.ApplicationStopping.Register(() => { lock (state.Sync) foreach (var c in state.Connections) c.Socket.Abort(); });
		await app.StartAsync();
		_ = Lobby.StartScheduled(state, app.Lifetime.ApplicationStopping);
		State = state;
		return app;
	}
}

public static class Program
{
	public static async Task Main(string[] args)
	{
		string url = Environment.GetEnvironmentVariable("GAMESERVER_URL") ?? "http://127.0.0.1:5180", data = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--urls") url = args[i + 1];
			else if (args[i] == "--data") data = args[i + 1];
		}
		var app = await ServerHost.StartAsync(url, data);
		Console.WriteLine("GameServer listening on " + url);
		await app.WaitForShutdownAsync();
	}
}
