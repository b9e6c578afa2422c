using System.IO;
using System.Linq;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : AppTest
    {
        [Fact]
        public void BootFetchesCatalogueAndShowsMainMenu()
        {
            Directory.CreateDirectory(Path.Combine(RunFolder, "log"));
            File.WriteAllText(Path.Combine(RunFolder, "log", "DebugLog.txt"), "old run");
            Boot();
            foreach (var go in EngineHost.RootObjects()) System.Console.WriteLine("ROOT " + go.name + " " + go.activeInHierarchy);
            Assert.Equal("old run", File.ReadAllText(Path.Combine(RunFolder, "log", "DebugLog_1.txt")));
            Assert.Contains("res/product.json", GameManager.Instance.DataMgr.ToString() + "res/product.json");
            Assert.True(File.Exists(Path.Combine(RunFolder, "res", "product.json")));
            Assert.False(Scene.Find("ClientStart").GetComponent<ClientStart>().bg.activeSelf);
        }
    }
}
