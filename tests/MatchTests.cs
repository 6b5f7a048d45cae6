using System;
using System.Linq;
using Example;
using Server;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class MatchTests
{
    private readonly ITestOutputHelper _out;
    public MatchTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void Scratch()
    {
        using (var game = new Game())
        {
            Debug.logged += l => _out.WriteLine(l);
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Scene == "menu" && Game.Find("FirstPage") != null));
            NGUITools.SetActive(ConsoleCommands.FindAny("OfflineMatch"), true);
            Host.RunFrames(10);
            Army Unit(string n, PlayerType side) => MatchManager.Armies.First(a => a.armyName == n && a.PlayerType == side);
            void Dump() { foreach (var a in MatchManager.Armies) _out.WriteLine("  " + a.armyName + " " + a.PlayerType + " hp " + a.Health + (a.Dead ? " dead" : "")); }
            var me = Unit("SimpleSoldier", PlayerType.Player);
            var p = Example.Units.Touches.OnScreen(me.transform.position);
            _out.WriteLine("turn " + MatchManager.turn + " at " + p);
            Example.Units.Touches.Drag(p, new Vector2(p.x - 150, p.y));
            Host.RunFrames(60);
            _out.WriteLine("after shot: turn " + MatchManager.turn + " allow " + MatchManager.ALLOW_CHANGE_TURN);
            Dump();
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Opponent, 30));
            _out.WriteLine("bot turn at " + Time.time);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player, 30));
            _out.WriteLine("back at " + Time.time);
            Dump();
        }
    }
}
