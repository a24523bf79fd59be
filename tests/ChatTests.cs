// Chat and its commands, typed as a player types them.
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatTests : Play
{
    /// <summary>
    /// Opens chat with Return, feeds the text through updtexting as if it were typed, and sends it
    /// with a second Return. Every command below therefore reaches the game by the same path a
    /// player uses.
    /// </summary>
    static void Say(string text) => Run("key Return", "call PLAYER_PlayerControl updtexting " + text, "key Return");

    [Fact]
    public void EnterOrTOpensChatTheTextIsFilteredAndCutAndEnterSendsIt()
    {
        PLAYER_PlayerControl p = NewGame();
        Run("key T");
        Assert.True(p.texting && p.cantexting.activeSelf);
        // A second T while chat is open leaves chat open. The expected field text shows the bar
        // turned into a slash and the input cut to 32 characters, ending at "p ".
        Run("key T", "call PLAYER_PlayerControl updtexting a|b c d e f g h i j k l m n o p q r s t");
        Assert.True(p.texting);
        Assert.Equal("a/b c d e f g h i j k l m n o p ", p.textfield.text);
        Run("key Return");
        Assert.False(p.texting);
        // Sending notes the line under the player name Default and closes chat.
        Assert.True(Noted("Default: a/b c d e f g h i j k l m n o p "));
    }

    [Fact]
    public void GiveitemFillsMatchingStacksFirstThenFreeSlotsInStacksOfTheLimitWhileThereIsRoom()
    {
        PLAYER_PlayerControl p = NewGame();
        // The four units first top up the matching stack in slot 1 to 5. The one left over starts
        // a new stack in slot 3.
        Say("/giveitem 3 4");
        Assert.Equal(5, p.inventorysize[1, 1]);
        Assert.Equal(new[] { 3, 1 }, new[] { p.inventory[1, 3], p.inventorysize[1, 3] });
        // With a stack limit of 100, 250 units of item 11 become stacks of 100, 100 and 50 in slot
        // order.
        Say("/giveitem 11 250");
        Assert.Equal(new[] { 100, 100, 50 }, Enumerable.Range(1, 25).Where(i => p.inventory[1, i] == 11).Select(i => p.inventorysize[1, i]));
        Say("/giveitem 7 1000");
        // 1000 units cannot fit. All 25 slots of row 1 and slots 1 to 6 of row 2 end up filled.
        // Every stack of item 7 holds just 1, and the overflow is deleted with a single
        // notification rather than one per unit.
        Assert.All(Enumerable.Range(1, 31), s => Assert.True(s <= 25 ? p.inventory[1, s] > 0 : p.inventory[2, s - 25] > 0));
        Assert.All(Enumerable.Range(1, 25).Where(i => p.inventory[1, i] == 7), i => Assert.Equal(1, p.inventorysize[1, i]));
        Assert.Single(p.notifications, n => n == "i deleted the item bc there is no more space for it");
    }

    [Fact]
    public void MaxstatsGodmodeAndKillSetTheStatus()
    {
        PLAYER_PlayerControl p = NewGame();
        p.playerhealth = 40;
        p.playerfood = 5;
        p.playersleep = 50;
        Say("/maxstats");
        // maxstats sets health 100, food 2600, water 10, and sleep and toilet 0, whatever they
        // were before.
        Assert.Equal(new[] { 100f, 2600f, 10f, 0f, 0f }, new[] { p.playerhealth, p.playerfood, p.playerwater, p.playersleep, p.playertoilet });
        Say("/godmode");
        float food = p.playerfood;
        Run("frames 60");
        // With godmode on, 60 frames leave food untouched. The second /godmode turns it off again,
        // so food drains.
        Assert.Equal(food, p.playerfood);
        Say("/godmode");
        Run("frames 10");
        Assert.True(p.playerfood < 2600);
        Say("/kill");
        Run("frames 2");
        // kill leads to game over within two frames and then to the main menu.
        Assert.Contains("GAME OVER", p.notifications);
        Assert.NotNull(Live<MENU_Control>());
    }

    [Fact]
    public void DestroyshipsRemovesEveryShipAfterTheSeatedPlayerLeavesIt()
    {
        PLAYER_PlayerControl p = NewGame();
        // From this spot facing forward, F seats the player, so the ships are destroyed while the
        // player is driving.
        Stand(0, 4.8f, 0);
        Run("key F");
        Say("/destroyships");
        Run("frames 1");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SHIP_ShipCreate>());
        Assert.NotNull(Player);
        Assert.Equal(0, p.isdriveing);
        // The player outlives the ship, stops driving and is put back under LIST-Players.
        Assert.Equal("LIST-Players", p.transform.parent.name);
    }

    [Fact]
    public void SpawnshipBuildsTheDesignThatOExportedAheadBesideTheShipOfThatName()
    {
        PLAYER_PlayerControl p = NewGame();
        Stand(0, 4.8f, 0);
        // O writes the current ship's design to Ships/Riroa, one line per component, as the count
        // check below relies on.
        Run("key O");
        Say("/spawnship Riroa");
        // The copy gets a (1) suffix and is placed 20 units ahead of the player along z.
        GameObject ship = GameObject.Find("SHIP-Riroa(1)");
        Assert.Equal(p.transform.position.z + 20, ship.transform.position.z, 1);
        // The components are only present after a frame has run.
        Run("frames 1");
        Assert.Equal(System.IO.File.ReadAllLines(System.IO.Path.Combine(dir, "Ships", "Riroa")).Length,
            ship.transform.Cast<Transform>().Count(t => t.name.StartsWith("COMP-")));
    }

    [Fact]
    public void AMistypedCommandEndsInANotification()
    {
        NewGame();
        Say("/giveitem x 2");
        Say("/giveitem 99");
        // A non-numeric id and a missing count both give the usage line, so it appears twice.
        Assert.Equal(2, Player.notifications.Count(n => n == "Use: /giveitem ID(1-16) COUNT"));
        Say("/pm Bob");
        Assert.True(Noted("Use: /pm NAME TEXT"));
        Say("/pm Bob hello");
        Assert.True(Noted("No player named Bob."));
        Say("/kick Bob");
        Assert.True(Noted("No player named Bob."));
        Say("/spawnship Nothing");
        Assert.True(Noted("No ship design Nothing in Ships/."));
        Say("/dance");
        Assert.True(Noted("Unknown command /dance"));
    }
}
