using System;
using System.Configuration;
using System.Threading.Tasks;
using AnalyticServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace analytic.WPF.Tests
{
    /// <summary>The backend stand-in, started in-process on the ServerUrl of the test settings.</summary>
    public sealed class StandInServer : IAsyncDisposable
    {
        public static readonly string Url = ConfigurationManager.AppSettings["ServerUrl"];

        private readonly WebApplication app;

        private StandInServer(WebApplication app) => this.app = app;

        public Store Store => app.Services.GetRequiredService<Store>();

        public static async Task<StandInServer> StartAsync()
        {
            var app = ServerApp.Create(new[] { "--urls", Url });
            await app.StartAsync();
            return new StandInServer(app);
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    /// <summary>One port and the static Session: these tests run one at a time.</summary>
    [CollectionDefinition("server")]
    public class ServerCollection
    {
    }
}
