// Starts the program as the player joins it: a back-end stand-in on a free loopback port, a fresh run folder,
// the main scene, frames until the main menu shows.
using System;
using System.IO;
using System.Linq;
using StandInPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class AppTest : IDisposable
    {
        protected readonly GameServer.Server Server = GameServer.Server.Start();
        protected readonly string RunFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected void Boot()
        {
            Assert.True(Scene.Boot(RunFolder, Server.BaseUrl), "main menu did not show");
        }

        protected static T Open<T>(UIFlag flag) where T : UIWindowBase
        {
            return Scene.Window(flag) as T;
        }

        /// <summary>Runs frames until the condition holds (fails the test otherwise).</summary>
        protected static void Until(Func<bool> condition, string what)
        {
            Assert.True(EngineHost.RunUntil(condition, 20), what);
        }

        /// <summary>The texts of the tips shown.</summary>
        protected static string Tips()
        {
            UIWindowBase tip = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_TipInfo);
            return tip == null ? string.Empty : string.Join("|", tip.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text));
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(RunFolder, true); } catch (IOException) { }
        }
    }
}
