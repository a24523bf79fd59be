// Jobs of the ship and the save: checkplace, build mode, export, driving, save and continue.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests : Play
{
    /// <summary>
    /// Read through Live on each access, so after a new game or a load the tests reach the ship
    /// that exists then, not one kept from earlier.
    /// </summary>
    static SHIP_ShipCreate Ship => Live<SHIP_ShipCreate>();

    /// <summary>
    /// Each non-empty line of the "objects COMP-" output describes one block object, so the array
    /// length is the ship's block count.
    /// </summary>
    static string[] Blocks() => Run("objects COMP-").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void CheckplaceGivesTheBlockInACellOrWhetherAFreeCellTouchesTheShip()
    {
        NewGame();
        int cockpit = Ship.checkplace(0, 1, 6, -7);
        Assert.NotNull(GameObject.Find("COMP-" + cockpit + "-14-100-closed"));
        // The free cell just ahead of the cockpit touches the ship, so -1 is expected rather than
        // -2.
        Assert.Equal(-1, Ship.checkplace(0, 1, 7, -7));
        // With the cockpit's own index passed as the last argument, its occupied cell is expected
        // to read as -1.
        Assert.Equal(-1, Ship.checkplace(0, 1, 6, cockpit));
        // Free cells away from every block, such as (2, 1, 9) or (0, 5, 20), give -2.
        Assert.Equal(-2, Ship.checkplace(2, 1, 9, -7));
        Assert.Equal(-2, Ship.checkplace(0, 5, 20, -7));
    }

    [Fact]
    public void BuildModeShowsTheGhostBuildsTheChosenBlockTurnsAndDeletesIt()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        Run("key B");
        Assert.True(p.buildstate);
        Assert.Equal(-1, p.foundindex);
        Assert.Equal(255, p.place.GetComponent<MeshRenderer>().material.color.b);
        // Two scroll steps move the chosen block to 03, autodoor1.
        Run("axis Mouse ScrollWheel 1", "axis Mouse ScrollWheel 1");
        Assert.Contains("Curent block:03 = autodoor1", Run("show"));
        Run("key Mouse0");
        // Clicking builds the door in the free cell ahead of the cockpit.
        Assert.Contains(Blocks(), b => b.Contains("-3-100-closed (0.00, 1.00, 7.00)"));
        Assert.True(p.foundindex >= 0);
        Assert.Equal(255, p.place.GetComponent<MeshRenderer>().material.color.r);
        RaycastHit hit;
        // A downward ray from above that cell must land on the new block, named with the hovered
        // index and type 3.
        Assert.True(Physics.Raycast(new Vector3(0, 5, 7), Vector3.down, out hit, 10));
        Assert.StartsWith("COMP-" + p.foundindex + "-3-", hit.transform.name);

        // After these two keys the test expects rottoggle 3 and the block rolled 90 degrees about
        // z.
        Run("key Mouse2", "key R");
        Assert.Equal(3, p.rottoggle);
        Assert.Equal(90, hit.transform.localEulerAngles.z, 1);
        // Unity destroys objects at the end of the frame, so one frame must pass before the block
        // list drops the deleted door.
        Run("key Mouse1", "frames 1");
        Assert.DoesNotContain(Blocks(), b => b.Contains("(0.00, 1.00, 7.00)"));
        Assert.Equal(-1, p.foundindex);
        Run("key B");
        Assert.False(p.buildstate);
    }

    [Fact]
    public void OExportsEveryBlockOfTheShipAheadIntoShips()
    {
        NewGame();
        Stand(0, 4.8f, 0);
        // Standard error is redirected only while looking up at empty space, so any logged
        // exception shows up in the captured text.
        System.IO.TextWriter errors = System.Console.Error;
        StringWriter logged = new StringWriter();
        System.Console.SetError(logged);
        Run("axis Mouse Y 30", "key O", "axis Mouse Y -30"); // nothing ahead: no export, and nothing thrown
        System.Console.SetError(errors);
        Assert.DoesNotContain("Exception", logged.ToString());
        Assert.False(File.Exists(Path.Combine(dir, "Ships", "Riroa")));
        Run("key O");
        // The export is named after the ship; it has one line per block, and the cockpit appears
        // as 14;100;closed, then position 0;1;6, then angles 0;180;0.
        string[] lines = File.ReadAllLines(Path.Combine(dir, "Ships", "Riroa"));
        Assert.Equal(Blocks().Length, lines.Length);
        Assert.Contains("14;100;closed;0;1;6;0;180;0", lines);
    }

    [Fact]
    public void FAtThePilotConsoleTakesTheSeatAndTheShipFliesWithThePlayerOnIt()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        Run("key F");
        Assert.Equal(1, p.isdriveing);
        Assert.True(Ship.driveing);
        Assert.Equal(90, p.maincamera.GetComponent<Camera>().fieldOfView);
        Vector3 ship = Ship.transform.position, player = p.transform.position;
        // The first W is held while paused and the S while chatting; neither may move the ship.
        Run("key Escape", "down W", "frames 30", "up W", "key Escape", "key T", "down S", "frames 30", "up S", "key Escape");
        Assert.Equal(ship, Ship.transform.position); // paused, then chatting: the ship holds still
        Run("down W", "frames 30", "up W");
        float moved = Ship.transform.position.z - ship.z;
        Assert.True(moved > 1);
        // The player rides along, gaining the same z to two decimals.
        Assert.Equal(player.z + moved, p.transform.position.z, 2);
        Run("down D", "frames 30", "up D");
        Assert.InRange(Ship.transform.eulerAngles.y, 10, 30);
        Vector3 before = Ship.transform.position;
        Run("key LeftShift");
        // One LeftShift press moves the ship 200 units at once.
        Assert.Equal(200, (Ship.transform.position - before).magnitude, 0);
        Run("key F");
        Assert.Equal(0, p.isdriveing);
        Assert.False(Ship.driveing);
        Assert.Equal(70, p.maincamera.GetComponent<Camera>().fieldOfView);
    }

    [Fact]
    public void SaveAndExitWritesTheGameAndContinueListsAndLoadsOnlyWhatWasSaved()
    {
        Run("call MENU_Control togglenewgame", "call MENU_Control setsavename B", "call MENU_Control startgame new", "frames 2", "key H");
        PLAYER_PlayerControl p = Player;
        Stand(0, 4.8f, 90);
        Run("key F", "frames 10", "key Q", "key F");
        // Each of the 25 slots in row 1 becomes item*1000+size, so item 7 with size 3 reads 7003.
        int[] backpack = Enumerable.Range(1, 25).Select(i => p.inventory[1, i] * 1000 + p.inventorysize[1, i]).ToArray();
        string[] cargo = Cargo();
        Assert.Contains(cargo, c => c.StartsWith("0,0,0")); // the box emptied by Q; the other keeps its random cargo
        Stand(0, 4.8f, 0);
        Run("key B", "key Mouse0", "key B");
        Stand(0.1f, 4.6f, 0);
        Run("key Escape", "call PLAYER_PlayerControl keycontrol exit");
        Assert.NotNull(Live<MENU_Control>());
        Assert.True(File.Exists(Path.Combine(dir, "Saves", "B", "safetoload")));

        // Folders without the safetoload marker must be left out of the continue list.
        foreach (string never in new[] { "A", "C", "Z" }) Directory.CreateDirectory(Path.Combine(dir, "Saves", never));
        Run("call MENU_Control setshipname1 Nova", "call MENU_Control togglecontinue");
        Assert.Equal(new[] { "B" }, Live<MENU_Control>().dropdowncontinue.options.Select(o => o.text));
        Run("call MENU_Control setcontinue 0", "call MENU_Control startgame continue", "frames 2");
        p = Player;
        Assert.Equal("B", Live<NETWORK_Control>().savefile);
        Assert.False(p.cutscene);
        Assert.Equal(backpack, Enumerable.Range(1, 25).Select(i => p.inventory[1, i] * 1000 + p.inventorysize[1, i]));
        Assert.Contains(Blocks(), b => b.Contains("-1-100-closed (0.00, 1.00, 7.00)"));
        Assert.Equal(4.6f, p.transform.position.z, 2);
        Assert.Equal(cargo, Cargo());
        Assert.Equal(new[] { "SHIP-Riroa" }, UnityEngine.Object.FindObjectsOfType<SHIP_ShipCreate>().Select(s => s.name));
    }

    // Each cargo box's slots, item and size, the boxes in order along the ship.
    static string[] Cargo() => UnityEngine.Object.FindObjectsOfType<CARGO_Control>().OrderBy(c => c.transform.position.z)
        .Select(c => string.Join(",", c.cargoinventory.Zip(c.cargoinvsize, (i, n) => i * 1000 + n))).ToArray();

    [Fact]
    public void SaveAndExitStaysInTheGameWhenTheSaveCannotBeWritten()
    {
        NewGame();
        // Removing the save folder makes the write on exit fail, so the game must stay running and
        // report it.
        Directory.Delete(Path.Combine(dir, "Saves", "My Game(1)"), true);
        Run("call PLAYER_PlayerControl keycontrol exit", "frames 1");
        Assert.NotNull(Player);
        Assert.True(Noted("Saving failed"));
        Assert.True(Live<NETWORK_Control>().isstarted);
    }
}
