// Jobs of the player in the game scene: intro, movement, interaction, inventory, cargo, status,
// pause, debug overlay, lighting and the in-game options.
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    static GAME_Control Game => Live<GAME_Control>();

    [Fact]
    public void ANewGameStartsInTheIntroWhichTheFirstKeyEnds()
    {
        // Without the H that NewGame sends, the game stays in state 1 with the player in the
        // cutscene. Food holds at 2600 over 20 frames.
        Run("call MENU_Control togglenewgame", "call MENU_Control startgame new", "frames 2");
        PLAYER_PlayerControl p = Player;
        GAME_Control game = Game;
        Assert.Equal(1, game.state);
        Assert.True(p.cutscene);
        Run("frames 20");
        Assert.Equal(2600, p.playerfood);
        // Any key ends the intro: state returns to 0, the cutscene ends and food starts to drop.
        Run("key H", "frames 20");
        Assert.Equal(0, game.state);
        Assert.False(p.cutscene);
        Assert.True(p.playerfood < 2600);
        // Exiting through keycontrol puts state back to 0 even when it was set to 1 by hand.
        game.state = 1;
        Run("call PLAYER_PlayerControl keycontrol exit");
        Assert.Equal(0, game.state);
    }

    [Fact]
    public void BootsHoldToTheFloorWalkSprintJumpAndLetGo()
    {
        PLAYER_PlayerControl p = NewGame();
        // On the floor at z 4.4 the boots take hold (magboots 1) and the player is parented to the
        // ship.
        Stand(0, 4.4f, 0);
        Assert.Equal(1, p.magboots);
        Assert.StartsWith("SHIP-", p.transform.parent.name);
        Run("down W", "frames 20", "up W");
        float walked = p.transform.position.z - 4.4f;
        Stand(0, 4.4f, 0);
        Run("down LeftShift", "down W", "frames 20", "up W", "up LeftShift");
        // Walking must cover at least 0.2 in 20 frames, and sprinting with LeftShift more than 1.5
        // times that distance.
        Assert.True(walked > 0.2f && p.transform.position.z - 4.4f > walked * 1.5f);
        Stand(0, 4.4f, 0);
        Run("key Space", "frames 5");
        // With the boots on, a jump from y 1.38 rises above 1.8 within 5 frames.
        Assert.True(p.transform.position.y > 1.8f);

        Stand(0, 4.4f, 0);
        // G releases the boots (0), and holding Space then lifts the player above 1.6. The next G
        // turns them on again, and the one after gives 4.
        Run("key G");
        Assert.Equal(0, p.magboots);
        Run("down Space", "frames 40", "up Space");
        Assert.True(p.transform.position.y > 1.6f);
        Run("key G");
        Assert.NotEqual(0, p.magboots);
        Run("key G");
        Assert.Equal(4, p.magboots);
        Run("key L");
        // L turns the flashlight off.
        Assert.False(p.flashligh.GetComponent<Light>().enabled);
    }

    [Fact]
    public void MouseLookTurnsThePlayerAndClampsThePitch()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        // Mouse X 50 turns the body to yaw 90. Ten steps of Mouse Y -5 stop at a pitch of 70.
        // Twenty steps of +5 stop at 290, which is -70 as localEulerAngles reports it.
        Run("axis Mouse X 50");
        Assert.Equal(90, p.transform.eulerAngles.y, 1);
        for (int i = 0; i < 10; i++) Run("axis Mouse Y -5");
        Assert.Equal(70, p.maincamera.transform.localEulerAngles.x, 1);
        for (int i = 0; i < 20; i++) Run("axis Mouse Y 5");
        Assert.Equal(290, p.maincamera.transform.localEulerAngles.x, 1);
    }

    [Fact]
    public void ALadderAheadLetsThePlayerClimb()
    {
        PLAYER_PlayerControl p = NewGame();
        // Component 40 is built just ahead. Facing it from z 7 at yaw 90 gives interact 40 and
        // crosshair 5, and Space then climbs above 1.6.
        FindShip().buildcube(40, 100, "closed", 1, 1, 7, 0, 0, 0);
        Stand(0, 7, 90);
        Assert.Equal(40, p.interact);
        Assert.Equal(5, p.defcross);
        Run("down Space", "frames 20", "up Space");
        Assert.True(p.transform.position.y > 1.6f);
    }

    static SHIP_ShipCreate FindShip() => Live<SHIP_ShipCreate>();

    [Fact]
    public void FTogglesDoorsAndTheFighterByTheirNamesAndCrosshairsFollowTheTarget()
    {
        PLAYER_PlayerControl p = NewGame();
        // Facing yaw 270 at z 4.8 aims at a door: interact 3, crosshair 2. F swaps the name suffix
        // between -open and -closed and plays the autodoor1-open clip.
        Stand(0, 4.8f, 270);
        Assert.Equal(3, p.interact);
        Assert.Equal(2, p.defcross);
        Run("key F");
        Assert.EndsWith("-open", p.select.name);
        Assert.Equal("autodoor1-open", p.select.GetComponent<Animation>().playing);
        Run("key F");
        Assert.EndsWith("-closed", p.select.name);

        // F renames the aimed sub-part of component 29. From z 7 it becomes -dop.woff. From z 6.7
        // the hit sub-part is index 3 and becomes -dop.won. Back at z 7 the name reads -dcl.won.
        FindShip().buildcube(29, 100, "closed", 1, 1, 7, 0, 0, 0);
        Stand(0, 7, 90);
        Run("key F");
        Assert.EndsWith("-dop.woff", p.select.name);
        Stand(0, 6.7f, 90);
        Run("key F");
        Assert.Equal(3, p.subcomphitindex);
        Assert.EndsWith("-dop.won", p.select.name);
        Stand(0, 7, 90);
        Run("key F");
        Assert.EndsWith("-dcl.won", p.select.name);

        // The crosshair follows the target: 4 facing forward at z 4.8, and 3 facing back at z 4.3,
        // where the overlay also shows the power startup steps.
        Stand(0, 4.8f, 0);
        Assert.Equal(4, p.defcross);
        Stand(0, 4.3f, 180);
        Assert.Equal(3, p.defcross);
        Assert.Contains("MAIN POWER- STARTUP STEPS", Run("show"));
    }

    [Fact]
    public void TabOpensTheBackpackAndASlotIsSelectedDescribedUsedAndDropped()
    {
        PLAYER_PlayerControl p = NewGame();
        // Scrolling down one notch moves the belt selection from 1 to 2.
        Run("axis Mouse ScrollWheel -1");
        Assert.Equal(2, p.beltselect);
        Run("key Tab");
        Assert.Equal(1, p.inventorytype);
        Assert.True(p.canbackpack.activeSelf);
        p.playerfood = 1000;
        // Hover codes are 100 × row + slot, so 101 is row 1 slot 1. Clicking shows the description
        // of item 3. Using it raises food from 1000 to 1600 and leaves 1 in the stack. Once the
        // stack is dropped, using the empty slot gives the no-use notice.
        Run("call PLAYER_PlayerControl onenter 101", "mouse 10 10", "key Mouse0", "frames 1");
        Assert.Equal(p.itemdescription[3], p.descriptiontext.GetComponent<UnityEngine.UI.Text>().text);
        Run("call PLAYER_PlayerControl useitem");
        Assert.Equal(1600, p.playerfood, 0);
        Assert.Equal(1, p.inventorysize[1, 1]);
        Run("call PLAYER_PlayerControl dropitembutton");
        Assert.Equal(0, p.inventory[1, 1]);
        Run("call PLAYER_PlayerControl useitem");
        Assert.True(Noted("Sorry i have no use for that"));
        Run("key Tab");
        Assert.Equal(0, p.inventorytype);
    }

    [Fact]
    public void ItemsAreDraggedDroppedSentAcrossWithShiftAndSorted()
    {
        PLAYER_PlayerControl p = NewGame();
        // Dragging from 102, row 1 slot 2, picks up item 15. Dropping it on 105 leaves a stack of
        // 2 in slot 5.
        Run("key Tab", "call PLAYER_PlayerControl onenter 102", "mouse 10 10", "down Mouse0", "mouse 40 40", "frames 1", "up Mouse0");
        Assert.True(p.isdragging);
        Assert.Equal(15, p.dragitem);
        Run("call PLAYER_PlayerControl onexit 102", "call PLAYER_PlayerControl onenter 105", "key Mouse0");
        Assert.Equal(15, p.inventory[1, 5]);
        Assert.Equal(2, p.inventorysize[1, 5]);
        Assert.False(p.isdragging);

        // Holding LeftControl when the drag starts takes one unit. A right click on slot 7 places
        // it there as a stack of 1.
        Run("down LeftControl", "mouse 10 10", "down Mouse0", "mouse 50 50", "frames 1");
        Assert.Equal(1, p.dragitemsize);
        Run("up LeftControl", "call PLAYER_PlayerControl onexit 105", "up Mouse0", "call PLAYER_PlayerControl onenter 107", "key Mouse1");
        Assert.Equal(1, p.inventorysize[1, 7]);

        // Shift and click sends slot 1's stack across to row 2, where item 3 lands in slot 5.
        Run("call PLAYER_PlayerControl onexit 107", "call PLAYER_PlayerControl onenter 101", "down LeftShift", "key Mouse0", "up LeftShift");
        Assert.Equal(0, p.inventory[1, 1]);
        Assert.Equal(3, p.inventory[2, 5]);

        // sort 1 packs row 1, so item 15 with 2 units moves to slot 1 and slot 2 is left empty.
        Run("call PLAYER_PlayerControl sort 1");
        Assert.Equal(new[] { 15, 0 }, new[] { p.inventory[1, 1], p.inventory[1, 2] });
        Assert.Equal(2, p.inventorysize[1, 1]);

        // Shift and right click sends half; what does not fit joins the half that stayed.
        p.inventory[1, 2] = 3; p.inventorysize[1, 2] = 5;
        p.inventorysize[2, 5] = 4; p.inventory[2, 6] = 13; p.inventorysize[2, 6] = 1;
        Run("call PLAYER_PlayerControl onenter 102", "down LeftShift", "key Mouse1", "up LeftShift");
        // The target holds 4 and is full at 5, and the next slot holds item 13. So only one unit
        // moves: the source goes from 5 to 4 and the target reaches 5.
        Assert.Equal(new[] { 5, 3, 4 }, new[] { p.inventorysize[2, 5], p.inventory[1, 2], p.inventorysize[1, 2] });
        // Alt and right click while dragging pulls half the slot; the other half keeps its item.
        Run("down LeftControl", "mouse 10 10", "down Mouse0", "mouse 50 50", "frames 1");
        Run("up LeftControl", "call PLAYER_PlayerControl onexit 102", "up Mouse0", "call PLAYER_PlayerControl onenter 102", "down LeftAlt", "key Mouse1", "up LeftAlt");
        // The LeftControl drag takes 1 unit and leaves 3. Alt and right click pulls 2 more, so the
        // drag holds 3 and the slot keeps 1 of item 3.
        Assert.Equal(new[] { 3, 3, 1 }, new[] { p.dragitemsize, p.inventory[1, 2], p.inventorysize[1, 2] });
    }

    [Fact]
    public void ACargoBoxOpensWithFTakesAllPutsAllWritesBackAndCloses()
    {
        PLAYER_PlayerControl p = NewGame();
        // Facing yaw 90 at z 4.8 aims at a cargo box. F opens it as inventorytype 2, with the
        // box's slots copied into row 3.
        Stand(0, 4.8f, 90);
        CARGO_Control box = p.select.GetComponent<CARGO_Control>();
        int items = Enumerable.Range(1, 36).Sum(i => box.cargoinvsize[i]);
        Run("key F");
        Assert.Equal(2, p.inventorytype);
        Assert.Equal(box.cargoinventory[1], p.inventory[3, 1]);
        // Q takes from the box, lowering its total. E puts all of row 1 into it, leaving row 1
        // empty. F closes the box and writes the slots back, so item 15 ends up in its inventory.
        Run("frames 10", "key Q");
        Assert.True(Enumerable.Range(1, 36).Sum(i => box.cargoinvsize[i]) < items);
        Run("key E");
        Assert.Equal(0, Enumerable.Range(1, 25).Sum(i => p.inventorysize[1, i]));
        Run("key F");
        Assert.Equal(0, p.inventorytype);
        Assert.StartsWith("SHIP-", p.transform.parent.name);
        Assert.Contains(15, box.cargoinventory);
    }

    [Fact]
    public void RandomCargoIsSortedByItemWithEmptySlotsLast()
    {
        NewGame();
        foreach (CARGO_Control box in UnityEngine.Object.FindObjectsOfType<CARGO_Control>())
        {
            // Each box starts with 1 to 14 stacks of items 1 to 16, sorted by id with empty slots
            // after. Each stack holds between 1 and that item's cargomaxsize.
            int[] ids = box.cargoinventory.Skip(1).Take(36).ToArray();
            int filled = ids.Count(i => i != 0);
            Assert.InRange(filled, 1, 14);
            Assert.All(ids.Take(filled), i => Assert.InRange(i, 1, 16));
            Assert.Equal(ids.Take(filled).OrderBy(i => i), ids.Take(filled));
            Assert.All(Enumerable.Range(1, filled), i => Assert.InRange(box.cargoinvsize[i], 1, box.cargomaxsize[box.cargoinventory[i]]));
        }
    }

    [Fact]
    public void StatusRunsDownHealthFallsWithoutFoodAndGameOverReturnsToTheMenu()
    {
        PLAYER_PlayerControl p = NewGame();
        float food = p.playerfood, water = p.playerwater;
        Run("frames 60");
        Assert.True(p.playerfood < food && p.playerwater < water && p.playersleep > 0);
        Assert.Equal(100, p.playerhealth);
        p.playerfood = 0;
        // With food at 0, 60 frames take health from 100 to 95, and the overlay shows 95.
        Run("frames 60");
        Assert.Equal(95, p.playerhealth, 0);
        Assert.Contains("95", Run("show"));
        // Health 0 gives GAME OVER on the next frame and the menu one frame later, with the player
        // gone.
        p.playerhealth = 0;
        Run("frames 1");
        Assert.Contains("GAME OVER", p.notifications);
        Run("frames 1");
        Assert.NotNull(Live<MENU_Control>());
        Assert.Null(Player);
    }

    [Fact]
    public void EscapeBacksOutChatInventoryAndBuildThenPausesAndResumes()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        // Escape backs out one layer per press: chat, then the backpack, then build mode. Only
        // after that does it pause, showing the options canvas with SAVE & EXIT.
        Run("key T");
        Assert.True(p.texting);
        Run("key Escape");
        Assert.False(p.texting);
        Run("key Tab", "key Escape");
        Assert.Equal(0, p.inventorytype);
        Run("key B", "key Escape");
        Assert.False(p.buildstate);
        Run("key Escape");
        Assert.Equal(1, p.gamepause);
        Assert.True(p.canoptions.activeSelf);
        Assert.Equal("SAVE & EXIT", p.buttontext.text);
        Run("call PLAYER_PlayerControl keycontrol resume");
        Assert.Equal(0, p.gamepause);
        Assert.False(p.canoptions.activeSelf);
    }

    [Fact]
    public void TheDebugOverlayShowsThePlayerAndArrowsTuneThePoseInterval()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        // The intro already ended with NewGame's H, so this H shows the debug overlay with the
        // aimed component's type and the packet counter.
        string shown = Run("key H", "show");
        Assert.Contains("Raycast: hit's type:14 SUBcompindex:1", shown);
        Assert.Contains("Pk. sent: 0", shown);
        Run("key DownArrow");
        Assert.Equal(0.035f, Live<NETWORK_Control>().defaulttime, 4);
        // Two UpArrow presses lower the interval by 0.010 in all, from 0.035 to 0.025, so each
        // press moves it by 0.005.
        Run("key UpArrow", "key UpArrow");
        Assert.Equal(0.025f, p.defaulttime, 4);
    }

    [Fact]
    public void TheSeatBrightensTheLightAndAmbientOnChangesTheDefault()
    {
        PLAYER_PlayerControl p = NewGame();
        Assert.Equal(0.3f, RenderSettings.ambientIntensity);
        Stand(0, 4.8f, 0);
        // Taking the seat raises ambient intensity from 0.3 to 1.8, and standing up restores it.
        // ambienton(true) makes 1.8 the default, and ambienton(false) brings back 0.3.
        Run("key F");
        Assert.Equal(1.8f, RenderSettings.ambientIntensity);
        Run("frames 10", "key F");
        Assert.Equal(0.3f, RenderSettings.ambientIntensity);
        Live<NETWORK_Control>().ambienton(true);
        Assert.Equal(1.8f, p.defaultlighting);
        Live<NETWORK_Control>().ambienton(false);
        Assert.Equal(0.3f, RenderSettings.ambientIntensity);
    }

    [Fact]
    public void InGameOptionsApplyToTheCameraAndTheEngine()
    {
        PLAYER_PlayerControl p = NewGame();
        // The in-game options list the same three resolutions. Index 1 is 1600 wide, shadow
        // setting 0 is Low, and the camera angle sets the field of view and is also stored on the
        // network object.
        Run("key Escape", "call PLAYER_PlayerControl setcamangle 95", "call PLAYER_PlayerControl setres 1", "call PLAYER_PlayerControl setshadres 0");
        Assert.Equal(3, p.dropdres.options.Count);
        Assert.Equal(95, p.maincamera.GetComponent<Camera>().fieldOfView);
        Assert.Equal(1600, Screen.width);
        Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
        Assert.Equal(95, Live<NETWORK_Control>().camangle);
    }
}
