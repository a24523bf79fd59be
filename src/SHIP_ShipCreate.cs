using UnityEngine;
using System.IO;

/// <summary>
/// One ship. Its blocks are its children named "COMP-index-type-health-state", each built from the
/// prefab held for its type (the indexes of PLAYER_PlayerControl.names) on whole cells of the ship's
/// local grid. A design or save file holds one line a block: type;health;state;x;y;z;rx;ry;rz; in a
/// save a cargo box's line goes on with ;its cargoinventory;its cargoinvsize (each comma separated).
/// </summary>
public class SHIP_ShipCreate : MonoBehaviour
{
    [Header("Block prefabs, by type")]
    public GameObject[] blocks;
    /// <summary>
    /// Index of the next block built. Indexes of removed blocks are not given again.
    /// </summary>
    public int nextindex = 0;
    public bool driveing = false;
    public PLAYER_PlayerControl pilot;
    public float speed = 4;
    public float turnspeed = 30;
    public float jumplength = 200;

    /// <summary>
    /// The index of the block in the cell, not counting block skip (-7 skips none); -1 when the cell
    /// is free and touches a block face to face, -2 when it is free and touches none.
    /// </summary>
    public int checkplace(int x, int y, int z, int skip)
    {
        bool touches = false;
        foreach (Transform block in transform)
        {
            string[] split = block.name.Split('-');
            if (split[0] != "COMP" || int.Parse(split[1]) == skip)
                continue;
            int dx = (int)Mathf.Round(block.localPosition.x) - x;
            int dy = (int)Mathf.Round(block.localPosition.y) - y;
            int dz = (int)Mathf.Round(block.localPosition.z) - z;
            if (dx == 0 && dy == 0 && dz == 0)
                return int.Parse(split[1]);
            if (dx * dx + dy * dy + dz * dz == 1)
                touches = true;
        }
        if (touches == true)
            return -1;
        return -2;
    }

    public GameObject buildcube(int type, int health, string state, int x, int y, int z, int rx, int ry, int rz)
    {
        GameObject block = Instantiate(blocks[type], transform.position, transform.rotation);
        block.transform.parent = transform;
        block.transform.localPosition = new Vector3(x, y, z);
        block.transform.localRotation = Quaternion.Euler(rx, ry, rz);
        block.name = string.Format("COMP-{0}-{1}-{2}-{3}", nextindex, type, health, state);
        nextindex++;
        return block;
    }

    Transform getblock(int index)
    {
        foreach (Transform block in transform)
        {
            string[] split = block.name.Split('-');
            if (split[0] == "COMP" && int.Parse(split[1]) == index)
                return block;
        }
        return null;
    }

    public void destroycube(int index)
    {
        Destroy(getblock(index).gameObject);
    }

    /// <summary>
    /// Turns the block 90 degrees about its local axis: 1 x, 2 y, 3 z.
    /// </summary>
    public void rotatecube(int index, int axis)
    {
        getblock(index).Rotate(axis == 1 ? 90 : 0, axis == 2 ? 90 : 0, axis == 3 ? 90 : 0);
    }

    /// <summary>
    /// "design" writes into Ships/, any other type, with the cargo of each box, into the running
    /// game's save folder. An empty file name takes the ship's own name without "SHIP-".
    /// </summary>
    public void exportship(string file, string type)
    {
        string path = Application.dataPath + "/Ships/";
        if (type != "design")
            path = Application.dataPath + "/Saves/" + GameObject.Find("GAME-Network_SCTR_Fpsbox").GetComponent<NETWORK_Control>().savefile + "/";
        if (file == string.Empty)
            file = name.Substring("SHIP-".Length);
        StreamWriter writer = File.CreateText(path + file);
        foreach (Transform block in transform)
        {
            string[] split = block.name.Split('-');
            if (split[0] != "COMP")
                continue;
            Vector3 pos = block.localPosition;
            Vector3 rot = block.localEulerAngles;
            string line = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}", split[2], split[3], split[4],
            (int)Mathf.Round(pos.x), (int)Mathf.Round(pos.y), (int)Mathf.Round(pos.z),
            (int)Mathf.Round(rot.x), (int)Mathf.Round(rot.y), (int)Mathf.Round(rot.z));
            CARGO_Control cargo = block.GetComponent<CARGO_Control>();
            if (type != "design" && cargo != null)
                line += ";" + string.Join(",", cargo.cargoinventory) + ";" + string.Join(",", cargo.cargoinvsize);
            writer.WriteLine(line);
        }
        writer.Close();
    }

    /// <summary>
    /// Clears the blocks and builds each line of a file written by exportship.
    /// </summary>
    public void loadship(string path)
    {
        foreach (Transform block in transform)
        {
            if (block.name.StartsWith("COMP-"))
                Destroy(block.gameObject);
        }
        foreach (string line in File.ReadAllLines(path))
        {
            string[] b = line.Split(';');
            GameObject block = buildcube(int.Parse(b[0]), int.Parse(b[1]), b[2], int.Parse(b[3]), int.Parse(b[4]), int.Parse(b[5]),
            int.Parse(b[6]), int.Parse(b[7]), int.Parse(b[8]));
            if (b.Length > 9)
            {
                // A saved box gets its own cargo back in place of the random cargo of its Awake.
                CARGO_Control cargo = block.GetComponent<CARGO_Control>();
                cargo.cargoinventory = System.Array.ConvertAll(b[9].Split(','), int.Parse);
                cargo.cargoinvsize = System.Array.ConvertAll(b[10].Split(','), int.Parse);
            }
        }
    }

    public void startdriveing(bool on)
    {
        driveing = on;
        pilot = GameObject.Find("PLAYER-1").GetComponent<PLAYER_PlayerControl>();
    }

    /// <summary>
    /// While piloted, and the pilot neither paused nor chatting: W/S forward and back, A/D turn,
    /// Shift the MFM jump, one long move forward.
    /// </summary>
    void Update()
    {
        if (driveing == true && pilot.gamepause == 0 && pilot.texting == false)
        {
            float forw = 0;
            float turn = 0;
            if (Input.GetKey(KeyCode.W))
                forw += 1;
            if (Input.GetKey(KeyCode.S))
                forw -= 1;
            if (Input.GetKey(KeyCode.A))
                turn -= 1;
            if (Input.GetKey(KeyCode.D))
                turn += 1;
            transform.Translate(Vector3.forward * forw * speed * Time.deltaTime);
            transform.Rotate(0, turn * turnspeed * Time.deltaTime, 0);
            if (Input.GetKeyDown(KeyCode.LeftShift))
                transform.Translate(Vector3.forward * jumplength);
        }
    }
}
