using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Belvara.Api;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belvara.Tests
{
    /// <summary>
    /// The replacement API, in-process on a free loopback port that RestService is pointed at.
    /// </summary>
    public static class TestApi
    {
        static readonly string Url = "http://127.0.0.1:" + FreePort();
        static WebApplication app;

        static TestApi()
        {
            Environment.SetEnvironmentVariable("BELVARA_API_URL", Url);
        }

        /// <summary>Starts it anew from its seed data, forgetting the tokens it issued.</summary>
        public static void Restart()
        {
            // Off the phone's main loop, which is not running while this waits.
            Task.Run(async () =>
            {
                if (app != null)
                    await app.StopAsync();
                app = ApiServer.Build(WebApplication.CreateBuilder(new[] { "--urls=" + Url }));
                await app.StartAsync();
            }).Wait();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
