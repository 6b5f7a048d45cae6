// Stand-in game server: starts the REST server and the realtime websocket (Kestrel) on this machine, for the program and for tests in-process.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class GameServerHost
    {
        // port 0 takes a free port; state null loads seed.json beside the assembly. The realtime websocket
        // (/socketcluster/) is served on the same port, and also on realtimePort when that is another fixed port.
        public static Running Start(int port = 0, string host = "127.0.0.1", GameState state = null, int realtimePort = 0)
        {
            state = state ?? GameState.Load();
            bool ownPort = realtimePort > 0 && realtimePort != port;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(ownPort ? $"http://{host}:{port};http://{host}:{realtimePort}" : $"http://{host}:{port}");
            var app = builder.Build();
            var realtime = new Realtime(state);
            realtime.Map(app);
            RestApi.Map(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            var url = addresses.First(a => !ownPort || new Uri(a).Port != realtimePort);
            var realtimeUrl = "ws://" + host + ":" + (ownPort ? realtimePort : new Uri(url).Port) + "/socketcluster/";
            return new Running(app, state, url, realtime, realtimeUrl);
        }

        public sealed class Running : IDisposable
        {
            private readonly WebApplication _app;

            internal Running(WebApplication app, GameState state, string url, Realtime realtime, string realtimeUrl)
            {
                _app = app;
                State = state;
                Realtime = realtime;
                RealtimeUrl = realtimeUrl;
                Url = url.TrimEnd('/');
                Port = new Uri(Url).Port;
            }

            // e.g. "http://127.0.0.1:41234": what ServerManager.serverUri should be set to.
            public string Url { get; }
            public int Port { get; }
            public GameState State { get; }

            // e.g. "ws://127.0.0.1:41234/socketcluster/": what SocketManager.url (RealtimeServerManager._uri) should be set to.
            public string RealtimeUrl { get; }

            // Its timings (RobotWait, TurnTimeout, ...) may be set lower by tests; Matches lists the running matches.
            public Realtime Realtime { get; }

            public void WaitForShutdown() => _app.WaitForShutdownAsync().GetAwaiter().GetResult();

            public void Stop() => _app.StopAsync().GetAwaiter().GetResult();

            public void Dispose()
            {
                Stop();
                ((IDisposable)_app).Dispose();
            }
        }
    }
}
