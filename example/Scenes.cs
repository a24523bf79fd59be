// The engine's part that the scene files would hold: the boot object and the scenes "Main Menu" and
// "My Game", made in code with blank placeholders for art.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.builders["Main Menu"] = MainMenu;
        SceneManager.builders["My Game"] = MyGame;
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = Vector3.zero;
        foreach (Type t in components)
        {
            Component c = g.AddComponent(t);
            if (c is AudioSource a) a.clip = AudioClip.Create("blank", 22050, 1, 44100, false);
        }
        return g;
    }

    // Fills each null public field of a component with a blank placeholder of its type: a child object
    // for engine objects and components, a blank asset for textures, sprites and materials.
    static void Fill(Component c, params string[] skip)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(c) != null || skip.Contains(f.Name) || t.Assembly != typeof(GameObject).Assembly) continue;
            if (t == typeof(GameObject)) f.SetValue(c, Make(f.Name, c.transform));
            else if (typeof(Component).IsAssignableFrom(t)) f.SetValue(c, Make(f.Name, c.transform).AddComponent(t));
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) f.SetValue(c, Activator.CreateInstance(t));
        }
    }

    static GameObject[] Slots(string name, int count, GameObject panel, Type component) =>
        Enumerable.Range(0, count).Select(i => Make(name + i, panel.transform, component)).ToArray();

    // "GAME-Network_SCTR_Fpsbox", kept across scenes; its Awake loads "Main Menu".
    public static void Boot()
    {
        GameObject boot = Make("GAME-Network_SCTR_Fpsbox", null, typeof(NETWORK_Control), typeof(WORLD_WindowPosition), typeof(AudioSource));
        GameObject prefabs = Make("Prefabs", boot.transform);
        prefabs.SetActive(false);
        NETWORK_Control net = boot.GetComponent<NETWORK_Control>();
        net.bodyprefab = Make("BODY", prefabs.transform);
        Fill(net, "theme");
    }

    public static void MainMenu()
    {
        Fill(Make("MENU", null, typeof(MENU_Control)).GetComponent<MENU_Control>());
    }

    // One ship at the origin whose floor is under the new-game spawn, with a pilot console ahead of it
    // facing a window, auto doors to the left, cargo boxes to the right and the main power console
    // behind.
    public static void MyGame()
    {
        Make("LIST-Players", null);
        GameObject prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        GameObject[] blocks = new GameObject[61];
        for (int i = 1; i <= 60; i++)
        {
            blocks[i] = Make("block" + i, prefabs.transform, i == 29 ? Type.EmptyTypes : new[] { typeof(BoxCollider) });
            if (new[] { 3, 4, 5, 9, 11, 12, 29, 30 }.Contains(i)) blocks[i].AddComponent<Animation>();
        }
        // The fighter is its sub-parts: the door's upper and lower half in the middle band (1, 2), the
        // wings on both sides (3, 4) and the tail behind the door (5).
        float[,] parts = { { -0.1f, 0.25f, 0, 0.8f, 0.5f, 0.34f }, { -0.1f, -0.25f, 0, 0.8f, 0.5f, 0.34f },
            { 0, 0, -0.33f, 1, 1, 0.34f }, { 0, 0, 0.33f, 1, 1, 0.34f }, { 0.4f, 0, 0, 0.2f, 1, 0.34f } };
        for (int n = 0; n < 5; n++)
        {
            GameObject part = Make("SUBCOMP-" + (n + 1), blocks[29].transform, typeof(BoxCollider));
            part.transform.localPosition = new Vector3(parts[n, 0], parts[n, 1], parts[n, 2]);
            part.GetComponent<BoxCollider>().size = new Vector3(parts[n, 3], parts[n, 4], parts[n, 5]);
        }
        blocks[10].AddComponent<CARGO_Control>();
        GameObject shipprefab = Make("SHIP-prefab", prefabs.transform, typeof(SHIP_ShipCreate));
        shipprefab.GetComponent<SHIP_ShipCreate>().blocks = blocks;

        SHIP_ShipCreate ship = Make("SHIP-" + UnityEngine.Object.FindObjectOfType<NETWORK_Control>().shipname, null, typeof(SHIP_ShipCreate)).GetComponent<SHIP_ShipCreate>();
        ship.blocks = blocks;
        for (int x = -1; x <= 1; x++)
            for (int z = 2; z <= 8; z++)
                ship.buildcube(33, 100, "closed", x, 0, z, 0, 0, 0);
        ship.buildcube(14, 100, "closed", 0, 1, 6, 0, 180, 0);
        for (int z = 4; z <= 5; z++)
        {
            ship.buildcube(3, 100, "closed", -1, 1, z, 0, 0, 0);
            ship.buildcube(10, 100, "closed", 1, 1, z, 0, 0, 0);
        }
        ship.buildcube(21, 100, "closed", 0, 1, 3, 0, 0, 0);
        ship.buildcube(60, 100, "closed", 0, 1, 8, 0, 0, 0);

        GameObject player = Make("PLAYER-1", null, typeof(PLAYER_PlayerControl), typeof(Rigidbody), typeof(BoxCollider));
        player.transform.position = new Vector3(0, 1.38f, 4.6f);
        PLAYER_PlayerControl pl = player.GetComponent<PLAYER_PlayerControl>();
        pl.maincamera = Make("Camera", player.transform, typeof(Camera));
        pl.maincamera.transform.localPosition = new Vector3(0, -0.2f, 0);
        pl.placehere = Make("placehere", pl.maincamera.transform);
        pl.placehere.transform.localPosition = new Vector3(0, 0, 2);
        pl.flashligh = Make("flashlight", pl.maincamera.transform, typeof(Light));
        pl.placeprefab = Make("place", prefabs.transform, typeof(MeshRenderer));
        pl.dragimage = Make("dragimage", player.transform, typeof(Image));
        pl.descriptionimage = Make("descriptionimage", player.transform, typeof(Image));
        pl.dragtext = Make("dragtext", player.transform, typeof(Text));
        pl.descriptiontext = Make("descriptiontext", player.transform, typeof(Text));
        foreach (FieldInfo f in typeof(PLAYER_PlayerControl).GetFields().Where(f => f.Name.StartsWith("audio_")))
            f.SetValue(pl, Make(f.Name, player.transform, typeof(AudioSource)));
        pl.items = Enumerable.Range(0, 18).Select(i => new Sprite()).ToArray();
        Fill(pl, "listplayers", "selectedcargo", "cargoscript", "ship", "shipctrl", "place", "select", "downselect",
            "lastparent", "playerparent", "rb");
        player.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1.76f, 0.5f);
        // Made after the player, so that the key which ends the intro is not also the player's.
        Make("GAME-Control_SaveLoad", null, typeof(GAME_Control)).GetComponent<GAME_Control>().shipprefab = shipprefab;
        pl.baslots = Slots("baslots", 26, pl.canbackpack, typeof(Image));
        pl.baslotsback = Slots("baslotsback", 26, pl.canbackpack, typeof(Image));
        pl.batexts = Slots("batexts", 26, pl.canbackpack, typeof(Text));
        pl.beslots = Slots("beslots", 7, pl.canbelt, typeof(Image));
        pl.beslotsback = Slots("beslotsback", 7, pl.canbelt, typeof(Image));
        pl.betexts = Slots("betexts", 7, pl.canbelt, typeof(Text));
        pl.caslots = Slots("caslots", 37, pl.cancargo, typeof(Image));
        pl.caslotsback = Slots("caslotsback", 37, pl.cancargo, typeof(Image));
        pl.catexts = Slots("catexts", 37, pl.cancargo, typeof(Text));
    }
}
