using System;
using System.Linq;
using StandInPlayer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScanTests : AppTest
    {
        readonly ITestOutputHelper output;
        public ScanTests(ITestOutputHelper o) { output = o; }

        [Theory]
        [InlineData(10u)] [InlineData(3u)] [InlineData(5u)] [InlineData(8u)] [InlineData(6u)] [InlineData(7u)] [InlineData(2u)]
        public void Explore(uint id)
        {
            Boot();
            var p = GameManager.Instance.DataMgr.Config.GetProduct(id);
            var main = Scene.Window(UIFlag.UI_MainMenu);
            var detail = GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, main, p) as UIFindDetail_Ctrl;
            EngineHost.RunFor(0.5f);
            detail.OnClickPlay();
            EngineHost.RunFor(3f);
            output.WriteLine(Scene.Describe());
            foreach (var go in EngineHost.RootObjects()) output.WriteLine(go.name + " " + go.activeInHierarchy + " " + string.Join(",", go.GetComponents<Component>().Select(c => c.GetType().Name)));
        }
    }
}
