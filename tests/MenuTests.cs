// Jobs of the boot object and the main menu: start, panels, profile, settings, new game, continue,
// menu animation and exit.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// Live looks the object up on each use, so after Restart these see the new objects rather than
    /// ones kept from before.
    /// </summary>
    static MENU_Control Menu => Live<MENU_Control>();
    static NETWORK_Control Net => Live<NETWORK_Control>();

    [Fact]
    public void StartMakesTheFoldersWritesTheSettingsAndOpensTheMenuThenReadsThemBack()
    {
        // Play's constructor has already started the host in dir, so the folders and the settings
        // file exist before the body runs.
        foreach (string folder in new[] { "Data", "Saves", "Ships", "TempSaves" })
            Assert.True(Directory.Exists(Path.Combine(dir, folder)));
        string settings = Path.Combine(dir, "Data", "Settings");
        // A fresh settings file stores restype 2, which opens the game 1920 wide.
        Assert.Contains("#restype=2", File.ReadAllLines(settings));
        Assert.NotNull(Menu);
        Assert.Equal(1920, Screen.width);

        // The settings file is edited on disk and then the game restarts, which shows the values
        // are read at start. restype 0 gives 1280 wide, and Vsync 1 reaches both QualitySettings
        // and the menu.
        File.WriteAllLines(settings, File.ReadAllLines(settings).Select(l => l == "#restype=2" ? "#restype=0" : l == "#Vsync=0" ? "#Vsync=1" : l));
        Restart();
        Assert.Equal(1280, Screen.width);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal(1, Menu.vsync);
    }

    [Fact]
    public void EachMenuButtonOpensItsPanelAloneAndEscapeClosesThemAll()
    {
        // Each toggle shows its own panel and hides any panel that an earlier toggle opened.
        Run("call MENU_Control togglenewgame");
        Assert.True(Menu.canvasnewgame.activeSelf);
        Run("call MENU_Control togglecontinue");
        Assert.True(Menu.canvascontinue.activeSelf);
        Assert.False(Menu.canvasnewgame.activeSelf);
        Run("call MENU_Control togglejoin", "call MENU_Control toggleabout", "call MENU_Control togglepl");
        Assert.True(Menu.canvaspl.activeSelf);
        Assert.False(Menu.canvasabout.activeSelf || Menu.canvasjoin.activeSelf);
        Run("call MENU_Control toggleoptions");
        // Options opens over the player list panel instead of replacing it. One Escape then closes
        // every panel.
        Assert.True(Menu.canvasoptions.activeSelf && Menu.canvaspl.activeSelf);
        Run("key Escape");
        Assert.False(Menu.canvasoptions.activeSelf || Menu.canvaspl.activeSelf || Menu.canvasnewgame.activeSelf);
    }

    [Fact]
    public void ProfileIsFilteredCappedWrittenAtOnceAndReadAtTheNextStart()
    {
        // "Al|i ce!" loses the bar, the space and the mark and becomes "Alice". The 19-letter ship
        // name is cut to 16.
        Run("call MENU_Control setplayername1 Al|i ce!", "call MENU_Control setshipname1 ABCDEFGHIJKLMNOPQRS",
            "call MENU_Control setgender 1", "call MENU_Control setclass 2");
        Assert.Equal("Alice", Menu.inputname.text);
        Assert.Equal("ABCDEFGHIJKLMNOP", Net.shipname);
        // Sdeaths is set by hand here, so only resetstats can have brought it back to 0 after the
        // restart.
        Net.Sdeaths = 7;
        Run("call MENU_Control resetstats");
        // After the restart the menu and network objects both hold the values the setters gave,
        // with no separate save step in between.
        Restart();
        Assert.Equal("Alice", Net.playername);
        Assert.Equal("ABCDEFGHIJKLMNOP", Menu.shipname);
        Assert.Equal(1, Menu.gender);
        Assert.Equal(2, Menu.startingclass);
        Assert.Equal(0, Net.Sdeaths);

        // A name with nothing left after filtering falls back to "Player". An empty ship name
        // falls back to "Riroa".
        Run("call MENU_Control setplayername1 !!", "call MENU_Control setshipname1");
        Assert.Equal("Player", Net.playername);
        Assert.Equal("Riroa", Net.shipname);
    }

    [Fact]
    public void OptionsListEachLargeResolutionOnceAndApplyAndKeepEverySetting()
    {
        Run("call MENU_Control toggleoptions");
        // Each large resolution is listed once, and the caption shows the one chosen from restype
        // 2.
        Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, Menu.dropdres.options.Select(o => o.text));
        Assert.Equal("1920x1080", Menu.dropdres.captionText.text);
        // Each setter applies at once. Music 50 gives an AudioSource volume of 0.1, antialiasing 1
        // gives 2 samples and shadows 3 give VeryHigh. The restart then reads every value back.
        Run("call MENU_Control setres 0", "call MENU_Control setfullsc false", "call MENU_Control setvolmusic 50",
            "call MENU_Control setvsync 1", "call MENU_Control settexqual 2", "call MENU_Control setantiali 1",
            "call MENU_Control setshadres 3", "call MENU_Control setcamangle 80");
        Assert.Equal(1280, Screen.width);
        Assert.False(Screen.fullScreen);
        Assert.Equal(0.1f, Net.GetComponent<AudioSource>().volume, 3);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(2, QualitySettings.antiAliasing);
        Assert.Equal(ShadowResolution.VeryHigh, QualitySettings.shadowResolution);
        Restart();
        Assert.Equal(new[] { 0, 50, 1, 2, 1, 3, 80 }, new[] { Net.restype, Net.volmusic, Net.vsync, Net.textqual, Net.antiali, Net.shadres, Net.camangle });
        Assert.False(Net.fullsc);
    }

    [Fact]
    public void TurningTheAlignmentOffMovesTheWindowToTheCorner()
    {
        // The window starts away from the corner, so a move to (0, 0) can be seen. The move takes
        // effect over the frames run after the setter.
        Screen.mainWindowPosition = new Vector2Int(448, 156);
        Run("call MENU_Control setalignament true", "frames 2");
        Assert.Equal(448, Screen.mainWindowPosition.x);
        Run("call MENU_Control setalignament false", "frames 2");
        Assert.Equal(0, Screen.mainWindowPosition.x);
        Assert.Equal(0, Screen.mainWindowPosition.y);
    }

    [Fact]
    public void NewGameFiltersTheSaveNameCreatesItsFolderStartsTheServerAndLoadsTheGame()
    {
        Run("call MENU_Control togglenewgame");
        // The suggested name for a new save starts as "My Game(1)".
        Assert.Equal("My Game(1)", Menu.inputsavefile.text);
        // The slash and asterisk are dropped and the name is cut to 16 characters: "MySaveWith A
        // Long Name" becomes "MySaveWith A Lon".
        Run("call MENU_Control setsavename My/Save*With A Long Name", "call MENU_Control startgame new", "frames 1");
        Assert.True(Directory.Exists(Path.Combine(dir, "Saves", "MySaveWith A Lon")));
        // Starting a new game sets this instance up as server and loads the game scene, where a
        // player now exists.
        Assert.True(Net.isserver && Net.scenewasloaded);
        Assert.NotNull(Player);
    }

    [Fact]
    public void ANewSaveNameThatClashesAfterFilteringGetsTheNextNumber()
    {
        // Making Saves/Base beforehand makes the filtered "Base!" clash with it, so the save is
        // named "Base(1)" and gets a folder of that name.
        Directory.CreateDirectory(Path.Combine(dir, "Saves", "Base"));
        Run("call MENU_Control togglenewgame", "call MENU_Control setsavename Base!");
        Assert.Equal("Base(1)", Net.savefile);
        Run("call MENU_Control startgame new");
        Assert.True(Directory.Exists(Path.Combine(dir, "Saves", "Base(1)")));
        Assert.NotNull(Player);
    }

    [Fact]
    public void TheMenuCameraSpinsAndTheDroneFliesThenJumpsBack()
    {
        Run("frames 60");
        // Over 60 frames the menu camera's yaw passes 0.4 degrees, and the drone moves toward
        // smaller x every frame.
        Assert.True(Menu.maincamera.transform.eulerAngles.y > 0.4f);
        float x = Menu.drone.transform.localPosition.x;
        Run("frames 1");
        Assert.True(Menu.drone.transform.localPosition.x < x);
        // Setting waitturn below zero makes the next frame put the drone back to an x between 220
        // and 350 and set waitturn to 9.
        Menu.waitturn = -1;
        Run("frames 1");
        Assert.InRange(Menu.drone.transform.localPosition.x, 220, 350);
        Assert.Equal(9, Menu.waitturn);
    }

    [Fact]
    public void ExitGameQuits()
    {
        // exitgame ends in a quit request to the host, which Host.quit records.
        Run("call MENU_Control exitgame");
        Assert.True(Host.quit);
    }
}
