/*
 * Test helper: starts the game as the player does, on a fresh data folder, with web requests
 * pointed at a closed loopback port (the offline branch) unless a test serves the rates itself.
 */
using System;
using System.IO;
using BitcoinDealer.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BitcoinDealer.Tests
{
    public abstract class Game : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "dealer-test-" + Guid.NewGuid().ToString("N"));

        protected Game()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", "http://127.0.0.1:9");
        }

        /// <summary>Starts (or restarts) the game on the same data folder and returns the screen.</summary>
        protected string Start()
        {
            Host.Start();
            return Host.Screen();
        }

        /// <summary>Runs player commands, one a line, and returns the screen after the last.</summary>
        protected string Play(params string[] commands)
        {
            string screen = Host.Screen();
            foreach (string command in commands)
            {
                screen = Host.Execute(command);
                Assert.DoesNotContain("no clickable object", screen.Split('\n')[0]);
                Assert.DoesNotContain("ambiguous", screen.Split('\n')[0]);
            }
            return screen;
        }

        public void Dispose()
        {
            UnityEngine.EngineHost.Reset();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
