// Stand-in game server: starts the REST server (Kestrel) on this machine, for the program and for tests in-process.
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
        // port 0 takes a free port; state null loads seed.json beside the assembly.
        public static Running Start(int port = 0, string host = "127.0.0.1", GameState state = null)
        {
            state = state ?? GameState.Load();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls($"http://{host}:{port}");
            var app = builder.Build();
            RestApi.Map(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Running(app, state, url);
        }

        public sealed class Running : IDisposable
        {
            private readonly WebApplication _app;

            internal Running(WebApplication app, GameState state, string url)
            {
                _app = app;
                State = state;
                Url = url.TrimEnd('/');
                Port = new Uri(Url).Port;
            }

            // e.g. "http://127.0.0.1:41234": what ServerManager.serverUri should be set to.
            public string Url { get; }
            public int Port { get; }
            public GameState State { get; }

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
