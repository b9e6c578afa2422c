/*
 * Checks what a normal boot leaves in the run folder and how a later boot without a server falls
 * back on it.
 */
using System.IO;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : AppTest
    {
        [Fact]
        public void BootRedirectsLogSavesCatalogueAndShowsMainMenu()
        {
            string log = Path.Combine(RunFolder, "log");
            Directory.CreateDirectory(log);
            // A log left from an earlier run must be moved aside to DebugLog_1.txt, not
            // overwritten.
            File.WriteAllText(Path.Combine(log, "DebugLog.txt"), "old run");
            Boot();
            Assert.Equal("old run", File.ReadAllText(Path.Combine(log, "DebugLog_1.txt")));
            string saved = File.ReadAllText(Path.Combine(RunFolder, "res", "product.json"));
            Assert.Contains("\"Product\"", saved);
            // The startup background is hidden once the main menu shows.
            Assert.False(Scene.Find("ClientStart").GetComponent<ClientStart>().bg.activeSelf);
            Assert.Contains(GameManager.Instance.DataMgr.Config.Product, p => p.ID == 3);
        }

        [Fact]
        public void OfflineBootUsesSavedCatalogueAndSaysSo()
        {
            Boot();
            // A null base URL starts offline; the catalogue saved by the first boot must still
            // provide product 3.
            Assert.True(Scene.Boot(RunFolder, null), "main menu did not show offline");
            Assert.Contains("连接服务器失败，将使用本地配置！", Tips());
            Assert.Contains(GameManager.Instance.DataMgr.Config.Product, p => p.ID == 3);
        }
    }
}
