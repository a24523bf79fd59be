using UnityEngine;
using System.IO;

/// <summary>
/// Controller of the game scene, on "GAME-Control_SaveLoad". When the scene starts it tells the
/// network object, runs the intro of a new game and loads a continued one. A save folder holds
/// "ships" (name;x;y;z;rx;ry;rz a line), one block file per ship, "player" and, written last,
/// "safetoload".
/// </summary>
public class GAME_Control : MonoBehaviour
{
    public NETWORK_Control netscript;
    public PLAYER_PlayerControl plctrl;
    [Header("Ship prefab, for loaded and spawned ships")]
    public GameObject shipprefab;
    /// <summary>
    /// 1 while the intro of a new game runs, 0 after.
    /// </summary>
    public int state = 0;

    void Start()
    {
        netscript = GameObject.Find("GAME-Network_SCTR_Fpsbox").GetComponent<NETWORK_Control>();
        plctrl = GameObject.Find("PLAYER-1").GetComponent<PLAYER_PlayerControl>();
        netscript.setscene("game");
        if (netscript.isserver == true && netscript.newgame == true)
        {
            state = 1;
            plctrl.cutscene = true;
            plctrl.notificationupdate("Press any key to begin.");
        }
        else
            stoptutorial();
        if (netscript.isserver == true && netscript.newgame == false)
            loadall();
    }

    void Update()
    {
        if (state > 0 && Input.anyKeyDown)
            stoptutorial();
    }

    public void stoptutorial()
    {
        state = 0;
        plctrl.cutscene = false;
    }

    /// <summary>
    /// Writes every ship and the player into Saves/savefile. False, with a notice, when writing fails.
    /// </summary>
    public bool saveall(string type)
    {
        string dir = Application.dataPath + "/Saves/" + netscript.savefile + "/";
        try
        {
            File.Delete(dir + "safetoload");
            StreamWriter writer = File.CreateText(dir + "ships");
            foreach (SHIP_ShipCreate ship in FindObjectsOfType<SHIP_ShipCreate>())
            {
                ship.exportship(ship.name, type);
                Vector3 pos = ship.transform.position;
                Vector3 rot = ship.transform.eulerAngles;
                writer.WriteLine(ship.name + ";" + pos.x + ";" + pos.y + ";" + pos.z + ";" + rot.x + ";" + rot.y + ";" + rot.z);
            }
            writer.Close();
            writer = File.CreateText(dir + "player");
            Vector3 ppos = plctrl.transform.position;
            writer.WriteLine(ppos.x + ";" + ppos.y + ";" + ppos.z);
            writer.WriteLine(plctrl.playerhealth + ";" + plctrl.playerfood + ";" + plctrl.playerwater + ";" + plctrl.playersleep + ";" + plctrl.playertoilet);
            for (int t = 1; t <= 2; t++)
            {
                string line = string.Empty;
                for (int i = 1; i <= plctrl.inventory[t, 0]; i++)
                    line += plctrl.inventory[t, i] + ";" + plctrl.inventorysize[t, i] + ";";
                writer.WriteLine(line);
            }
            writer.Close();
            File.CreateText(dir + "safetoload").Close();
            return true;
        }
        catch (System.Exception e)
        {
            plctrl.notificationupdate("Saving failed: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Rebuilds each saved ship, making the ones the scene does not hold and removing the scene's
    /// ships that the save does not hold, then puts the player back.
    /// </summary>
    void loadall()
    {
        string dir = Application.dataPath + "/Saves/" + netscript.savefile + "/";
        string[] ships = File.ReadAllLines(dir + "ships");
        foreach (SHIP_ShipCreate scene in FindObjectsOfType<SHIP_ShipCreate>())
        {
            if (System.Array.Exists(ships, line => line.StartsWith(scene.name + ";")) == false)
            {
                // Hidden at once, so that this frame's boots do not take hold of it.
                scene.gameObject.SetActive(false);
                Destroy(scene.gameObject);
            }
        }
        foreach (string line in ships)
        {
            string[] s = line.Split(';');
            Vector3 pos = new Vector3(float.Parse(s[1]), float.Parse(s[2]), float.Parse(s[3]));
            Quaternion rot = Quaternion.Euler(float.Parse(s[4]), float.Parse(s[5]), float.Parse(s[6]));
            GameObject ship = GameObject.Find(s[0]);
            if (ship == null)
                spawnship(s[0], dir + s[0], pos, rot);
            else
            {
                ship.transform.position = pos;
                ship.transform.rotation = rot;
                ship.GetComponent<SHIP_ShipCreate>().loadship(dir + s[0]);
            }
        }
        string[] player = File.ReadAllLines(dir + "player");
        string[] p = player[0].Split(';');
        plctrl.transform.position = new Vector3(float.Parse(p[0]), float.Parse(p[1]), float.Parse(p[2]));
        p = player[1].Split(';');
        plctrl.playerhealth = float.Parse(p[0]);
        plctrl.playerfood = float.Parse(p[1]);
        plctrl.playerwater = float.Parse(p[2]);
        plctrl.playersleep = float.Parse(p[3]);
        plctrl.playertoilet = float.Parse(p[4]);
        for (int t = 1; t <= 2; t++)
        {
            p = player[t + 1].Split(';');
            for (int i = 1; i <= plctrl.inventory[t, 0]; i++)
            {
                plctrl.inventory[t, i] = int.Parse(p[i * 2 - 2]);
                plctrl.inventorysize[t, i] = int.Parse(p[i * 2 - 1]);
            }
        }
        plctrl.setinvtextures();
    }

    /// <summary>
    /// A new ship from the ship prefab, built from a file written by SHIP_ShipCreate.exportship.
    /// </summary>
    public GameObject spawnship(string shipname, string file, Vector3 position, Quaternion rotation)
    {
        GameObject ship = Instantiate(shipprefab, position, rotation);
        ship.name = shipname;
        ship.GetComponent<SHIP_ShipCreate>().loadship(file);
        return ship;
    }
}
