// J1-J3: first launch, nickname registration, login and menu load, through the example's scenes against the
// stand-in server started in-process.
using MainMenuUI;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

/// <summary>
/// The engine collection runs these tests one at a time, since Game.Scene, Game.Find, User.Instance
/// and the MainManager fields are static state shared by every test.
/// </summary>
[Collection("engine")]
public class StartTests
{
    [Fact]
    public void J1_FirstLaunchChecksTheVersionAndLoadsTheMenu()
    {
        using (var game = new Game())
        {
            game.Launch();
            Assert.Equal("preload", Game.Scene);
            // RunUntil returns a bool, so each wait is asserted true to fail the test when the
            // condition is not reached.
            Assert.True(game.RunUntil(() => Game.Scene == "menu"));
            Assert.NotNull(Game.Find("MainMenu"));
            Assert.Null(Game.Find("Match"));
        }
    }

    [Fact]
    public void J1_NewerServerVersionAsksForUpdate_ServerDownShowsItsMessage()
    {
        using (var game = new Game())
        {
            // The first launch uses Version 46 to get the update dialog; the second launch in the
            // same game sets it to 45, so the server-down message decides which dialog appears
            // instead.
            game.Server.State.Version = 46;
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("UpdateDialog") != null));

            game.Server.State.Version = 45;
            game.Server.State.ServerDownMessage = new JObject { ["message"] = "Back soon" };
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("ServerDownDialog") != null));
            Assert.Equal("Back soon", Game.Text("ServerDownDialog/Message"));
            // Thirty more frames with the dialog open must leave the game in preload, so it never
            // moves on to the menu.
            UnityEngine.Host.RunFrames(30);
            Assert.Equal("preload", Game.Scene);
        }
    }

    [Fact]
    public void J2_UnknownDeviceRegistersTheTypedNickname()
    {
        using (var game = new Game())
        {
            game.Launch("device-new-j2");
            Assert.True(game.RunUntil(() => Game.Find("NameInput") != null));
            // Submit is pressed once while the field is still empty; the flow must still accept
            // the later submit with a name.
            Game.Type("press SubmitButton");
            Game.Type("type NameField Alice");
            Game.Type("press SubmitButton");
            Assert.True(game.RunUntil(() => User.Instance.name == "Alice"));
            // The server-side record is found by the device id that was passed to Launch.
            Assert.Equal("Alice", game.Server.State.FindByDevice("device-new-j2").Name);
            // A new player's tutorial state is below 20: the menu goes on to the tutorial scene.
            Assert.True(game.RunUntil(() => Game.Scene == "Tutorial"));
        }
    }

    [Fact]
    public void J3_LoginFillsTheUserAndTheMenu()
    {
        using (var game = new Game())
        {
            // The server lists victory3 three times in a row: the user keeps one.
            var achievements = (JArray)game.Server.State.Seed["achievements"];
            // Each insert copies the entry now at index 1 back into index 1, so two inserts give
            // three equal entries at indices 1 to 3 and shift the later ones by two.
            achievements.Insert(1, achievements[1].DeepClone());
            achievements.Insert(1, achievements[1].DeepClone());
            game.Launch();
            // Both conditions are awaited so the checks below read MainManager after the shop has
            // loaded.
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.USERSHOP != null));
            Assert.Single(User.Instance.achievements, a => a.achievement.key == "victory3");
            Assert.Equal("Tester", User.Instance.name);
            Assert.NotEmpty(MainManager.CARDS);
            Assert.NotEmpty(MainManager.ACHIEVEMENTS);
            // SCENARIOS, MESSAGES and TOUR only have to be set, not to hold entries.
            Assert.NotNull(MainManager.SCENARIOS);
            Assert.NotEmpty(MainManager.PRODUCTS);
            Assert.NotNull(MainManager.MESSAGES);
            Assert.NotNull(MainManager.TOUR);
            Assert.Equal("Tester", Game.Text("TopBar/Name"));
            // Game.Text returns the shown text, so the counters are compared as strings.
            Assert.Equal("2000", Game.Text("TopBar/Stars"));
            Assert.Equal("100", Game.Text("TopBar/Medals"));
            Assert.Equal("450", Game.Text("TopBar/Trophies"));

            // A login the server refuses (401: no device id to name the player) shows the connection error.
            game.Launch("");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "connectError"));
        }
    }
}
