/*
 * Runs the local player of a networked ship game in Unity. Each frame, Update handles inventory
 * input, survival stat decay, key commands, timers, the pilot seat, position broadcasting and the
 * build preview, and then walking and the look-ahead raycast when the player is not seated, paused
 * or typing. The methods share state through public fields: interact and select hold what the
 * camera ray hit, inventorytype says which panel is open, magboots holds the movement mode, and
 * inventory with inventorysize hold item ids and stack counts per container row. Awake must run
 * first, because it finds the network and game-control objects and builds the tables and slot maps
 * that the inventory code indexes. Option controls write their values through to the network
 * object, chat lines are run by decodetext, and OnGUI draws crosshairs, status bars, notices and
 * debug panels from the same fields.
 */
using UnityEngine;
using UnityEngine.UI;


public class PLAYER_PlayerControl : MonoBehaviour
{

    [Header("LISTS")]
    public GameObject listplayers;

    [Header("Link gamecontrol")]
    public GAME_Control gamectrl;

    /// <summary>
    /// Crosshair kind, chosen at the end of interactwith from the interact type and drawn by OnGUI:
    /// 1 default, 2 interact, 3 console (shifted by consolecroshairposy), 4 drive and 5 ladder. It
    /// is reset to 1 every time interactwith runs, so it never outlives the hit that chose it.
    /// </summary>
    public int defcross = 1;


    [Header("GUY")]
    public Texture padtexture;
    public GameObject selectedcargo;
    /// <summary>
    /// The cargo box currently open, set when interactwith opens a box and cleared when it closes;
    /// setinvtextures writes row 3 into it, and putall reads its per-item caps from it.
    /// </summary>
    public CARGO_Control cargoscript;
    public Texture croshairdefault;
    public Texture croshairdrive;
    public Texture croshairinteract;
    public Texture croshairladder;
    public Texture croshairconsole;
    public Texture playerstatus;
    public Texture magbootsgreen;
    public Texture magbootsgrey;
    public Texture magbootsred;
    public Texture magbootsorange;
    public Texture invspacesuilight;
    public Texture invspacesuitheavy;
    public Texture drivetargetststus;
    public Texture shipstatus;
    public Texture shipspeed;
    public Texture shipcontrol;
    public Texture systemerrors;
    public Texture drivecroshair;
    public Sprite slotbeltactive;
    public Sprite slotbeltactivehover;
    public Sprite slotbeltselected;
    public Sprite slotbelt;
    public Sprite slotbelthover;
    public Sprite slotbeltactiveselected;
    public Sprite slotinv;
    public Sprite slotinvselected;
    public Sprite slotinvhover;
    /// <summary>
    /// Largest stack per item id, indexed by the id stored in inventory and filled in
    /// setnamesandinits. For example, maxstacksize[3] is 5, so two ration stacks of 4 and 3 merge
    /// into 5 and 2.
    /// </summary>
    public int[] maxstacksize;
    /// <summary>
    /// Item ids per container row and slot, with 0 meaning empty. Row 1 is the backpack (slots 1 to
    /// 25), row 2 the belt (1 to 6) and row 3 the open cargo box (1 to 36). Column 0 of each row is
    /// not a slot: it holds the row's slot count, which sort and shiftsendtheitems use as their
    /// loop bound.
    /// </summary>
    public int[,] inventory;
    /// <summary>
    /// Stack counts parallel to inventory. The moving methods change both arrays together and clear
    /// the id when a count reaches 0, so a slot with an id and a count of 0 is not left behind.
    /// </summary>
    public int[,] inventorysize;
    /// <summary>
    /// Active belt slot, 1 to 6, stepped with wrap-around by slotselector("belt-") and ("belt+").
    /// OnGUI reads the item in this slot to decide whether to draw the pad overlay.
    /// </summary>
    public int beltselect = 1;
    public int backpackselect = 1;
    public int cargoselect = 1;
    public int invselected = 1;
    public int hovertype = 0;
    public int hoverslot = 0;
    public Texture color1;
    public Texture color2;
    public Texture color3;
    public Texture color4;
    public Texture color5;
    public Sprite[] items;
    public GameObject[] baslots;
    public GameObject[] baslotsback;
    public GameObject[] batexts;
    public GameObject[] beslots;
    public GameObject[] beslotsback;
    public GameObject[] betexts;
    public GameObject[] caslots;
    public GameObject[] caslotsback;
    public GameObject[] catexts;
    /// <summary>
    /// Slot visuals addressed by the same [row, slot] pair as inventory, so one pair reaches both
    /// an item and its picture, back and count text. setnamesandinits fills them from the flat
    /// per-panel arrays.
    /// </summary>
    public GameObject[,] slotimage;
    public GameObject[,] slotback;
    public GameObject[,] slottext;
    public string[] itemdescription;
    public string[] suitdescription;
    public bool showdebug = false;
    /// <summary>
    /// Notice log drawn by OnGUI. notifindex points at the newest entry, and notificationupdate
    /// folds the log back to the low indices before it reaches 98.
    /// </summary>
    public string[] notifications;
    public int notifindex = 4;
    /// <summary>
    /// Vertical pixel offset of the console crosshair: -18 in the editor, 6 in fullscreen and -5
    /// windowed. It is set in Awake and set again by setfullsc.
    /// </summary>
    public int consolecroshairposy;
    public bool shbelt = true;
    public bool shstats = true;

    public GameObject canoptions;
    public GameObject canbackpack;
    public GameObject canworkstation;
    public GameObject canbelt;
    public GameObject canstats;
    public GameObject cancargo;
    public GameObject cantexting;

    public bool shoptions = false;
    public bool shcargo;
    public bool shbackpack;
    public bool shworkstation;
    public bool shtexting;

    /// <summary>
    /// Row and slot under the mouse pointer, decoded by onenter from the slot's index and reset to
    /// 0 by onexit. A cinvtype of 0 means the pointer is over no slot.
    /// </summary>
    public int cinvtype;
    public int cinvslot;
    public bool isdragging;
    public UnityEngine.UI.InputField textfield;
    public GameObject dragimage;
    public GameObject dragtext;
    /// <summary>
    /// The stack carried on the cursor, as item id and count. Both are 0 when nothing is carried,
    /// and dragend and putitemback leave them at 0 when they finish.
    /// </summary>
    public int dragitem;
    public int dragitemsize;
    /// <summary>
    /// Set whenever the pointer enters or leaves a slot and cleared when a drag starts.
    /// InvetoryControl uses it to tell a release on the starting slot, which puts the stack back,
    /// from a click after moving to another slot, which drops it there.
    /// </summary>
    public bool haschangedslot;
    public int lasthovertype;
    public int lasthoverslot;
    /// <summary>
    /// The slot last clicked without dragging. It feeds the description panel and is the slot that
    /// useitem and dropitem act on.
    /// </summary>
    public int lastselectedtype;
    public int lastselectedslot;
    public GameObject descriptionimage;
    public GameObject descriptiontext;
    /// <summary>
    /// True between a mouse press on a filled slot and InvetoryControl's decision between a click
    /// (released at the same pixel) and a drag (mouse moved). mouseposx and mouseposy hold the
    /// press position for that test.
    /// </summary>
    public bool startedtodrag;
    public int mouseposx;
    public int mouseposy;
    [Range(1f, 2f)]
    public int suittype = 1;

    [Header("AUDIO")]
    public GameObject audio_running;
    [Header("AUDIO")]
    public GameObject audio_walking;
    [Header("AUDIO")]
    public GameObject audio_jetting;
    [Header("AUDIO")]
    public GameObject audio_jumping;
    [Header("AUDIO")]
    public GameObject audio_button_press;
    [Header("AUDIO")]
    public GameObject audio_button_release;
    [Header("AUDIO")]
    public GameObject audio_button_powerup;
    [Header("AUDIO")]
    public GameObject audio_button_powerdown;
    [Header("AUDIO")]
    public GameObject audio_button_conecttogrid;
    [Header("AUDIO")]
    public GameObject audio_button_disconecttogrid;
    [Header("AUDIO")]
    public GameObject audio_button_select;
    [Header("AUDIO")]
    public GameObject audio_button_unable;
    [Header("AUDIO")]
    public GameObject audio_cannon_fire;
    [Header("AUDIO")]
    public GameObject audio_cannon_move;
    [Header("AUDIO")]
    public GameObject audio_cannon_firerocket;
    [Header("AUDIO")]
    public GameObject audio_explosion;
    [Header("AUDIO")]
    public GameObject audio_ship_move;
    [Header("AUDIO")]
    public GameObject audio_ship_reactor;
    [Header("AUDIO")]
    public GameObject audio_ship_warning;
    [Header("AUDIO")]
    public GameObject audio_ship_redalert;
    [Header("AUDIO")]
    public GameObject audio_door_cargoopen;
    [Header("AUDIO")]
    public GameObject audio_door_cargoclose;
    [Header("AUDIO")]
    public GameObject audio_door_autodopen;
    [Header("AUDIO")]
    public GameObject audio_door_autodclose;



    [Header("Settings")]
    public bool fullsc = true;
    [Header("Settings")]
    public bool alignation = true;
    public int shadres = 2;
    public int antiali = 2;
    public int textqual = 0;
    public int camangle = 60;
    public int vsync = 1;
    public int restype = 1;
    public int volsfx = 100;
    public int volmusic = 100;
    public int volvoice = 100;
    /// <summary>
    /// Block id to build, 1 to 60, stepped by the scroll wheel in build mode and shown through
    /// names[currentblock].
    /// </summary>
    public int currentblock = 1;
    /// <summary>
    /// Rotation mode 1 to 3, passed to rotatecube and cycled by the middle mouse button.
    /// </summary>
    public int rottoggle = 2;
    /// <summary>
    /// Result of shipctrl.checkplace for the preview cell. -1 lets a block be built there; 0 or
    /// more is an index that R rotates and right click destroys. changecolor tints the preview
    /// differently for -2, -1 and 0 or more.
    /// </summary>
    public int foundindex = -2;
    [Header("INTERACT")]
    public int subcomphitindex = 1;
    public float interactdistance = -1;
    /// <summary>
    /// What the look ray hit. -1 means nothing or an asteroid. 1 means an object whose name is
    /// neither COMP nor SUBCOMP. Any other value is the type number from the third dash field of a
    /// COMP name. Movement, crosshairs, interactions and the debug panel all branch on it.
    /// </summary>
    public int interact = -1;
    public bool mousejiggle = true;
    public bool flashlighton = true;
    public float defaultlighting = 0.3f;



    public Resolution[] ress;
    /// <summary>
    /// Filtered screen modes for the resolution dropdown, with the width in column 1 and the height
    /// in column 2 of each row. feedresdrop fills rows 0 to resindex - 1.
    /// </summary>
    public int[,] resolutions;
    public int resindex;

    public UnityEngine.UI.Toggle togcenter;
    public UnityEngine.UI.Toggle togfullsc;
    public UnityEngine.UI.Slider slidaud1;
    public UnityEngine.UI.Slider slidaud2;
    public UnityEngine.UI.Slider slidaud3;
    public UnityEngine.UI.Slider slidcamangle;
    public UnityEngine.UI.Text texaud1;
    public UnityEngine.UI.Text texaud2;
    public UnityEngine.UI.Text texaud3;
    public UnityEngine.UI.Text texcamangle;
    public UnityEngine.UI.Text buttontext;
    public UnityEngine.UI.Dropdown dropdres;
    public UnityEngine.UI.Dropdown dropdvsync;
    public UnityEngine.UI.Dropdown dropdtextq;
    public UnityEngine.UI.Dropdown dropdantiali;
    public UnityEngine.UI.Dropdown dropdshadres;

    [Header("SHIP")]
    public string[] names;

    public GameObject ship = null;
    public SHIP_ShipCreate shipctrl;
    /// <summary>
    /// Cooldown in seconds, set to 0.1 when a seat or cargo box is entered or left. The F handlers
    /// wait for it to run out, so the press that opens something does not also close it.
    /// </summary>
    public float wait = 0;
    public GameObject place;
    public GameObject placehere;
    public GameObject placeprefab;
    /// <summary>
    /// Ship-local grid coordinates of the build preview, rounded to whole units. They are passed to
    /// checkplace and buildcube.
    /// </summary>
    public int placex;
    public int placey;
    public int placez;
    public Material placemat;
    public RaycastHit hit;
    /// <summary>
    /// The object the look ray resolved to: the hit object itself, or its parent for SUBCOMP and
    /// ASTEROIDCOMP parts. Door toggles, the seat and the cargo box all act on it.
    /// </summary>
    public GameObject select;

    [Header("PLAYER")]
    public GameObject flashligh;
    public float playerhealth = 100;
    /// <summary>
    /// Food counts down from its cap of 2600, water from 10, and sleep counts up from 0 to 100 in
    /// playerstatusbars. useitem and /maxstats refill to the same caps, and OnGUI scales each to a
    /// 100 pixel bar.
    /// </summary>
    public float playerfood = 2600.0f;
    public float playerwater = 10.0f;
    public float playermorale = 100.0f;
    public float playersleep = 0;
    public float playertoilet = 0;
    /// <summary>
    /// Set by /godmode: the status bars take nothing while it is on.
    /// </summary>
    public bool godmode = false;
    /// <summary>
    /// Read as on/off flags: isdriveing and isinteracting are 1 while seated, gamepause is 1 while
    /// the menu is open, and inventorytype is 0 with no panel, 1 with the backpack and 2 with a
    /// cargo box.
    /// </summary>
    public int isdriveing = 0;
    public int isinteracting = 0;
    public int gamepause = 0;
    public int inventorytype = 0;
    /// <summary>
    /// Movement mode. 0 is free flight with thrust and torque, 1 is standing on a floor found
    /// below, 2 is searching for a floor, 3 is holding onto an object in front, and 4 is set by a
    /// second G press within 0.2 s. playermove switches between 1, 2 and 3 by itself; 0 and 4
    /// change only through the G key.
    /// </summary>
    public int magboots = 2;

    public bool buildstate = false;
    public bool texting = false;
    public GameObject maincamera;
    /// <summary>
    /// Parent to restore when leaving a seat or cargo box, saved just before the player is
    /// reparented to it.
    /// </summary>
    public Transform lastparent;
    public int parented = 1;
    public Transform playerparent;
    public GameObject downselect = null;
    /// <summary>
    /// Seconds left in which another G press selects mode 4. Each toggle sets it to 0.2, and waits
    /// counts it down until it passes -1.
    /// </summary>
    public float waitgravboots = 0;
    public Rigidbody rb;
    /// <summary>
    /// Countdown kept by waits. Each time it runs out it is reset to one second, and the cursor is
    /// relocked if nothing needs it free.
    /// </summary>
    public float coundlock = 0;
    /// <summary>
    /// While true, Update does nothing and OnGUI hides the player HUD.
    /// </summary>
    public bool cutscene = true;

    [Header("Network")]
    public NETWORK_Control netscript;
    /// <summary>
    /// Id placed in this player's position messages: 0 on the host, and on a client the id the host
    /// assigned.
    /// </summary>
    public int conectionid;
    public bool isserver;

    /// <summary>
    /// The pose sent last, with position rounded to hundredths and rotations as read. networkupdate
    /// sends again only when one of them differs.
    /// </summary>
    public float lastx = 0;
    public float lasty = 0;
    public float lastz = 0;
    public float lastrx = 0;
    public float lastry = 0;
    public float lastrz = 0;
    public float lastrm = 0;

    private float jumpfactor = 1;
    /// <summary>
    /// Time left before another position message may go out, reloaded from defaulttime on each
    /// send.
    /// </summary>
    public float timepass = 0;
    /// <summary>
    /// Distance to the floor below from the last downward ray, or -1 when nothing is within 2.5
    /// units.
    /// </summary>
    public float downhitdist = -1;

    /// <summary>
    /// The current chat line, cleaned by updtexting and run through decodetext when Enter closes
    /// the chat field.
    /// </summary>
    public string textingstring = string.Empty;
    public int singleplayer = 1;

    /// <summary>
    /// Finds both scene objects by name, so they must exist before this player is created.
    /// setnamesandinits runs before slotselector and setinvtextures because those two index the
    /// slot maps and item tables it builds.
    /// </summary>
    void Awake()
    {

        netscript = GameObject.Find("GAME-Network_SCTR_Fpsbox").GetComponent<NETWORK_Control>();
        gamectrl = GameObject.Find("GAME-Control_SaveLoad").GetComponent<GAME_Control>();

        setnamesandinits();
        slotselector("reset");
        setinvtextures();

        // A client takes the connection id the network object received from the host; the host
        // uses 0.
        isserver = netscript.isserver;
        if (isserver == false)
        {
            conectionid = netscript.clientconnectionidfromhost;
        }
        else
            conectionid = 0;

        Cursor.lockState = CursorLockMode.Locked;
        rb = GetComponent<Rigidbody>();
        // These drag values match mode 2, the searching mode magboots starts in, so the first
        // floor contact switches to standing normally.
        rb.drag = 0.2f;
        rb.angularDrag = 5.0f;
        rb.constraints = RigidbodyConstraints.None;
        // Each canvas starts in the state of its show flag, so flags and panels agree from the
        // first frame.
        canoptions.SetActive(shoptions);
        cantexting.SetActive(texting);
        canbackpack.SetActive(shbackpack);
        canbelt.SetActive(shbelt);
        cancargo.SetActive(shcargo);
        canworkstation.SetActive(shworkstation);
        canstats.SetActive(shstats);

        RenderSettings.ambientIntensity = defaultlighting;
        // Copies the saved settings from the network object into the option controls, which also
        // sets the camera's field of view.
        getsettingsstats();

        // In the editor, the console crosshair uses its own offset whatever the fullscreen flag
        // says.
        if (Application.isEditor)
            consolecroshairposy = -18;
        else if (fullsc == true)
            consolecroshairposy = 6;
        else
            consolecroshairposy = -5;



    }
    /// <summary>
    /// Builds every lookup table and the starting kit. Slot numbers start at 1, so index 0 is not
    /// used as a slot in any row or flat slot array.
    /// </summary>
    void setnamesandinits()
    {

        resolutions = new int[150, 5];
        notifications = new string[106];
        names = new string[70];
        itemdescription = new string[20];
        inventory = new int[4, 50];
        inventorysize = new int[4, 50];
        suitdescription = new string[10];

        // Starting kit: backpack slot 1 holds 2 of item 3 (ration) and slot 2 holds 2 of item 15
        // (water bottle). The belt holds one each of items 13, 12, 16 and 8; item 8 is the control
        // pad that OnGUI draws when it is selected.
        inventory[1, 1] = 3; inventory[1, 2] = 15;
        inventorysize[1, 1] = 2; inventorysize[1, 2] = 2;
        inventory[2, 1] = 13; inventory[2, 2] = 12; inventory[2, 3] = 16; inventory[2, 4] = 8;
        inventorysize[2, 1] = 1; inventorysize[2, 2] = 1; inventorysize[2, 3] = 1; inventorysize[2, 4] = 1;

        // Slot counts stored in column 0, the loop bounds that sort and shiftsendtheitems read for
        // the backpack, belt and cargo rows.
        inventory[1, 0] = 25; inventory[2, 0] = 6; inventory[3, 0] = 36;
        // Indexed by item id 0 to 17, matching itemdescription. For example, item 11 (ammo) stacks
        // to 100 and item 1 (battery) to 1.
        maxstacksize = new int[] { 0, 1, 20, 5, 10, 20, 2, 1, 1, 3, 1, 100, 1, 1, 3, 2, 1, 0 };
        itemdescription[1] = "Battery \n\nInstall it in a battery slot and it will accumulate energy and run subsystems  when main power is out.";
        itemdescription[2] = " CPU grade F \n\nStandard limted performance processing unit designed for (sub)systems with minimal requirements.";
        itemdescription[3] = "Ration\t\t600 Calories \n\nYour standard combat ration, it doesn't taste that good but it'll keep you going. ";
        itemdescription[4] = "Iron Ingot \n\nProcessed iron used for building different items.";
        itemdescription[5] = "Iron ore \n\nRaw ore obtained through mining, you must refine it in order to use it.";
        itemdescription[6] = "Motherboard \n\nThe computational core of a (sub)system hardware interface. Modules/components /cpus can be installed on it.";
        itemdescription[7] = "O2 Bottle \n\nIt stores the life-sustaining gas that you can breath through your (heavy)spacesuit.";
        itemdescription[8] = "Control pad  \n\nUse it to control your ship, to list the crewmembers, acces the database, biometrics and for much more.";
        itemdescription[9] = "Repair plates \n\nTitanium alloy plates used to repair the hull if it gets damaged. Cold-fuse them to the damaged hull section.";
        itemdescription[10] = "Plasma Relay \n\nThey direct the plasma to the system that requires it and act like a fuse preventing a plasma leak when the pipes get damaged.";
        itemdescription[11] = "Ammo[recoilles] \n\nStandard self prepelled ammo for your daily use. Their speed increases over distance.";
        itemdescription[12] = "Recoilles Pistol \nStandard recoilless semi-automated firearm that use self-proppeled ammo. The lack of a fireing chamber makes it ideal for space warfare.";
        itemdescription[13] = "Screwdriver \n\nYou need it to acces any system/panel /door/object that can be taken apart in order to repair/upgrade it.";
        itemdescription[14] = "Sealant tape \n\nUse it in case of suitbreach.";
        itemdescription[15] = "Water bottle \t -5% thirst \n\nYou need water to survive, don't you?";
        itemdescription[16] = "Welder \n\nUse it to fuse the repair plates or to repair certain types of damage.";

        suitdescription[1] = "    Sealed clothes \n\nState of the art clothes that can witstand the vacuum of space  but only for few minutes in emergency situations. (requires helmet)";
        suitdescription[2] = "   Standard issue \n      Spacesuit\nComes with built-in heater and scrubber, compatible with batteries and O2 bottles. Designed for your daily EVAs.";
        // Block names indexed by currentblock, 1 to 60, shown in the build mode label.
        names[1] = "antenna";
        names[2] = "asc";
        names[3] = "autodoor1";
        names[4] = "autodoor2";
        names[5] = "autodoor3";
        names[6] = "auxgen";
        names[7] = "battery";
        names[8] = "cabinet";
        names[9] = "cannon";
        names[10] = "cargobox";
        names[11] = "cargodoor1";
        names[12] = "cargodoor2";
        names[13] = "chair";
        names[14] = "cockpit";
        names[15] = "consolecoolant";
        names[16] = "consolecpn";
        names[17] = "consoleengines";
        names[18] = "consolels1";
        names[19] = "consolels2";
        names[20] = "consolepoweraux";
        names[21] = "consolepowermain";
        names[22] = "consolepowerrelays";
        names[23] = "consolesensors";
        names[24] = "consoleshields";
        names[25] = "consoleweapons";
        names[26] = "cpn";
        names[27] = "engi";
        names[28] = "escapepod";
        names[29] = "fighter";
        names[30] = "heal";
        names[31] = "hidrop";
        names[32] = "hullcorner";
        names[33] = "hullcube";
        names[34] = "hullfullcorner";
        names[35] = "hullL";
        names[36] = "hullno1corner";
        names[37] = "hullno2corners";
        names[38] = "hullslope";
        names[39] = "hullwall";
        names[40] = "ladder";
        names[41] = "light";
        names[42] = "reactor";
        names[43] = "researchdock";
        names[44] = "screen";
        names[45] = "scrubber";
        names[46] = "shield";
        names[47] = "table";
        names[48] = "tankatmo";
        names[49] = "tankcoolant";
        names[50] = "tankfuel";
        names[51] = "tankwater";
        names[52] = "toilet1";
        names[53] = "toilet2";
        names[54] = "toilet3";
        names[55] = "turbine";
        names[56] = "warp";
        names[57] = "waterrecycler";
        names[58] = "windowcube";
        names[59] = "windowslope";
        names[60] = "windowwall";

        // The flat inspector arrays are read from index 1. So baslots needs at least 26 elements,
        // beslots 7 and caslots 37, and the back and text arrays the same.
        slotimage = new GameObject[4, 60];
        for (int i = 1; i <= 25; i++)
        {
            slotimage[1, i] = baslots[i];
        }
        for (int i = 1; i <= 6; i++)
        {
            slotimage[2, i] = beslots[i];
        }
        for (int i = 1; i <= 36; i++)
        {
            slotimage[3, i] = caslots[i];
        }
        slotback = new GameObject[4, 60];
        for (int i = 1; i <= 25; i++)
        {
            slotback[1, i] = baslotsback[i];
        }
        for (int i = 1; i <= 6; i++)
        {
            slotback[2, i] = beslotsback[i];
        }
        for (int i = 1; i <= 36; i++)
        {
            slotback[3, i] = caslotsback[i];
        }
        slottext = new GameObject[4, 60];
        for (int i = 1; i <= 25; i++)
        {
            slottext[1, i] = batexts[i];
        }
        for (int i = 1; i <= 6; i++)
        {
            slottext[2, i] = betexts[i];
        }
        for (int i = 1; i <= 36; i++)
        {
            slottext[3, i] = catexts[i];
        }
    }

    /// <summary>
    /// Runs after Awake, so netscript is already set. The player is moved under the player list
    /// object, and only the host of a new game is placed, at a random spot in a small box near the
    /// origin.
    /// </summary>
    void Start()
    {
        listplayers = GameObject.Find("LIST-Players");
        transform.parent = listplayers.transform;
        if (netscript.newgame && netscript.ishost)
        {
            transform.position = new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), 1.38f, UnityEngine.Random.Range(4.3f, 5.0f));
        }
    }
    /// <summary>
    /// Inventory and key handling run before waits counts the timers down. startdriveing is polled
    /// every frame with an empty command, so F at the seat can seat or unseat the player.
    /// </summary>
    void Update()
    {
        if (cutscene == false)
        {
            InvetoryControl();
            playerstatusbars();
            keycontrol();
            waits();
            startdriveing(string.Empty);
            networkupdate();
            placemaintainposandrot();

            // Walking, mouse look and the look ray are skipped while seated, paused or typing, so
            // interact and select keep their last values meanwhile.
            if (isdriveing == 0 && gamepause == 0 && texting == false)
            {

                playermove();
                interactwith();
            }
        }
    }
    /// <summary>
    /// Per-frame housekeeping for timers, chat focus and the cursor lock.
    /// </summary>
    void waits()
    {

        // The chat field loses focus when clicked away from. Reactivating it every frame keeps
        // typed keys going into the text.
        if (texting == true && textfield.isFocused == false)
            textfield.ActivateInputField();

        if (coundlock > 0)
            coundlock -= Time.deltaTime;
        else
        {
            coundlock = 1;
            // Relocks only when nothing wants a free cursor: no cutscene, chat, menu or inventory,
            // and not at a console, where mousejiggle is set.
            if (Cursor.lockState == CursorLockMode.None &&
            cutscene == false && texting == false && gamepause == 0 &&
            inventorytype == 0 && mousejiggle == false)
                mouselockfunc(1);
        }
        if (wait > 0)
            wait = wait - Time.deltaTime;
        // Stops just past -1 so the value stays bounded; the G handler only checks whether it is
        // above 0.
        if (waitgravboots > -1)
            waitgravboots -= Time.deltaTime;
    }
    /// <summary>
    /// Plays the clip chosen by type: 0 running, 1 walking, 2 jetting, 3 jumping, 4 to 10 button
    /// sounds, 11 to 13 cannon, 14 explosion, 15 to 18 ship, 19 to 22 doors and 23 select. A clip
    /// still playing is not restarted, so callers can request footsteps every frame without
    /// stutter.
    /// </summary>
    public void audiomanager(int type)
    {

        // Movement sounds get a random volume factor of 0.8 to 1 and pitch of 0.8 to 1.2, so
        // repeats vary. For example, at volsfx 100 a draw of 0.9 gives volume 0.9; at volsfx 50 it
        // gives 0.45. Jetting (type 2) varies volume only.
        if (type == 0)
        {
            AudioSource sfx = audio_running.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = UnityEngine.Random.Range(0.8f, 1.0f) * volsfx / 100.0f;
                sfx.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                sfx.Play();
            }
        }
        if (type == 1)
        {
            AudioSource sfx = audio_walking.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = UnityEngine.Random.Range(0.8f, 1.0f) * volsfx / 100.0f;
                sfx.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                sfx.Play();
            }
        }
        if (type == 2)
        {
            AudioSource sfx = audio_jetting.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = UnityEngine.Random.Range(0.8f, 1.0f) * volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 3)
        {
            AudioSource sfx = audio_jumping.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = UnityEngine.Random.Range(0.8f, 1.0f) * volsfx / 100.0f;
                sfx.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                sfx.Play();
            }
        }
        // Fixed sounds play at volsfx / 100, for example 0.5 at volsfx 50.
        if (type == 4)
        {
            AudioSource sfx = audio_button_press.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 5)
        {
            AudioSource sfx = audio_button_release.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 6)
        {
            AudioSource sfx = audio_button_powerup.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 7)
        {
            AudioSource sfx = audio_button_powerdown.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 8)
        {
            AudioSource sfx = audio_button_conecttogrid.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 9)
        {
            AudioSource sfx = audio_button_disconecttogrid.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 10)
        {
            AudioSource sfx = audio_button_unable.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 11)
        {
            AudioSource sfx = audio_cannon_fire.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 12)
        {
            AudioSource sfx = audio_cannon_move.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 13)
        {
            AudioSource sfx = audio_cannon_firerocket.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 14)
        {
            AudioSource sfx = audio_explosion.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 15)
        {
            AudioSource sfx = audio_ship_move.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 16)
        {
            AudioSource sfx = audio_ship_reactor.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 17)
        {
            AudioSource sfx = audio_ship_warning.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 18)
        {
            AudioSource sfx = audio_ship_redalert.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 19)
        {
            AudioSource sfx = audio_door_cargoopen.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 20)
        {
            AudioSource sfx = audio_door_cargoclose.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 21)
        {
            AudioSource sfx = audio_door_autodopen.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 22)
        {
            AudioSource sfx = audio_door_autodclose.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
        if (type == 23)
        {
            AudioSource sfx = audio_button_select.GetComponent<AudioSource>();
            if (sfx.isPlaying == false)
            {
                sfx.volume = volsfx / 100.0f;
                sfx.Play();
            }
        }
    }
    /// <summary>
    /// Handles named commands sent by key handlers, UI buttons and chat commands. Each branch acts
    /// only if its state applies, so callers send "buildof" or "invof" without checking first.
    /// </summary>
    public void keycontrol(string command)
    {
        if (command == "buildof" && buildstate == true)
        {
            buildstate = false;
            spawnplace(0);
            accesship(0);
        }
        else if (command == "invof" && inventorytype > 0)
        {
            keycontrol("cargoof");
            if (cinvtype != 2)
                slotselector("reset");

            inventorytype = 0;
            mouselockfunc(1);
            if (isdragging == true)
                dragend();
            canbackpack.SetActive(false);
            invselected = 2;
        }
        else if (command == "cargoof" && inventorytype == 2)
        {
            if (cinvtype != 2)
                slotselector("reset");

            wait = 0.1f;
            inventorytype = 0;
            mouselockfunc(1);
            cargoscript = null;
            // Returns the player to the parent saved when the box was opened.
            transform.parent = lastparent;
            cancargo.SetActive(false);
            canbackpack.SetActive(false);
            invselected = 2;
        }
        else if (command == "txtof" && texting == true)
        {
            texting = false;
            mouselockfunc(1);
            textfield.DeactivateInputField();
            cantexting.SetActive(texting);
        }
        else if (command == "resume")
        {
            gamepause = 0;
            Cursor.visible = true;
            mouselockfunc(1);
            shoptions = false;
            canoptions.SetActive(shoptions);

        }
        else if (command == "exit")
        {
            if (isdriveing == 1)
                startdriveing("exit");
            if (inventorytype > 0)
                keycontrol("invof");
            if (gamectrl.state > 0)
                gamectrl.stoptutorial();
            if (netscript.isserver == true)
            {
                bool saved = gamectrl.saveall("all");
                if (saved == true)
                    netscript.StopServer();
            }
            else
                netscript.StopClient();
        }
    }
    /// <summary>
    /// Polled every frame for the direct keys.
    /// </summary>
    public void keycontrol()
    {
        // O exports the ship under the crosshair as a design. The ship reference is released again
        // unless build mode is holding it.
        if (Input.GetKeyDown(KeyCode.O) && texting == false && isdragging == false && gamepause == 0)
        {
            accesship(1);
            if (shipctrl != null)
                shipctrl.exportship("", "design");
            if (buildstate == false)
                accesship(0);
        }
        // B toggles build mode. Entering needs a ship within 5 units ahead, found by accesship,
        // and that reference stays set until build mode ends.
        if (Input.GetKeyDown(KeyCode.B) && isinteracting == 0 && gamepause == 0 && texting == false)
        {
            keycontrol("invof");
            if (buildstate == true)
            {

                buildstate = false;
                spawnplace(0);
                accesship(0);

            }
            else if (accesship(1))
            {

                buildstate = true;
                spawnplace(1);
            }
            else
            {
                notificationupdate("Can't detect any ship ahead.");
            }

        }
        if (buildstate == true && texting == false)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                if (foundindex >= 0)
                    shipctrl.rotatecube(foundindex, rottoggle);
            }
            // Holding left mouse builds whenever the preview cell is free. Rechecking the cell
            // right after the build refreshes foundindex and the preview colour for the new block.
            if (Input.GetKey(KeyCode.Mouse0) && foundindex == -1)
            {
                shipctrl.buildcube(currentblock, 100, "closed", placex, placey, placez, 0, 0, 0);
                foundindex = shipctrl.checkplace(placex, placey, placez, -7);
                changecolor();
                notificationupdate("Block built");
            }
            if (Input.GetKeyDown(KeyCode.Mouse1))
            {
                // Deleting needs an existing block. interact and select are cleared because the
                // hit object may be the block just removed.
                if (foundindex >= 0)
                {
                    shipctrl.destroycube(foundindex);
                    foundindex = shipctrl.checkplace(placex, placey, placez, foundindex);
                    interact = -1;
                    select = null;
                    notificationupdate("Block deleted!");
                    changecolor();
                }
            }
        }

        // Escape closes the innermost state first: chat, then inventory, then build mode, and only
        // then toggles the pause menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (texting == true)
            {

                keycontrol("txtof");
                Cursor.visible = true;
                mouselockfunc(1);
            }
            else if (inventorytype != 0)
            {
                keycontrol("invof");
            }
            else if (buildstate == true)
            {

                buildstate = false;
                spawnplace(0);
            }
            else if (gamepause == 0)
            {

                mouselockfunc(1);
                // Locking and then freeing the cursor leaves it at the screen centre when the menu
                // opens, since Unity centres a locked cursor.
                mouselockfunc(0);
                gamepause = 1; // 1 menu, 2 options
                Cursor.visible = true;
                mousejiggle = false;

                shoptions = true;
                canoptions.SetActive(shoptions);
                feedresdrop();
            }
            else if (gamepause != 0)
            {
                gamepause = 0;
                Cursor.visible = true;
                mouselockfunc(1);

                shoptions = false;
                canoptions.SetActive(shoptions);
            }
        }
        // Enter or T opens chat. Only Enter sends and closes, because a T typed as a letter must
        // not close the field.
        if (Input.GetKeyDown("return") || Input.GetKeyDown(KeyCode.T))
        {
            if (gamepause == 0)
            {

                if (texting == false)
                {

                    keycontrol("invof");
                    texting = true;
                    mouselockfunc(0);
                    Cursor.visible = true;
                    mousejiggle = false;
                    textfield.ActivateInputField();
                    textfield.text = string.Empty;
                    cantexting.SetActive(texting);
                    if (buildstate == true)
                        keycontrol("buildof");
                    textingstring = string.Empty;
                }
                else if (Input.GetKeyDown(KeyCode.T) == false)
                {

                    texting = false;
                    mouselockfunc(1);
                    textfield.DeactivateInputField();
                    cantexting.SetActive(false);
                    // An empty line just closes the field without running decodetext.
                    if (textingstring != string.Empty)
                        decodetext();
                }
            }
        }
        // Console types 15 to 25 free the cursor but hide it and set mousejiggle. The flag tells
        // waits not to relock the cursor while a console is in view.
        if (interact >= 15 && interact <= 25 && inventorytype == 0 && gamepause == 0 && texting == false)
        {
            mouselockfunc(1);
            mouselockfunc(0);
            Cursor.visible = false;
            mousejiggle = true;
        }
        // Opening the backpack, or looking away from the console range, undoes the console cursor
        // state once.
        if (inventorytype == 1 || interact < 15 || interact > 25)
        {
            if (mousejiggle == true)
            {

                Cursor.visible = true;
                mouselockfunc(1);
                mousejiggle = false;
            }
        }
        // Tab toggles the backpack. With a cargo box open, Tab is handled by interactwith instead,
        // which closes the box.
        if (gamepause == 0 && isinteracting == 0 && texting == false && Input.GetKeyDown(KeyCode.Tab) &&
        inventorytype != 2
        )
        {
            if (mousejiggle == true)
            {

                Cursor.visible = true;
                mouselockfunc(1);
                mousejiggle = false;
            }
            if (inventorytype == 0)
            {
                if (cinvtype != 2) //precaution
                    slotselector("reset");

                if (buildstate == true)
                    keycontrol("buildof");
                inventorytype = 1;
                canbackpack.SetActive(true);
                mouselockfunc(0);
                invselected = 0;
            }
            else
            {
                if (cinvtype != 2)
                    slotselector("reset");

                inventorytype = 0;
                canbackpack.SetActive(false);
                mouselockfunc(1);
                invselected = 1;
                if (isdragging == true)
                    dragend();
            }
        }
        if (gamepause == 0 && isinteracting == 0 && texting == false && Input.GetKeyDown(KeyCode.F) && inventorytype == 1)
        {
            keycontrol("invof");
        }
        if (Input.GetKeyDown(KeyCode.H) && texting == false)
        {

            showdebug = !showdebug;
        }
        if (gamepause == 0 && texting == false && isinteracting == 0)
        {
            // Middle mouse cycles rottoggle through 1, 2, 3 and back to 1.
            if (buildstate == true && Input.GetMouseButtonDown(2))
            {

                rottoggle += 1;
                if (rottoggle == 4)
                    rottoggle = 1;
            }
            // In build mode the wheel steps currentblock within 1 to 60, matching names. Otherwise
            // it moves the belt selection, with wheel up going to the lower slot.
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                if (buildstate == true)
                {
                    if (Input.GetAxis("Mouse ScrollWheel") > 0f && currentblock < 60)
                    {
                        currentblock += 1;
                    }
                    if (Input.GetAxis("Mouse ScrollWheel") < 0f && currentblock > 1)
                    {
                        currentblock -= 1;
                    }
                }
                else if (inventorytype == 0)
                {
                    if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                    {
                        slotselector("belt-");
                    }
                    if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                    {
                        slotselector("belt+");
                    }

                }

            }
        }
        if (gamepause == 0 && texting == false && isinteracting == 0)
        {
            // G cycles the boot modes. From 1, 2 or 3 it goes to 0 (free flight, unparented); from
            // 0 or 4 it goes to 2 (searching). Any press within 0.2 s of the last toggle gives 4,
            // with high drag. For example, from mode 1 two quick presses go 1, then 0, then 4.
            if (Input.GetKeyDown(KeyCode.G))
            {
                if (waitgravboots > 0)
                {
                    magboots = 4;
                    rb.drag = 10;
                    rb.constraints = RigidbodyConstraints.None;
                    transform.parent = listplayers.transform;
                }
                else if (magboots == 0 || magboots == 4)
                {
                    magboots = 2;
                    rb.drag = 0.2f;
                    rb.constraints = RigidbodyConstraints.None;
                    waitgravboots = 0.2f;
                    downselect = null;
                }
                else if (magboots != 0)
                {
                    magboots = 0;
                    rb.drag = 0.2f;
                    rb.constraints = RigidbodyConstraints.None;
                    transform.parent = listplayers.transform;
                    waitgravboots = 0.2f;
                    downselect = null;
                    // In free flight, pitch is applied to the body rather than the camera, so the
                    // camera takes the body's rotation to start level with it.
                    maincamera.transform.rotation = transform.rotation;
                }
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                if (flashlighton == true)
                {
                    flashlighton = false;
                    flashligh.GetComponent<Light>().enabled = false;
                }
                else
                {
                    flashlighton = true;
                    flashligh.GetComponent<Light>().enabled = true;
                }
            }
        }
        // Arrow keys tune the position send interval in 0.005 s steps: down lengthens it, and up
        // shortens it while it stays above 0.005. The value is copied to the network object.
        if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                    defaulttime += 0.005f;
                    netscript.defaulttime = defaulttime;
            }
        if (Input.GetKeyDown(KeyCode.UpArrow) && defaulttime > 0.005)
        {
                    defaulttime -= 0.005f;
                    netscript.defaulttime = defaulttime;
        }
    }

    /// <summary>
    /// Seconds between position messages sent by networkupdate.
    /// </summary>
    public float defaulttime = 0.03f;

    /// <summary>
    /// 1 locks the cursor and any other value frees it; callers set Cursor.visible themselves.
    /// </summary>
    public void mouselockfunc(int yes)
    {

        if (yes == 1)
            Cursor.lockState = CursorLockMode.Locked;
        else
            Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Polled every frame with an empty string, while "exit" forces the player out. Interact type
    /// 14 is the seat. accesship(1) and accesship(0) bracket each call to the ship, so no ship
    /// reference is kept afterwards.
    /// </summary>
    void startdriveing(string type)
    {
        if (interact == 14 && Input.GetKeyDown(KeyCode.F) && isdriveing == 0 && wait <= 0 && inventorytype == 0 && texting == false)
        {
            if (buildstate == true)
                keycontrol("buildof");

            accesship(1);
            shipctrl.startdriveing(true);
            accesship(0);
            // The parent is saved so leaving can restore it. While seated, the body is kinematic
            // with collisions off, so it rides the seat without physics.
            lastparent = transform.parent;
            transform.parent = select.transform;
            rb.isKinematic = true;
            rb.detectCollisions = false;
            changelighting(1);

            // The player faces opposite the seat's forward axis and sits 0.528 units along its up
            // axis. The field of view widens to 90 and ambient light rises to 1.8.
            transform.rotation = select.transform.rotation;
            transform.Rotate(0, 180, 0);
            maincamera.transform.rotation = transform.rotation;
            transform.position = select.transform.position + select.transform.up * 0.528f;
            isdriveing = 1;
            isinteracting = 1;
            wait = 0.1f;
            maincamera.GetComponent<Camera>().fieldOfView = 90;
            canbelt.SetActive(false);


        }
        // && binds tighter than ||, so type "exit" leaves regardless of the key, wait or
        // isdriveing.
        if (isdriveing == 1 && Input.GetKeyDown(KeyCode.F) && wait <= 0 && texting == false || type == "exit")
        {

            accesship(1);
            shipctrl.startdriveing(false);
            accesship(0);

            transform.parent = lastparent;
            rb.velocity = new Vector3(0, 0, 0);
            rb.isKinematic = false;
            rb.detectCollisions = true;
            // The player is set down one unit to the seat's right with velocity zeroed, and the
            // options field of view and default light are restored.
            transform.position = select.transform.position + (select.transform.right);

            isdriveing = 0;
            isinteracting = 0;
            wait = 0.1f;
            maincamera.GetComponent<Camera>().fieldOfView = camangle;
            changelighting(2);
            canbelt.SetActive(true);
        }
    }

    /// <summary>
    /// Reads keys into axes, finds the floor, switches boot modes, then applies force for the
    /// current mode. It runs only while not seated, paused or typing.
    /// </summary>
    void playermove()
    {
        float forw = 0;
        float right = 0;
        float up = 0;
        float y = 0;
        float z = 0;
        float jump = 0;
        float roll = 0;

        // Opposite keys cancel: W and S together give 0, as do A with D, Q with E and C with
        // Space.
        if (Input.GetKey(KeyCode.W))
        {
            forw = 1;
        }
        if (Input.GetKey(KeyCode.S))
        {
            forw = -1;
        }
        if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.S))
        {
            forw = 0;
        }
        if (Input.GetKey(KeyCode.A))
        {
            right = -1f;
        }
        if (Input.GetKey(KeyCode.D))
        {
            right = 1;
        }
        if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.A))
        {
            right = 0f;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            roll = 1;
        }
        if (Input.GetKey(KeyCode.E))
        {
            roll = -1;
        }
        if (Input.GetKey(KeyCode.Q) && Input.GetKey(KeyCode.E))
        {
            roll = 0;
        }
        if (Input.GetKey(KeyCode.C))
        {
            up = -1;
        }
        if (Input.GetKey(KeyCode.Space))
        {
            up = 1;
        }
        if (Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.Space))
        {
            up = 0;
        }
        // Shift with forward sets jump to 1, which doubles only the forward part of the walking
        // force.
        if (Input.GetKey(KeyCode.LeftShift) && forw > 0)
        {
            jump = 1;
        }
        y = Input.GetAxis("Mouse Y");
        z = Input.GetAxis("Mouse X");

        downhitdist = -1;
        int floortype = -1;
        RaycastHit hit1;
        // The ray runs 2.5 units down the body's own axis, so "down" follows the player's
        // orientation rather than the world.
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit1, 2.5f))
        {
            if (hit1.transform.gameObject != downselect)
                downselect = hit1.transform.gameObject;
            downhitdist = hit1.distance;
        }
        else
            downhitdist = -1;

        GameObject floor = null;
        // Climbs the hierarchy from the hit. A SUBCOMP part goes to its COMP; a COMP goes to its
        // parent after its third dash field is read into floortype; an asteroid part goes to its
        // asteroid. A SHIP- or ASTEROID- object then becomes the parent, so the player moves with
        // it.
        if (downhitdist > 0)
        {
            floor = downselect;
            if (downselect == null)
                notificationupdate("error1");
            if (floor.name.StartsWith("SUBCOMP"))
            {
                floor = floor.transform.parent.gameObject;
            }
            if (floor.name.StartsWith("COMP"))
            {
                string[] split = floor.name.Split('-');
                floortype = int.Parse(split[2]);
                floor = floor.transform.parent.gameObject;
            }
            if (floor.name.StartsWith("ASTEROIDCOMP"))
            {
                floor = floor.transform.parent.gameObject;
            }
            if (floor.name.StartsWith("SHIP-") || floor.name.StartsWith("ASTEROID-"))
            {
                transform.parent = floor.transform;
            }
        }
        // With no floor and nothing ahead, standing or holding (1 or 3) drops to searching (2) and
        // the player is unparented.
        if (downhitdist < 0 && interact < 0)
        {
            if (magboots == 1 || magboots == 3)
            {
                magboots = 2;
                rb.drag = 0.2f;
                rb.constraints = RigidbodyConstraints.None;
                transform.parent = listplayers.transform;
            }
        }

        // With no floor but something within the 1.5 unit look ray, 1 or 2 becomes holding (3),
        // parented to that object with high drag.
        if (downhitdist < 0 && interact > 0)
        {
            if (magboots == 1 || magboots == 2)
            {
                magboots = 3;
                rb.drag = 10;
                rb.constraints = RigidbodyConstraints.None;
                transform.parent = select.transform;
            }
        }

        // With a floor below, searching or holding becomes standing (1), with rotation frozen and
        // the player parented to the floor. Any tilt is removed while the heading (local y) is
        // kept.
        if (downhitdist > 0)
        {
            if (magboots == 2 || magboots == 3)
            {
                magboots = 1;
                rb.drag = 10;
                rb.constraints = RigidbodyConstraints.FreezeRotation;
                transform.parent = floor.transform;

                if (transform.localEulerAngles.x != 0 || transform.localEulerAngles.z != 0)
                {
                    float storeroty = transform.localEulerAngles.y;
                    transform.localRotation = Quaternion.identity;
                    transform.Rotate(0, storeroty, 0);
                }
            }
        }

        // Mouse look pitches the camera and yaws the body, scaled by the fixed time step, so the
        // turn per mouse unit does not depend on frame time. In free flight (mode 0), pitch is
        // applied as torque further down instead.
        if (inventorytype == 0 && magboots != 0)
        {
            maincamera.transform.Rotate(-y * 3 * Time.fixedDeltaTime * 30, 0, 0);
            transform.Rotate(0, z * 3 * Time.fixedDeltaTime * 30, 0);
        }
        //move player with wasd but with magboots-------------------------------------------------
        if (magboots == 1 && interact != 40 && inventorytype != 2)
        {
            // Standing walk pushes 900 times deltaTime along the body axes, so a 0.02 s frame
            // applies 18, with the forward part doubled when running. Running plays the run sound
            // and walking the walk sound.
            if (forw != 0 || right != 0)
            {
                rb.AddForce((900) * Time.deltaTime * (transform.forward * forw * (1 + jump) + transform.right * right));
                if (jump == 0)
                    audiomanager(1);
                else
                    audiomanager(0);
            }
            // A jump needs the floor more than 0.8 units down, and only pushes while it is under
            // 1.15 (1.35 on floor type 28). The jump sound plays either way.
            if (Input.GetKeyDown(KeyCode.Space) && downhitdist > 0.8f && interact != 40)
            {
                if (floortype != 28)
                {
                    if (downhitdist < 1.15f)
                        rb.AddForce(transform.up * (900) * jumpfactor);
                    audiomanager(3);
                }
                else
                {
                    if (downhitdist < 1.35f)
                        rb.AddForce(transform.up * (900) * jumpfactor);
                    audiomanager(3);
                }
            }
        } //move player ladder------------------------------------------------------
        // Ladder (standing at type 40), holding (3), or mode 4 with something ahead: 500 times
        // deltaTime of force on all three axes, plus Q/E roll torque.
        if (magboots == 1 && interact == 40 ||
        magboots == 3 || magboots == 4 && interact > 0)
        {
            if (inventorytype != 2)
            {
                if (forw != 0 || right != 0 || up != 0)
                {
                    rb.AddForce(500 * Time.deltaTime * (transform.forward * forw + transform.right * right + transform.up * up));
                }
                if (roll != 0)
                    rb.AddTorque(transform.forward * roll * Time.deltaTime * 30);
            }
        }

        //move player no mag + gravity-----------------------------
        if (magboots == 0 && inventorytype != 2)
        {
            // Free flight uses a weaker thrust of 100 times deltaTime with the jet sound. Yaw is a
            // direct rotation, while pitch and roll are torque on the body.
            if (forw != 0 || right != 0 || up != 0)
            {
                rb.AddForce((100) * Time.deltaTime * (transform.right * right + transform.forward * forw + transform.up * up));
                audiomanager(2);
            }
            {
                if (z != 0)
                    transform.Rotate(0, z * 3 * Time.fixedDeltaTime * 30, 0);
            }
            if (roll != 0 || y != 0) //have rotation force
            {
                rb.AddTorque(transform.forward * roll * Time.deltaTime * 100 + transform.right * -y * Time.deltaTime * 300);
            }
        }
        // Keeps camera pitch within 70 degrees up or down. A local x between 220 and 290 is pushed
        // to 290, and one between 70 and 150 to 70. For example, 250 gets Rotate(40) and lands on
        // 290.
        float checkmax = maincamera.transform.localEulerAngles.x;
        if (checkmax < 290 && checkmax > 220)
            maincamera.transform.Rotate(-checkmax + 290, 0, 0);
        if (checkmax < 150 && checkmax > 70)
            maincamera.transform.Rotate(-checkmax + 70, 0, 0);

        // Adds a downward pull while standing more than 1.16 units above the floor (1.25 over the
        // listed floor types), keeping the walker on the deck.
        if (magboots == 1 && interact != 40)
        {
            if (floortype == 12 || floortype == 11 || floortype == 32 || floortype == 34 ||
            floortype > 35 && floortype < 39 || floortype == 28
            )
            {
                if (downhitdist > 1.25f)
                    rb.AddForce(transform.up * -1 * 9 * 100 * Time.deltaTime);
            }
            else
            {
                if (downhitdist > 1.16f)
                    rb.AddForce(transform.up * -1 * 9 * 100 * Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Sends this player's pose when it has changed, at most once per defaulttime seconds.
    /// Positions are rounded to hundredths before comparing, while rotations are compared as read.
    /// The message is UPPOSPL|id|x|y|z|rx|ry|rz|camera pitch, with positions to two decimals and
    /// angles to whole degrees. The host sends id 0 to all; a client sends its own id. Both use the
    /// unreliable channel.
    /// </summary>
    public void networkupdate()
    {
        //position
        float xx = Mathf.Round(transform.position.x * 100) / 100;
        float yy = Mathf.Round(transform.position.y * 100) / 100;
        float zz = Mathf.Round(transform.position.z * 100) / 100;
        if (lastx != xx || lasty != yy || lastz != zz ||
        lastrx != transform.localEulerAngles.x || lastry != transform.localEulerAngles.y ||
        lastrz != transform.localEulerAngles.z || lastrm != maincamera.transform.localEulerAngles.x)
        {

            if (timepass < 0)
            {

                lastx = xx;
                lasty = yy;
                lastz = zz;
                timepass = defaulttime;
                lastrx = transform.localEulerAngles.x;
                lastry = transform.localEulerAngles.y;
                lastrz = transform.localEulerAngles.z;
                lastrm = maincamera.transform.localEulerAngles.x;
                if (isserver)
                {
                    netscript.send("UPPOSPL|0|" + lastx.ToString("0.00")
                    + "|" + lasty.ToString("0.00")
                    + "|" + lastz.ToString("0.00")
                    + "|" + lastrx.ToString("0.")
                    + "|" + lastry.ToString("0.")
                    + "|" + lastrz.ToString("0.")
                    + "|" + lastrm.ToString("0."), "unreli", "all");
                }
                else
                {
                    netscript.send("UPPOSPL|" + conectionid + "|" + lastx.ToString("0.00")
                    + "|" + lasty.ToString("0.00")
                    + "|" + lastz.ToString("0.00")
                    + "|" + lastrx.ToString("0.")
                    + "|" + lastry.ToString("0.")
                    + "|" + lastrz.ToString("0.")
                    + "|" + lastrm.ToString("0."), "unreli");
                }
            }
        }
        // Counts down only to about -1, so after a quiet spell the next change is sent at once.
        if (timepass > -1)
            timepass -= Time.deltaTime;
    }

    /// <summary>
    /// Casts a 1.5 unit ray from the camera and decodes the hit object's name into interact and
    /// select. It toggles doors and similar parts on F, opens or closes cargo boxes, and picks the
    /// crosshair. Names carry dash-separated fields: the kind first, the part index second for
    /// SUBCOMP, the type number third for COMP, and a state word fifth.
    /// </summary>
    void interactwith()
    {

        if (Physics.Raycast(maincamera.transform.position, maincamera.transform.TransformDirection(Vector3.forward), out hit, 1.5f))
        {
            interact = 1;
            interactdistance = hit.distance;
        }
        else
        {
            interact = -1;
            interactdistance = -1;
        }

        if (interact == 1)
        {
            select = hit.transform.gameObject;
            string[] split = select.name.Split('-');
            if (split[0] == "COMP")
            {
                interact = int.Parse(split[2]);
            }
            // A SUBCOMP hit records its index and then stands for its parent COMP, whose type
            // becomes interact.
            if (split[0] == "SUBCOMP")
            {
                subcomphitindex = int.Parse(split[1]);
                select = select.transform.parent.gameObject;
                split = select.name.Split('-');
                interact = int.Parse(split[2]);
            }
            if (split[0] == "ASTEROID")
            {
                interact = -1;
            }
            if (split[0] == "ASTEROIDCOMP")
            {
                interact = -1;
                select = select.transform.parent.gameObject;
            }
        }
        // Doors (3 to 5 automatic, 11 and 12 cargo), the cannon (9) and type 30 keep their open or
        // closed state in the fifth name field. F plays the matching clip and rewrites the name,
        // so the state lives on the object itself; the doors also play a sound.
        if (interact == 3 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("autodoor1-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
                audiomanager(21);
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("autodoor1-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
                audiomanager(22);
            }
        }
        if (interact == 4 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("autodoor2-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
                audiomanager(21);
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("autodoor2-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
                audiomanager(22);
            }
        }
        if (interact == 5 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("autodoor3-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
                audiomanager(21);
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("autodoor3-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
                audiomanager(22);
            }
        }
        if (interact == 12 && Input.GetKeyDown(KeyCode.F))
        { //stash
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("cargodoor2-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
                audiomanager(21);
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("cargodoor2-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
                audiomanager(22);
            }
        }
        if (interact == 11 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("cargodoor1-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
                audiomanager(21);
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("cargodoor1-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
                audiomanager(22);
            }
        }
        if (interact == 9 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("cannon-extend");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Play("cannon-retract");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
            }
        }
        if (interact == 30 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.GetComponent<Animation>().Play("heal-move");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "open");
            }
            else if (thestate[4] == "open")
            {
                select.GetComponent<Animation>().Stop("heal-move");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "closed");
            }
        }
        // The fighter's state word combines the door (dcl closed, dop open) and the wings (won,
        // woff). A plain "closed" is first rewritten as "dcl.woff", and the same press carries on
        // through the chain. Parts 1 and 2 operate the door, parts 3 to 5 the wings. For example,
        // "dcl.won" hit on part 4 plays fighter-wingoff and becomes "dcl.woff".
        if (interact == 29 && Input.GetKeyDown(KeyCode.F))
        {
            string[] thestate = select.name.Split('-');
            if (thestate[4] == "closed")
            {
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dcl.woff");
                thestate[4] = "dcl.woff";
            }
            if (thestate[4] == "dcl.won" && (subcomphitindex == 1 || subcomphitindex == 2))
            {
                select.GetComponent<Animation>().Play("fighter-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dop.won");
            }
            else if (thestate[4] == "dcl.woff" && (subcomphitindex == 1 || subcomphitindex == 2))
            {
                select.GetComponent<Animation>().Play("fighter-open");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dop.woff");
            }
            else if (thestate[4] == "dop.won" && (subcomphitindex == 1 || subcomphitindex == 2))
            {
                select.GetComponent<Animation>().Play("fighter-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dcl.won");
            }
            else if (thestate[4] == "dop.woff" && (subcomphitindex == 1 || subcomphitindex == 2))
            {
                select.GetComponent<Animation>().Play("fighter-close");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dcl.woff");
            }
            else if (thestate[4] == "dop.won" && (subcomphitindex == 3 || subcomphitindex == 4 || subcomphitindex == 5))
            {
                select.GetComponent<Animation>().Play("fighter-wingoff");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dop.woff");
            }
            else if (thestate[4] == "dcl.won" && (subcomphitindex == 3 || subcomphitindex == 4 || subcomphitindex == 5))
            {
                select.GetComponent<Animation>().Play("fighter-wingoff");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dcl.woff");
            }
            else if (thestate[4] == "dcl.woff" && (subcomphitindex == 3 || subcomphitindex == 4 || subcomphitindex == 5))
            {
                select.GetComponent<Animation>().Play("fighter-wingon");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dcl.won");
            }
            else if (thestate[4] == "dop.woff" && (subcomphitindex == 3 || subcomphitindex == 4 || subcomphitindex == 5))
            {
                select.GetComponent<Animation>().Play("fighter-wingon");
                select.name = string.Format("{0}-{1}-{2}-{3}-{4}", thestate[0], thestate[1], thestate[2], thestate[3], "dop.won");
            }
        }

        // Opening a cargo box copies its 36 slots into row 3 and parents the player to the box.
        // From then on, setinvtextures keeps the box in step with every change.
        if (interact == 10 && inventorytype == 0 && Input.GetKeyDown(KeyCode.F) && wait <= 0)
        {
            if (buildstate == true)
                keycontrol("buildof");

            inventorytype = 2;
            wait = 0.1f;
            mouselockfunc(0);
            cancargo.SetActive(true);
            canbackpack.SetActive(true);
            cargoscript = select.GetComponent<CARGO_Control>();
            for (int i = 1; i <= 36; i++)
            {
                inventory[3, i] = cargoscript.cargoinventory[i];
                inventorysize[3, i] = cargoscript.cargoinvsize[i];
            }
            lastparent = transform.parent;
            transform.parent = select.transform;
            invselected = 2;
            cargoselect = 1;
            setinvtextures();
            audiomanager(19);

        }
        if (inventorytype == 2)
        {
            if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.Tab))
            {
                // wait stops the opening F from closing the box in the same frame. inventorytype
                // is set to 0 before setinvtextures runs, so the emptied row 3 is not written back
                // into the box.
                if (wait <= 0)
                {
                    wait = 0.1f;
                    for (int i = 1; i <= 36; i++)
                    {
                        inventory[3, i] = 0;
                        inventorysize[3, i] = 0;
                    }
                    inventorytype = 0;
                    mouselockfunc(1);
                    cargoscript = null;
                    transform.parent = lastparent;
                    if (cinvtype != 2)
                        slotselector("reset");
                    cancargo.SetActive(false);
                    canbackpack.SetActive(false);
                    invselected = 1;
                    setinvtextures();
                    audiomanager(20);
                }
            }
        }
        //crosshairs
        defcross = 1;
        // Crosshair by type: these interactive parts use 2; consoles 15 to 25 and 44 use 3; the
        // seat (14) uses 4; the ladder (40) uses 5; anything else keeps 1.
        if (interact == 2 || interact == 3 || interact == 4 ||
        interact == 5 || interact == 8 || interact == 9 || interact == 10 ||
        interact == 11 || interact == 12 || interact == 13 || interact == 26 ||
        interact == 28 || interact == 29 || interact == 30 ||
        interact == 31 || interact == 43 || interact == 46 || interact == 52 ||
        interact == 53 || interact == 54)
        {
            defcross = 2;
        }
        if (interact == 15 || interact == 16 || interact == 17 || interact == 18 ||
        interact == 19 || interact == 20 || interact == 21 || interact == 22 ||
        interact == 23 || interact == 24 || interact == 25 || interact == 44)
        {
            defcross = 3;
        }
        if (interact == 14)
        {
            defcross = 4;
        }
        if (interact == 40)
        {
            defcross = 5;
        }
    }
    /// <summary>
    /// With 1, creates the translucent preview block under the ship, slightly larger than a block,
    /// at the rounded local position of placehere, and checks and tints its cell. With 0, destroys
    /// it.
    /// </summary>
    void spawnplace(int yes)
    {
        if (yes == 1)
        {
            place = Instantiate(placeprefab, ship.transform.position, Quaternion.identity);
            place.transform.parent = ship.transform;
            place.transform.rotation = ship.transform.rotation;
            place.transform.localScale += new Vector3(0.1f, 0.1f, 0.1f);
            placex = (int)Mathf.Round(placehere.transform.localPosition.x);
            placey = (int)Mathf.Round(placehere.transform.localPosition.y);
            placez = (int)Mathf.Round(placehere.transform.localPosition.z);
            place.transform.position = new Vector3(placex, placey, placez);
            place.GetComponent<MeshRenderer>().material = placemat;
            foundindex = shipctrl.checkplace(placex, placey, placez, -7);
            changecolor();
        }
        else
        {
            Destroy(place);
        }
    }

    /// <summary>
    /// Each frame in build mode, when placehere reaches another whole-unit world position, the
    /// preview snaps there and is then rounded to whole units in the ship's own frame. Those local
    /// coordinates are checked again. For example, placehere at (3.4, 1.6, -2.2) puts the preview
    /// at (3, 2, -2) before the local rounding.
    /// </summary>
    void placemaintainposandrot()
    {
        if (buildstate == true)
        {
            if (Mathf.Round(placehere.transform.position.x) != Mathf.Round(place.transform.position.x) ||
            Mathf.Round(placehere.transform.position.y) != Mathf.Round(place.transform.position.y) ||
            Mathf.Round(placehere.transform.position.z) != Mathf.Round(place.transform.position.z)
            )
            {
                placex = (int)Mathf.Round(placehere.transform.position.x);
                placey = (int)Mathf.Round(placehere.transform.position.y);
                placez = (int)Mathf.Round(placehere.transform.position.z);
                place.transform.position = new Vector3(placex, placey, placez);
                place.transform.localPosition = new Vector3(
                Mathf.Round(place.transform.localPosition.x),
                Mathf.Round(place.transform.localPosition.y),
                Mathf.Round(place.transform.localPosition.z)
                );
                placex = (int)Mathf.Round(place.transform.localPosition.x);
                placey = (int)Mathf.Round(place.transform.localPosition.y);
                placez = (int)Mathf.Round(place.transform.localPosition.z);
                foundindex = shipctrl.checkplace(placex, placey, placez, -7);
                changecolor();
            }
        }
    }
    /// <summary>
    /// Tints the half-transparent preview by foundindex: green for -2, blue for -1 (buildable), and
    /// red for an existing block.
    /// </summary>
    void changecolor()
    {

        if (foundindex == -2)
            place.GetComponent<MeshRenderer>().material.color = new Color(0, 255, 0, 0.5f);
        if (foundindex >= 0)
            place.GetComponent<MeshRenderer>().material.color = new Color(255, 0, 0, 0.5f);
        if (foundindex == -1)
            place.GetComponent<MeshRenderer>().material.color = new Color(0, 0, 255, 0.5f);

    }
    /// <summary>
    /// Finds the ship 5 units ahead of the camera. With 1, it climbs from a SUBCOMP or COMP to its
    /// parent and returns true only for a SHIP- object, storing it in ship and shipctrl. With 0, it
    /// clears both and returns true. Callers that need the ship only briefly pair the two calls.
    /// </summary>
    bool accesship(int i)
    {
        GameObject checkship = null;
        RaycastHit checkhit;
        if (Physics.Raycast(maincamera.transform.position, maincamera.transform.TransformDirection(Vector3.forward), out checkhit, 5f))
        {
            checkship = checkhit.collider.gameObject;
        }
        if (i == 0)
        {
            ship = null;
            shipctrl = null;
            return true;
        }
        else if (i == 1 && checkship == null)
        {
            return false;
        }
        else if (i == 1)
        {
            if (checkship.name.StartsWith("SUBCOMP-"))
            {
                checkship = checkship.transform.parent.gameObject;
            }
            if (checkship.name.StartsWith("COMP-"))
            {
                checkship = checkship.transform.parent.gameObject;
            }
            if (checkship.name.StartsWith("SHIP-"))
            {
                ship = checkship;
                shipctrl = ship.GetComponent<SHIP_ShipCreate>();
                return true;
            }
            else
                return false;
        }
        return false;
    }
    /// <summary>
    /// 1 raises ambient light to 1.8 while seated, and 2 restores defaultlighting. 3 and 4 change
    /// defaultlighting itself to 1.8 or 0.3 and apply it.
    /// </summary>
    public void changelighting(int type)
    {
        if (type == 1)
        {
            RenderSettings.ambientIntensity = 1.8f;
        }
        if (type == 2)
        {
            RenderSettings.ambientIntensity = defaultlighting;
        }
        if (type == 3)
        {
            defaultlighting = 1.8f;
            RenderSettings.ambientIntensity = 1.8f;
        }
        if (type == 4)
        {
            defaultlighting = 0.3f;
            RenderSettings.ambientIntensity = 0.3f;
        }
    }

    /// <summary>
    /// Copies every saved setting from the network object and mirrors it into the option controls.
    /// The exit button reads SAVE &amp; EXIT on the host and DISCONNECT on a client.
    /// </summary>
    public void getsettingsstats()
    {
        if (netscript.isserver)
        {
            buttontext.text = "SAVE & EXIT";
        }
        else
        {
            buttontext.text = "DISCONNECT";
        }
        shadres = netscript.shadres;
        antiali = netscript.antiali;
        textqual = netscript.textqual;
        camangle = netscript.camangle;
        vsync = netscript.vsync;
        restype = netscript.restype;
        volsfx = netscript.volsfx;
        volmusic = netscript.volmusic;
        volvoice = netscript.volvoice;
        fullsc = netscript.fullsc;
        alignation = netscript.alignation;
        togcenter.isOn = alignation;
        togfullsc.isOn = fullsc;
        slidaud1.value = volsfx;
        texaud1.text = volsfx.ToString();
        slidaud2.value = volmusic;
        texaud2.text = volmusic.ToString();
        slidaud3.value = volvoice;
        texaud3.text = volvoice.ToString();
        slidcamangle.value = camangle;
        texcamangle.text = camangle.ToString();
        dropdvsync.value = vsync;
        dropdtextq.value = textqual;
        dropdantiali.value = antiali;
        dropdshadres.value = shadres;
        maincamera.GetComponent<Camera>().fieldOfView = camangle;
    }
    /// <summary>
    /// Keeps modes of at least 1200 by 670, then removes runs of repeated sizes, which appear when
    /// Screen.resolutions lists one size at several refresh rates. Only duplicates next to each
    /// other are merged.
    /// </summary>
    public void feedresdrop()
    {
        ress = Screen.resolutions;
        resindex = 0;
        for (int i = 0; i < ress.Length; i++)
        {
            if (ress[i].height >= 670 && ress[i].width >= 1200)
            {
                resolutions[resindex, 1] = ress[i].width;
                resolutions[resindex, 2] = ress[i].height;
                resindex++;
            }
        }
        // At the start of a run, x ends on the run's last entry, and the rows from there shift
        // down by x - i. For example, with [A, A, A, B] and resindex 4, x is 2, rows 0 and 1
        // become A and B, and resindex becomes 2.
        for (int i = 0; i < resindex - 1; i++)
        {
            if (resolutions[i, 1] == resolutions[i + 1, 1] && resolutions[i, 2] == resolutions[i + 1, 2])
            {
                int x = i;
                for (; x < resindex - 1; x++)
                {
                    if (resolutions[x, 1] != resolutions[x + 1, 1] || resolutions[x, 2] != resolutions[x + 1, 2])
                        break;
                }
                for (int y = i; y < (resindex - x + i); y++)
                {
                    resolutions[y, 1] = resolutions[y + x - i, 1];
                    resolutions[y, 2] = resolutions[y + x - i, 2];
                }
                resindex = resindex - x + i;// remove duplicates and reduce the arraylenght
            }
        }
        dropdres.options.Clear();
        for (int i = 0; i < resindex; i++)
        {
            dropdres.options.Add(new UnityEngine.UI.Dropdown.OptionData()
            {
                text = string.Format("{0}x{1}", resolutions[i, 1].ToString(), resolutions[i, 2].ToString())
            });
        }
        // restype indexes the filtered list, so it has to be below resindex.
        dropdres.value = restype;
        dropdres.captionText.text = string.Format("{0}x{1}", resolutions[restype, 1].ToString(), resolutions[restype, 2].ToString());
    }

    /// <summary>
    /// Each setter stores its value and hands the full set to the network object, which applies it.
    /// </summary>
    public void setres(int _restype)
    {
        restype = _restype;
        netscript.setres(restype, fullsc, alignation);
    }
    public void setalignament(bool _alignation)
    {
        alignation = _alignation;
        netscript.setres(restype, fullsc, alignation);
    }
    /// <summary>
    /// Switching fullscreen also moves the console crosshair offset to match.
    /// </summary>
    public void setfullsc(bool _fullsc)
    {
        fullsc = _fullsc;
        netscript.setres(restype, fullsc, alignation);
        if (fullsc == true)
            consolecroshairposy = 6;
        else
            consolecroshairposy = -5;
    }

    /// <summary>
    /// Slider values arrive as floats and are truncated to whole percent before display and
    /// storage.
    /// </summary>
    public void setvolsfx(float _volsfx)
    {
        volsfx = (int)_volsfx;
        texaud1.text = volsfx.ToString();
        netscript.setvolume(volsfx, volmusic, volvoice);
    }
    public void setvolmusic(float _volmusic)
    {
        volmusic = (int)_volmusic;
        texaud2.text = volmusic.ToString();
        netscript.setvolume(volsfx, volmusic, volvoice);
    }
    public void setvolvoice(float _volvoice)
    {
        volvoice = (int)_volvoice;
        texaud3.text = volvoice.ToString();
        netscript.setvolume(volsfx, volmusic, volvoice);
    }


    public void setvsync(int _vsync)
    {
        vsync = _vsync;
        netscript.setvsync(vsync);
    }
    /// <summary>
    /// The new angle is applied to the camera at once, as well as stored.
    /// </summary>
    public void setcamangle(float _camangle)
    {
        camangle = (int)_camangle;
        texcamangle.text = camangle.ToString();
        netscript.setcamangle(camangle);
        maincamera.GetComponent<Camera>().fieldOfView = camangle;
    }
    public void settexqual(int _textqual)
    {
        textqual = _textqual;
        netscript.settexqual(textqual);
    }
    public void setantiali(int _antiali)
    {
        antiali = _antiali;
        netscript.setantiali(antiali);
    }
    public void setshadres(int _shadres)
    {
        shadres = _shadres;
        netscript.setshadres(shadres);
    }
    //---------------
    void playerstatusbars()
    {
        // Health of 0 ends the game. Food loses 1 per 1.38 s, so 2600 lasts about 60 minutes;
        // water loses 1 per 240 s, so 10 lasts 40 minutes; sleep gains 1 per 36 s, reaching 100 in
        // 60 minutes. Overshooting a bound is clamped on the next frame. While a bar sits at its
        // bound it drains 5 health a second: 20 s from 100 with one bar out, 10 s with two.
        if (playerhealth == 0)
        {
            notificationupdate("GAME OVER");
            if (netscript.isserver == true)
                netscript.StopServer();
            else
                netscript.StopClient();
        }
        // The return comes after the game-over check, so health 0 still ends the game in godmode,
        // as /kill relies on.
        if (godmode == true)
            return;

        if (playerfood > 0)
            playerfood = playerfood - Time.deltaTime / 1.38f;
        else if (playerfood == 0)
        {
            if (playerhealth > 0)
                playerhealth = playerhealth - Time.deltaTime * 5;
            else
                playerhealth = 0;
        }
        else
            playerfood = 0;

        if (playerwater > 0)
            playerwater = playerwater - Time.deltaTime / 240;
        else if (playerwater == 0)
        {
            if (playerhealth > 0)
                playerhealth = playerhealth - Time.deltaTime * 5;
            else
                playerhealth = 0;
        }
        else
            playerwater = 0;

        if (playersleep < 100)
            playersleep = playersleep + Time.deltaTime / 36;
        else if (playersleep == 100)
        {
            if (playerhealth > 0)
                playerhealth = playerhealth - Time.deltaTime * 5;
            else
                playerhealth = 0;
        }
        else
            playersleep = 100;
    }
    /// <summary>
    /// Called with the field's text as it changes. '|' separates fields in network messages, so
    /// each one becomes '/'. The line is also cut to 32 characters, and the field is rewritten only
    /// when something changed.
    /// </summary>
    public void updtexting(string text)
    {
        foreach (char c in text)
        {
            if (c == '|')
            {
                text = text.Replace(c.ToString(), "/");
                textfield.text = text;
            }
        }
        if (text.Length > 32)
        {
            text = text.Substring(0, 32);
            textfield.text = text;
        }

        textingstring = text;
    }
    /// <summary>
    /// Text without a leading '/' goes out as a public chat message PUBPCHA|name|text and is also
    /// shown locally. Commands take their arguments after spaces.
    /// </summary>
    public void decodetext()
    {
        // The second word is the target for /spawnship, /pm, /kick and /ban. Commands match by
        // prefix in the order below, so "/killall" runs /kill.
        string[] words = textingstring.Split(' ');
        string target = string.Empty;
        if (words.Length > 1)
            target = words[1];
        if (textingstring.StartsWith("/") == false)
        {
            // The host sends to every client, a client to the host, which passes it on.
            if (isserver)
                netscript.send("PUBPCHA|" + netscript.playername + "|" + textingstring, "reli", string.Empty);
            else
                netscript.send("PUBPCHA|" + netscript.playername + "|" + textingstring, "reli");
            notificationupdate(netscript.playername + ": " + textingstring);
        }
        else if (textingstring.StartsWith("/spawnship"))
        {
            // A ship from the design Ships/NAME, 20 units ahead.
            string file = Application.dataPath + "/Ships/" + target;
            if (target == string.Empty || System.IO.File.Exists(file) == false)
                notificationupdate("No ship design " + target + " in Ships/.");
            else
            {
                // A free name is found by numbering: if SHIP-a exists, the new ship is SHIP-a(1),
                // then SHIP-a(2).
                string shipname = "SHIP-" + target;
                for (int nr = 1; GameObject.Find(shipname) != null; nr++)
                    shipname = "SHIP-" + target + "(" + nr + ")";
                gamectrl.spawnship(shipname, file, transform.position + maincamera.transform.forward * 20, Quaternion.identity);
                notificationupdate("Spawned " + shipname);
            }
        }
        else if (textingstring.StartsWith("/pm"))
        {
            // PRIPCHA|from|text|to goes through the host, which passes it to the player named last.
            if (words.Length < 3)
                notificationupdate("Use: /pm NAME TEXT");
            else
            {
                // The message is every word after the name, joined with single spaces.
                string text = string.Join(" ", words, 2, words.Length - 2);
                string pm = "PRIPCHA|" + netscript.playername + "|" + text + "|" + target;
                notificationupdate("(Private to " + target + ")" + text);
                // The host has no host to send to, so it hands the message to its own server
                // decoder as if it came from connection 0.
                if (isserver)
                    netscript.decodemessageserver(pm, 0);
                else
                    netscript.send(pm, "reli");
            }
        }
        else if (textingstring.StartsWith("/maxstats"))
        {
            // Same caps that useitem enforces.
            playerhealth = 100;
            playerfood = 2600;
            playerwater = 10;
            playersleep = 0;
            playertoilet = 0;
        }
        else if (textingstring.StartsWith("/destroyships"))
        {
            // The player leaves any seat, box or ship first, so it is not removed with it.
            keycontrol("invof");
            keycontrol("buildof");
            if (isdriveing == 1)
                startdriveing("exit");
            transform.parent = listplayers.transform;
            interact = -1;
            select = null;
            // Hidden at once, so that this frame's boots do not take hold of a ship again.
            foreach (SHIP_ShipCreate s in FindObjectsOfType<SHIP_ShipCreate>())
            {
                s.gameObject.SetActive(false);
                Destroy(s.gameObject);
            }
            notificationupdate("Ships destroyed.");
        }
        else if (textingstring.StartsWith("/kick"))
        {
            if (isserver == false)
                notificationupdate("Only the host can kick.");
            else if (netscript.kick(target, false) == false)
                notificationupdate("No player named " + target + ".");
        }
        else if (textingstring.StartsWith("/giveitem"))
        {
            // In stacks of at most maxstacksize, backpack first, then belt, matching stacks first, as
            // dragend returns a dragged stack. The first stack that finds no room ends it, with
            // dragend's notice.
            int item;
            // For example, 12 of item 3, which stacks to 5, makes three dragend calls carrying 5,
            // 5 and 2. A notice from dragend moves notifindex away from noted, which ends the
            // loop.
            int count;
            if (words.Length < 3 || int.TryParse(words[1], out item) == false || int.TryParse(words[2], out count) == false ||
            item < 1 || item > 16 || count < 1)
                notificationupdate("Use: /giveitem ID(1-16) COUNT");
            else
            {
                if (isdragging == true)
                    dragend();
                for (int noted = notifindex; count > 0 && notifindex == noted; count -= maxstacksize[item])
                {
                    dragitem = item;
                    dragitemsize = System.Math.Min(count, maxstacksize[item]);
                    dragend();
                }
            }
        }
        else if (textingstring.StartsWith("/kill"))
        {
            // playerstatusbars sees health 0 on the next frame and ends the game.
            playerhealth = 0;
        }
        else if (textingstring.StartsWith("/godmode"))
        {
            // Toggles the flag that playerstatusbars checks before any stat changes.
            godmode = !godmode;
            notificationupdate("Godmode: " + godmode.ToString());
        }
        else if (textingstring.StartsWith("/ban"))
        {
            // The notice is shown whenever kick returns false.
            if (isserver == false)
                notificationupdate("Only the host can ban.");
            else if (netscript.kick(target, true) == false)
                notificationupdate("No player named " + target + " online; the name is banned.");
        }
        else
            notificationupdate("Unknown command " + words[0]);
    }
    /// <summary>
    /// Appends at the next index. Reaching 98 moves the four entries before it to 1 to 4 and
    /// restarts at 5, where the new notice is written, so the newest five survive. For example, at
    /// 97 a new notice puts 94 to 97 into 1 to 4 and itself into 5, and OnGUI then shows those
    /// five.
    /// </summary>
    public void notificationupdate(string notif)
    {
        notifindex += 1;
        if (notifindex >= 98 || notifindex <= 1)
        {
            notifindex = 5;
            notifications[5] = notifications[98];
            notifications[4] = notifications[97];
            notifications[3] = notifications[96];
            notifications[2] = notifications[95];
            notifications[1] = notifications[94];
        }
        notifications[notifindex] = notif;
    }
    /// <summary>
    /// Redraws every visible slot from inventory and inventorysize. It is also where row 3 is
    /// written into the open cargo box, so it must follow any change to a cargo slot.
    /// </summary>
    public void setinvtextures()
    {
        // The backpack canvas is switched on while its slots are written and off again when no
        // panel is open.
        canbackpack.SetActive(true);


        for (int i = 1; i <= 25; i++)
        {

            // items is indexed by item id, with items[0] as the empty picture; a count of 0 shows
            // no number.
            slotimage[1, i].GetComponent<Image>().sprite = items[inventory[1, i]];
            if (inventorysize[1, i] > 0)
                slottext[1, i].GetComponent<Text>().text = inventorysize[1, i].ToString();
            else
                slottext[1, i].GetComponent<Text>().text = string.Empty;
        }
        if (inventorytype == 0)
            canbackpack.SetActive(false);

        for (int i = 1; i <= 6; i++)
        {
            slotimage[2, i].GetComponent<Image>().sprite = items[inventory[2, i]];
            if (inventorysize[2, i] > 0)
                slottext[2, i].GetComponent<Text>().text = inventorysize[2, i].ToString();
            else
                slottext[2, i].GetComponent<Text>().text = string.Empty;
        }

        if (inventorytype == 2)
        {

            for (int i = 1; i <= 36; i++)
            {
                slotimage[3, i].GetComponent<Image>().sprite = items[inventory[3, i]];
                if (inventorysize[3, i] > 0)
                    slottext[3, i].GetComponent<Text>().text = inventorysize[3, i].ToString();
                else
                    slottext[3, i].GetComponent<Text>().text = string.Empty;
            }
        }
        if (inventorytype == 2)
        {
            for (int i = 1; i <= 36; i++)
            {
                cargoscript.cargoinventory[i] = inventory[3, i];
                cargoscript.cargoinvsize[i] = inventorysize[3, i];
            }
        }


        // The drag icon follows the same rule, so with nothing carried it shows items[0] and no
        // count.
        dragimage.GetComponent<Image>().sprite = items[dragitem];
        if (dragitemsize != 0)
            dragtext.GetComponent<Text>().text = dragitemsize.ToString();
        else
            dragtext.GetComponent<Text>().text = string.Empty;
    }
    /// <summary>
    /// Each slot reports row times 100 plus slot. For example, 203 is belt slot 3 and 117 is
    /// backpack slot 17.
    /// </summary>
    public void onenter(int index)
    {
        cinvslot = index % 100;
        cinvtype = index / 100;
        haschangedslot = true;
        slotselector("hoverstart");
    }
    public void onexit(int index)
    {
        cinvslot = 0;
        cinvtype = 0;
        haschangedslot = true;
        slotselector("hoverend");
    }
    /// <summary>
    /// Three passes over one row: merge, order by id, then largest stack first within each id. Any
    /// carried stack is put away first.
    /// </summary>
    public void sort(int type)
    {
        if (isdragging == true)
            dragend();

        // Merge pass: from the last slot down, each stack tops up earlier stacks of the same item.
        // For example, with a cap of 5, slots holding 4 and 3 end as 5 and 2.
        for (int x = inventory[type, 0]; x > 0; x--)
        {
            for (int y = 1; y < x; y++)
            {
                if (inventory[type, x] == inventory[type, y] && inventorysize[type, y] < maxstacksize[inventory[type, y]] && inventory[type, x] > 0)
                {
                    inventorysize[type, y] = inventorysize[type, y] + inventorysize[type, x];
                    inventorysize[type, x] = 0;
                    if (inventorysize[type, y] > maxstacksize[inventory[type, y]])
                    {
                        inventorysize[type, x] = inventorysize[type, y] - maxstacksize[inventory[type, x]];
                        inventorysize[type, y] = maxstacksize[inventory[type, y]];
                    }
                    if (inventorysize[type, x] == 0)
                        inventory[type, x] = 0;
                }
            }
        }
        // Selection by id: each slot takes the smallest non-empty id after it. An empty slot
        // counts as 20, above every id, so empties end up last.
        for (int x = 1; x <= inventory[type, 0]; x++)
        {
            int y = 20; //max item id
            int z = 0;
            if (inventory[type, x] != 0)
            {
                y = inventory[type, x];
            }
            for (int l = x + 1; l <= inventory[type, 0]; l++)
            {
                if (inventory[type, l] < y && inventory[type, l] != 0)
                {
                    y = inventory[type, l]; z = l;
                }
            }
            if (z != 0)
            {
                int temp = inventory[type, x];
                inventory[type, x] = inventory[type, z];
                inventory[type, z] = temp;
                temp = inventorysize[type, x];
                inventorysize[type, x] = inventorysize[type, z];
                inventorysize[type, z] = temp;
            }
        }
        // Within a run of one id, each slot takes the largest stack in the rest of the run, giving
        // descending sizes.
        for (int x = 1; x <= inventory[type, 0]; x++)
        {
            int y = inventorysize[type, x];
            int z = 0;

            for (int l = x + 1; l <= inventory[type, 0]; l++)
            {
                if (inventory[type, l] != inventory[type, x])
                    break;
                if (inventorysize[type, l] > y)
                {
                    z = l; y = inventorysize[type, l];
                }
            }
            if (z != 0)
            {
                int temp = inventory[type, x];
                inventory[type, x] = inventory[type, z];
                inventory[type, z] = temp;
                temp = inventorysize[type, x];
                inventorysize[type, x] = inventorysize[type, z];
                inventorysize[type, z] = temp;
            }
        }
        setinvtextures();
    }
    /// <summary>
    /// Moves every backpack stack into the open box, first topping up matching stacks to the box's
    /// cargomaxsize, then filling empty slots; what fits nowhere stays. For example, with a cap of
    /// 10, a box stack of 8 and a backpack stack of 5, the box reaches 10 and the backpack keeps 3,
    /// which then goes to an empty box slot.
    /// </summary>
    public void putall()
    {
        if (isdragging == true)
            dragend();

        for (int i = 1; i <= 25; i++)
        {
            if (inventory[1, i] > 0)
            {
                for (int j = 1; j <= 36; j++)
                {
                    if (inventorysize[1, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[3, j] == inventory[1, i])
                        {
                            if (inventorysize[3, j] + inventorysize[1, i] <= cargoscript.cargomaxsize[inventory[3, j]])
                            {
                                inventorysize[3, j] = inventorysize[3, j] + inventorysize[1, i];
                                inventory[1, i] = 0;
                                inventorysize[1, i] = 0;
                            }
                            else
                            {
                                inventorysize[3, j] = inventorysize[3, j] + inventorysize[1, i];
                                inventorysize[1, i] = inventorysize[3, j] - cargoscript.cargomaxsize[inventory[3, j]];
                                inventorysize[3, j] = cargoscript.cargomaxsize[inventory[3, j]];
                            }
                        }
                    }
                }
                for (int x = 1; x <= 36; x++)
                {

                    if (inventorysize[1, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[3, x] == 0 && inventorysize[1, i] <= cargoscript.cargomaxsize[inventory[1, i]])
                        {
                            inventory[3, x] = inventory[1, i];
                            inventory[1, i] = 0;
                            inventorysize[3, x] = inventorysize[1, i];
                            inventorysize[1, i] = 0;
                        }
                        else if (inventory[3, x] == 0 && inventorysize[1, i] > cargoscript.cargomaxsize[inventory[1, i]])
                        { inventory[3, x] = inventory[1, i]; inventorysize[3, x] = cargoscript.cargomaxsize[inventory[1, i]]; inventorysize[1, i] = inventorysize[1, i] - cargoscript.cargomaxsize[inventory[1, i]]; }
                    }
                }
            }
        }
        setinvtextures();
    }
    /// <summary>
    /// Moves every box stack to the player using maxstacksize: matching backpack stacks, empty
    /// backpack slots, matching belt stacks, then empty belt slots.
    /// </summary>
    public void takeall()
    {
        if (isdragging == true)
            dragend();

        for (int i = 1; i <= 36; i++)
        {
            if (inventory[3, i] > 0)
            {
                for (int j = 1; j <= 25; j++)
                {

                    if (inventorysize[3, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[1, j] == inventory[3, i])
                        {
                            if (inventorysize[1, j] + inventorysize[3, i] <= maxstacksize[inventory[1, j]])
                            {
                                inventorysize[1, j] = inventorysize[1, j] + inventorysize[3, i];
                                inventorysize[3, i] = 0;
                                inventory[3, i] = 0;
                            }
                            else
                            {
                                inventorysize[1, j] = inventorysize[1, j] + inventorysize[3, i];
                                inventorysize[3, i] = inventorysize[1, j] - maxstacksize[inventory[1, j]];
                                inventorysize[1, j] = maxstacksize[inventory[1, j]];
                            }
                        }
                    }
                }
                for (int j = 1; j <= 25; j++)
                {

                    if (inventorysize[3, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[1, j] == 0 && inventorysize[3, i] <= maxstacksize[inventory[3, i]])
                        {
                            inventory[1, j] = inventory[3, i];
                            inventory[3, i] = 0;
                            inventorysize[1, j] = inventorysize[3, i];
                            inventorysize[3, i] = 0;
                        }
                        else if (inventory[1, j] == 0 && inventorysize[3, i] > maxstacksize[inventory[3, i]])
                        { inventory[1, j] = inventory[3, i]; inventorysize[1, j] = maxstacksize[inventory[3, i]]; inventorysize[3, i] = inventorysize[3, i] - maxstacksize[inventory[3, i]]; }
                    }
                }
                // The belt is tried only with what is left after the backpack is full.
                for (int j = 1; j <= 6; j++)
                {

                    if (inventorysize[3, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[2, j] == inventory[3, i])
                        {
                            if (inventorysize[2, j] + inventorysize[3, i] <= maxstacksize[inventory[2, j]])
                            {
                                inventorysize[2, j] = inventorysize[2, j] + inventorysize[3, i];
                                inventory[3, i] = 0;
                                inventorysize[3, i] = 0;
                            }
                            else
                            {
                                inventorysize[2, j] = inventorysize[2, j] + inventorysize[3, i];
                                inventorysize[3, i] = inventorysize[2, j] - maxstacksize[inventory[2, j]];
                                inventorysize[2, j] = maxstacksize[inventory[2, j]];
                            }
                        }
                    }
                }
                for (int j = 1; j <= 6; j++)
                {
                    if (inventorysize[3, i] <= 0)
                        break;
                    else
                    {
                        if (inventory[2, j] == 0 && inventorysize[3, i] <= maxstacksize[inventory[3, i]])
                        {
                            inventory[2, j] = inventory[3, i];
                            inventory[3, i] = 0;
                            inventorysize[2, j] = inventorysize[3, i];
                            inventorysize[3, i] = 0;
                        }
                        else if (inventory[2, j] == 0 && inventorysize[3, i] > maxstacksize[inventory[3, i]])
                        { inventory[2, j] = inventory[3, i]; inventorysize[2, j] = maxstacksize[inventory[3, i]]; inventorysize[3, i] = inventorysize[3, i] - maxstacksize[inventory[3, i]]; }
                    }
                }
            }
        }
        setinvtextures();
    }

    /// <summary>
    /// Puts the carried stack away: matching backpack stacks, an empty backpack slot, matching belt
    /// stacks, then an empty belt slot. Anything left is discarded with a notice, which /giveitem
    /// watches for. Callers use it before actions that would otherwise lose the carried stack.
    /// </summary>
    void dragend()
    {
        for (int i = 1; i <= 25 && dragitemsize > 0; i++)
        {
            if (inventory[1, i] == dragitem)
            {
                if (inventorysize[1, i] + dragitemsize <= maxstacksize[dragitem])
                {
                    isdragging = false;
                    inventorysize[1, i] = inventorysize[1, i] + dragitemsize;
                    dragitem = 0;
                    dragitemsize = 0;
                }
                else
                {
                    isdragging = true;
                    inventorysize[1, i] = inventorysize[1, i] + dragitemsize;
                    dragitemsize = inventorysize[1, i] - maxstacksize[dragitem];
                    inventorysize[1, i] = maxstacksize[dragitem];
                }
            }
        }
        for (int i = 1; i <= 25 && dragitemsize > 0; i++)
        {
            if (inventory[1, i] == 0)
            {
                isdragging = false;
                inventory[1, i] = dragitem;
                inventorysize[1, i] = dragitemsize;
                dragitem = 0;
                dragitemsize = 0;
            }
        }
        for (int i = 1; i <= 6 && dragitemsize > 0; i++)
        {
            if (inventory[2, i] == dragitem)
            {
                if (inventorysize[2, i] + dragitemsize <= maxstacksize[dragitem])
                {
                    isdragging = false;
                    inventorysize[2, i] = inventorysize[2, i] + dragitemsize;
                    dragitem = 0;
                    dragitemsize = 0;
                }
                else
                {
                    isdragging = true;
                    inventorysize[2, i] = inventorysize[2, i] + dragitemsize;
                    dragitemsize = inventorysize[2, i] - maxstacksize[dragitem];
                    inventorysize[2, i] = maxstacksize[dragitem];
                }
            }
        }
        for (int i = 1; i <= 6 && dragitemsize > 0; i++)
        {
            if (inventory[2, i] == 0)
            {
                isdragging = false;
                inventory[2, i] = dragitem;
                inventorysize[2, i] = dragitemsize;
                dragitem = 0;
                dragitemsize = 0;
            }
        }
        if (dragitemsize > 0)
        {
            notificationupdate("i deleted the item bc there is no more space for it");
        }
        dragitemsize = 0;
        dragitem = 0;
        setinvtextures();
    }
    /// <summary>
    /// Handles mouse work on the open panels each frame: shift transfers, click-to-select, drag
    /// start, and placing or returning a carried stack.
    /// </summary>
    void InvetoryControl()
    {
        if (isdragging == true || startedtodrag == true) //update the picture to mouse comp
        {
            dragimage.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
        }
        //shortkeys sort all transfer etc 
        if (Input.GetKeyDown(KeyCode.Q) && isdragging == false && inventorytype == 2) //take all at once
        {
            takeall();
        }
        if (Input.GetKeyDown(KeyCode.E) && isdragging == false && inventorytype == 2) //put all at once
        {
            putall();
        }
        // Shift over a filled slot sends that stack to the other container through
        // shiftsendtheitems.
        if (Input.GetKey(KeyCode.LeftShift) && isdriveing == 0 &&
        gamepause == 0 && texting == false && inventorytype > 0 && cinvtype > 0 && inventory[cinvtype, cinvslot] > 0)
        {
            shiftsendtheitems();
        }
        else
        if (Input.GetKey(KeyCode.LeftShift) == false && isdriveing == 0 && gamepause == 0 && texting == false && inventorytype > 0)
        {
            if (isdragging == false)
            {
                //if i have an object on cursor
                if (cinvtype > 0 && inventory[cinvtype, cinvslot] > 0)
                {
                    // A press records the pixel. Releasing at the same pixel is a click that
                    // selects the slot; any movement first turns it into a drag of that slot.
                    if (startedtodrag == false)
                    {
                        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                        {
                            if (isdragging == false)
                            {
                                startedtodrag = true;
                                mouseposx = (int)Input.mousePosition.x;
                                mouseposy = (int)Input.mousePosition.y;
                            }
                        }
                    }
                    else if (mouseposx == (int)Input.mousePosition.x && mouseposy == (int)Input.mousePosition.y)
                    {
                        if (Input.GetMouseButtonUp(0))
                        {
                            {
                                slotselector("select");
                                startedtodrag = false;
                            }
                        }
                    }
                    else
                    {
                        startedtodrag = false;
                        starttodrag();
                        haschangedslot = false;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) ||
            Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                // While carrying: a press after the pointer has moved to another slot drops onto
                // it through editthedrag, or puts the stack away when over no slot. Any press or
                // release before leaving the starting slot puts it back, so a drag ends either by
                // releasing on the start slot or by clicking elsewhere.
                if (haschangedslot == true)
                {
                    if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                    {
                        if (cinvtype > 0)
                            editthedrag();
                        else
                            putitemback();
                    }
                }
                else
                    putitemback();
            }
        }
    }
    /// <summary>
    /// Repaints slot backs for a command: "belt-" and "belt+" move the active belt slot,
    /// "hoverstart" and "hoverend" track the pointer, and "select", "deselect" and "reset" track
    /// the clicked slot. The description panel is then refreshed.
    /// </summary>
    void slotselector(string type)
    {
        if (type.StartsWith("belt"))
        {
            slotback[2, beltselect].GetComponent<Image>().sprite = slotbelt;
        }
        if (type == "belt-")
        {
            beltselect -= 1;
            if (beltselect < 1)
                beltselect = 6;
        }
        if (type == "belt+")
        {
            beltselect += 1;
            if (beltselect > 6)
                beltselect = 1;
        }
        // The active belt slot is repainted on every call, so no branch leaves it looking
        // inactive.
        slotback[2, beltselect].GetComponent<Image>().sprite = slotbeltactive;


        // The previous hover slot gets its plain picture back, or the active-belt picture if it is
        // the active belt slot.
        if (type == "hoverend" || type == "restart" || type == "hoverstart")
        {
            if (lasthovertype > 0)
            {
                if (lasthovertype == 2)
                {
                    if (lasthoverslot == beltselect)
                        slotback[lasthovertype, lasthoverslot].GetComponent<Image>().sprite = slotbeltactive;
                    else
                        slotback[lasthovertype, lasthoverslot].GetComponent<Image>().sprite = slotbelt;
                }
                else
                    slotback[lasthovertype, lasthoverslot].GetComponent<Image>().sprite = slotinv;
            }
            lasthoverslot = 0;
            lasthovertype = 0;
        }

        // The previous selection is restored the same way before being forgotten.
        if (type == "deselect" || type == "select" || type == "reset")
        {

            if (lastselectedtype > 0)
            {
                if (lastselectedtype == 2)
                {
                    if (lastselectedslot == beltselect)
                        slotback[lastselectedtype, lastselectedslot].GetComponent<Image>().sprite = slotbeltactive;
                    else
                        slotback[lastselectedtype, lastselectedslot].GetComponent<Image>().sprite = slotbelt;
                }
                else
                    slotback[lastselectedtype, lastselectedslot].GetComponent<Image>().sprite = slotinv;
            }
            lastselectedslot = 0;
            lastselectedtype = 0;
        }

        if (type == "hoverstart")
        {

            // A hovered slot that is also selected keeps its selected look.
            if (lastselectedtype != cinvtype || lastselectedslot != cinvslot)
            {
                if (cinvtype == 2)
                {
                    if (cinvslot == beltselect)
                        slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotbeltactivehover;
                    else
                        slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotbelthover;
                }
                else
                    slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotinvhover;
            }
            lasthovertype = cinvtype;
            lasthoverslot = cinvslot;
        }
        if (type == "reset")
        {
            slotback[2, beltselect].GetComponent<Image>().sprite = slotbeltactive;
        }
        if (type == "select")
        {
            if (cinvtype == 2)
            {
                if (cinvslot == beltselect)
                    slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotbeltactiveselected;
                else
                    slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotbeltselected;
            }
            else
                slotback[cinvtype, cinvslot].GetComponent<Image>().sprite = slotinvselected;
            lastselectedslot = cinvslot;
            lastselectedtype = cinvtype;
            lasthoverslot = 0;
            lasthovertype = 0;
        }

        // Shows the selected slot's item picture and text, or the empty picture and no text when
        // nothing is selected.
        if (lastselectedtype > 0)
        { descriptionimage.GetComponent<Image>().sprite = items[inventory[lastselectedtype, lastselectedslot]];
            descriptiontext.GetComponent<Text>().text = itemdescription[inventory[lastselectedtype, lastselectedslot]];
            }
        else {
            descriptionimage.GetComponent<Image>().sprite = items[0];
            descriptiontext.GetComponent<Text>().text = string.Empty;
        }
    }
    /// <summary>
    /// Chooses the target row. With the backpack open, it moves between backpack and belt. With a
    /// box open, backpack or belt go to the box, and the box goes to the backpack, then the belt.
    /// Left click sends the whole stack and right click the larger half, so 5 sends 3 and leaves 2.
    /// Matching stacks fill before empty slots, and any remainder returns to the source slot.
    /// </summary>
    void shiftsendtheitems()
    {
        int it = 0;
        int its = 0;
        int t = cinvtype;
        int gt = 3;
        if (inventorytype == 1)
        {
            if (t == 1)
                gt = 2;
            if (t == 2)
                gt = 1;
        }
        if (inventorytype == 2)
        {
            if (t == 1)
                gt = 3;
            if (t == 2)
                gt = 3;
            if (t == 3)
                gt = 1;
        }


        // Acts only in the frame a button goes down, although it is called every frame while Shift
        // is held.
        if (Input.GetKeyDown(KeyCode.Mouse0) && !Input.GetKeyDown(KeyCode.Mouse1))
        {
            it = inventory[t, cinvslot];
            its = inventorysize[t, cinvslot];
            inventory[cinvtype, cinvslot] = 0;
            inventorysize[cinvtype, cinvslot] = 0;
        }
        else if (!Input.GetKeyDown(KeyCode.Mouse0) && Input.GetKeyDown(KeyCode.Mouse1))
        {
            it = inventory[t, cinvslot];
            its = inventorysize[t, cinvslot];
            inventorysize[cinvtype, cinvslot] = inventorysize[cinvtype, cinvslot] / 2;
            its -= inventorysize[cinvtype, cinvslot];

            if (inventorysize[cinvtype, cinvslot] == 0)
                inventory[cinvtype, cinvslot] = 0;
        }
        for (int i = 1; i <= inventory[gt, 0]; i++)
        {
            if (its <= 0)
                break;
            else
            {
                if (it == inventory[gt, i])
                {
                    if (its + inventorysize[gt, i] <= maxstacksize[it])
                    {
                        inventorysize[gt, i] += its;
                        its = 0;
                        it = 0;
                    }
                    else
                    {
                        inventorysize[gt, i] += its;
                        its = inventorysize[gt, i] - maxstacksize[it];
                        inventorysize[gt, i] = maxstacksize[it];
                    }
                }
            }
        }
        for (int i = 1; i <= inventory[gt, 0]; i++)
        {
            if (its <= 0)
                break;
            else
            {
                if (inventory[gt, i] == 0)
                {
                    inventory[gt, i] = it;
                    inventorysize[gt, i] = its;
                    it = 0;
                    its = 0;
                }
            }
        }
        // From the box, whatever the backpack could not take is tried on the belt.
        if (inventorytype == 2 && its > 0)
        {
            t = 3;
            gt = 2;
            for (int i = 1; i <= inventory[gt, 0]; i++)
            {
                if (its <= 0)
                    break;
                else
                {
                    if (it == inventory[gt, i])
                    {
                        if (its + inventorysize[gt, i] <= maxstacksize[it])
                        {
                            inventorysize[gt, i] += its;
                            its = 0;
                            it = 0;
                        }
                        else
                        {
                            inventorysize[gt, i] += its;
                            its = inventorysize[gt, i] - maxstacksize[it];
                            inventorysize[gt, i] = maxstacksize[it];
                        }
                    }
                }
            }
            for (int i = 1; i <= inventory[gt, 0]; i++)
            {
                if (its <= 0)
                    break;
                else
                {
                    if (inventory[gt, i] == 0)
                    {
                        inventory[gt, i] = it;
                        inventorysize[gt, i] = its;
                        it = 0;
                        its = 0;
                    }
                }
            }
        }
        // The unplaced remainder goes back into the source slot.
        if (its > 0)
        {
            inventory[cinvtype, cinvslot] = it;
            inventorysize[cinvtype, cinvslot] += its;
        }
        slotselector("deselect");
        setinvtextures();
    }
    /// <summary>
    /// Left button takes the whole stack, and Ctrl+left one item. Right button takes the larger
    /// half (5 carries 3 and leaves 2), and Ctrl+right all but one (5 carries 4 and leaves 1).
    /// </summary>
    void starttodrag()
    { //pick up tyhe icon and start dragging it
        if (Input.GetMouseButton(0) && Input.GetMouseButton(1) == false)
        {
            if (Input.GetKey(KeyCode.LeftControl) == true)
            {
                dragitem = inventory[cinvtype, cinvslot];
                dragitemsize = 1;
                inventorysize[cinvtype, cinvslot]--;
                if (inventorysize[cinvtype, cinvslot] == 0)
                    inventory[cinvtype, cinvslot] = 0;
            }
            else
            {
                dragitem = inventory[cinvtype, cinvslot];
                dragitemsize = inventorysize[cinvtype, cinvslot];
                inventory[cinvtype, cinvslot] = 0;
                inventorysize[cinvtype, cinvslot] = 0;
            }
        }
        if (Input.GetMouseButton(0) == false && Input.GetMouseButton(1))
        {
            if (Input.GetKey(KeyCode.LeftControl) == true)
            {
                dragitem = inventory[cinvtype, cinvslot];
                dragitemsize = inventorysize[cinvtype, cinvslot];
                inventorysize[cinvtype, cinvslot] = 0;
                inventory[cinvtype, cinvslot] = 0;
                if (dragitemsize > 1)
                {
                    dragitemsize -= 1;
                    inventorysize[cinvtype, cinvslot]++;
                    inventory[cinvtype, cinvslot] = dragitem;
                }
            }
            else
            {
                dragitem = inventory[cinvtype, cinvslot];
                dragitemsize = inventorysize[cinvtype, cinvslot] - inventorysize[cinvtype, cinvslot] / 2;
                inventorysize[cinvtype, cinvslot] /= 2;
                if (inventorysize[cinvtype, cinvslot] == 0)
                    inventory[cinvtype, cinvslot] = 0;
            }
        }
        isdragging = true;
        slotselector("deselect");
        setinvtextures();
    }

    /// <summary>
    /// If the slot holds a different item, the carried stack and the slot swap. Otherwise the
    /// button and modifiers decide how many move each way, capped by maxstacksize.
    /// </summary>
    void editthedrag()
    { //drag and drop.
        if (inventory[cinvtype, cinvslot] != dragitem && inventory[cinvtype, cinvslot] != 0)
        {
            isdragging = true;
            int itemstore = dragitem;
            dragitem = inventory[cinvtype, cinvslot];
            inventory[cinvtype, cinvslot] = itemstore;
            itemstore = dragitemsize;
            dragitemsize = inventorysize[cinvtype, cinvslot];
            inventorysize[cinvtype, cinvslot] = itemstore;
        }
        else
        {
            // Plain left drops everything and keeps the overflow: with a cap of 5, a slot of 3 and
            // 4 carried become 5 and 2. Alt+left drops the larger half of what is carried (5 drops
            // 3 and keeps 2). Ctrl+left picks the slot's stack up into the carry, up to the cap.
            if (Input.GetMouseButtonDown(0) && Input.GetMouseButtonDown(1) == false)
            {
                if (Input.GetKey(KeyCode.LeftControl) == true && Input.GetKey(KeyCode.LeftAlt) == false && inventory[cinvtype, cinvslot] == dragitem)
                {
                    dragitemsize += inventorysize[cinvtype, cinvslot];
                    inventorysize[cinvtype, cinvslot] = 0;
                    inventory[cinvtype, cinvslot] = 0;
                    if (dragitemsize > maxstacksize[dragitem])
                    {
                        inventorysize[cinvtype, cinvslot] = dragitemsize - maxstacksize[dragitem];
                        dragitemsize = maxstacksize[dragitem];
                        inventory[cinvtype, cinvslot] = dragitem;
                    }
                }
                else if (Input.GetKey(KeyCode.LeftControl) == false && Input.GetKey(KeyCode.LeftAlt) == true)
                {
                    inventory[cinvtype, cinvslot] = dragitem;
                    inventorysize[cinvtype, cinvslot] += dragitemsize - (dragitemsize / 2);
                    dragitemsize = dragitemsize / 2;
                    if (inventorysize[cinvtype, cinvslot] > maxstacksize[dragitem])
                    {
                        dragitemsize += inventorysize[cinvtype, cinvslot] - maxstacksize[dragitem];
                        inventorysize[cinvtype, cinvslot] = maxstacksize[dragitem];
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                    if (inventorysize[cinvtype, cinvslot] == 0)
                        inventory[cinvtype, cinvslot] = 0;
                }
                else if (Input.GetKey(KeyCode.LeftControl) == false && Input.GetKey(KeyCode.LeftAlt) == false)
                {
                    inventory[cinvtype, cinvslot] = dragitem;
                    inventorysize[cinvtype, cinvslot] += dragitemsize;
                    dragitemsize = 0;
                    if (inventorysize[cinvtype, cinvslot] > maxstacksize[dragitem])
                    {
                        dragitemsize += inventorysize[cinvtype, cinvslot] - maxstacksize[dragitem];
                        inventorysize[cinvtype, cinvslot] = maxstacksize[dragitem];
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                    if (inventorysize[cinvtype, cinvslot] == 0)
                        inventory[cinvtype, cinvslot] = 0;
                }
            }
            // Plain right drops one item, Ctrl+right picks one up, and Alt+right picks up the
            // larger half of the slot.
            if (Input.GetMouseButtonDown(0) == false && Input.GetMouseButtonDown(1))
            {
                if (Input.GetKey(KeyCode.LeftControl) == true && Input.GetKey(KeyCode.LeftAlt) == false && inventory[cinvtype, cinvslot] == dragitem)
                {
                    if (dragitemsize < maxstacksize[dragitem])
                    {
                        inventorysize[cinvtype, cinvslot]--;
                        dragitemsize++;
                    }
                    if (inventorysize[cinvtype, cinvslot] == 0)
                        inventory[cinvtype, cinvslot] = 0;
                }
                else if (Input.GetKey(KeyCode.LeftControl) == false && Input.GetKey(KeyCode.LeftAlt) == true && inventory[cinvtype, cinvslot] == dragitem)
                {
                    dragitemsize += inventorysize[cinvtype, cinvslot] - (inventorysize[cinvtype, cinvslot] / 2);
                    inventorysize[cinvtype, cinvslot] /= 2;
                    if (inventorysize[cinvtype, cinvslot] == 0)
                        inventory[cinvtype, cinvslot] = 0;
                    if (dragitemsize > maxstacksize[dragitem])
                    {
                        inventorysize[cinvtype, cinvslot] += dragitemsize - maxstacksize[dragitem];
                        dragitemsize = maxstacksize[dragitem];
                        inventory[cinvtype, cinvslot] = dragitem;
                    }
                }
                else if (Input.GetKey(KeyCode.LeftControl) == false && Input.GetKey(KeyCode.LeftAlt) == false)
                {
                    inventory[cinvtype, cinvslot] = dragitem;
                    if (inventorysize[cinvtype, cinvslot] < maxstacksize[dragitem])
                    {
                        inventorysize[cinvtype, cinvslot]++;
                        dragitemsize--;
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                }
            }
        }
        setinvtextures();
        // isdragging follows whether anything is still carried.
        if (dragitemsize > 0)
            isdragging = true;
        else
            isdragging = false;
    }
    /// <summary>
    /// Returns the carried stack: the hovered slot if it is empty or matching, then the backpack,
    /// the belt, and the box if one is open, each capped by maxstacksize with the overflow moving
    /// on. Whatever is left produces a notice and is passed to dropitem.
    /// </summary>
    void putitemback()
    {
        isdragging = false;

        if (inventory[cinvtype, cinvslot] == 0 || inventory[cinvtype, cinvslot] == dragitem)
        {
            if (cinvtype > 0)
            {
                inventory[cinvtype, cinvslot] = dragitem;
                inventorysize[cinvtype, cinvslot] += dragitemsize;
                dragitemsize = 0;
                if (inventorysize[cinvtype, cinvslot] > maxstacksize[dragitem])
                {
                    dragitemsize = inventorysize[cinvtype, cinvslot] - maxstacksize[dragitem];
                    inventorysize[cinvtype, cinvslot] = maxstacksize[dragitem];
                }
                if (dragitemsize == 0)
                    dragitem = 0;
            }
        }
        if (dragitemsize > 0)
        {
            for (int i = 1; i <= 25 && dragitemsize > 0; i++)
            {
                if (inventory[1, i] == 0 || inventory[1, i] == dragitem)
                {
                    inventory[1, i] = dragitem;
                    inventorysize[1, i] += dragitemsize;
                    dragitemsize = 0;
                    if (inventorysize[1, i] > maxstacksize[dragitem])
                    {
                        dragitemsize = inventorysize[1, i] - maxstacksize[dragitem];
                        inventorysize[1, i] = maxstacksize[dragitem];
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                }
            }
        }
        if (dragitemsize > 0)
        {
            for (int i = 1; i <= 6 && dragitemsize > 0; i++)
            {
                if (inventory[2, i] == 0 || inventory[2, i] == dragitem)
                {
                    inventory[2, i] = dragitem;
                    inventorysize[2, i] += dragitemsize;
                    dragitemsize = 0;
                    if (inventorysize[2, i] > maxstacksize[dragitem])
                    {
                        dragitemsize = inventorysize[2, i] - maxstacksize[dragitem];
                        inventorysize[2, i] = maxstacksize[dragitem];
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                }
            }
        }
        if (inventorytype == 2 && dragitemsize > 0)
        {
            for (int i = 1; i <= 36 && dragitemsize > 0; i++)
            {
                if (inventory[3, i] == 0 || inventory[3, i] == dragitem)
                {
                    inventory[3, i] = dragitem;
                    inventorysize[3, i] += dragitemsize;
                    dragitemsize = 0;
                    if (inventorysize[3, i] > maxstacksize[dragitem])
                    {
                        dragitemsize = inventorysize[3, i] - maxstacksize[dragitem];
                        inventorysize[3, i] = maxstacksize[dragitem];
                    }
                    if (dragitemsize == 0)
                        dragitem = 0;
                }
            }
        }

        if (dragitemsize > 0)
        {
            notificationupdate("No space, you dropped:" + dragitemsize.ToString() + " of item:" + dragitem.ToString());
            dropitem(dragitem, dragitemsize);
            dragitemsize = 0;
            dragitem = 0;
        }
        setinvtextures();
    }
    /// <summary>
    /// Empties the last selected slot when it holds an item, deselecting it first and redrawing.
    /// </summary>
    public void dropitem(int type, int cuant)
    {
        if (lastselectedslot >= 0 && inventory[lastselectedtype, lastselectedslot] > 0) //drop inventory
        {
            {
                int t = lastselectedtype;
                int slot = lastselectedslot;
                slotselector("deselect");
                inventory[t, slot] = 0;
                inventorysize[t, slot] = 0;
                setinvtextures();
            }
        }
    }
    /// <summary>
    /// Button handler that runs dropitem.
    /// </summary>
    public void dropitembutton()
    {
        dropitem(lastselectedslot, lastselectedtype);
    }
    /// <summary>
    /// A ration adds 600 food, capped at 2600, and a water bottle adds 5 water, capped at 10. Each
    /// use consumes one item, and an emptied slot is deselected.
    /// </summary>
    public void useitem()
    {
        if (lastselectedslot >= 0)
        {
            if (inventory[lastselectedtype, lastselectedslot] == 3)//ration
            {
                playerfood += 600;
                if (playerfood > 2600)
                    playerfood = 2600;
                inventorysize[lastselectedtype, lastselectedslot] -= 1;
                if (inventorysize[lastselectedtype, lastselectedslot] == 0)
                {
                    inventory[lastselectedtype, lastselectedslot] = 0;
                    slotselector("deselect");
                }
            }
            else if (inventory[lastselectedtype, lastselectedslot] == 15)//water bottle
            {
                {
                    playerwater += 5;
                    if (playerwater > 10)
                        playerwater = 10;
                    inventorysize[lastselectedtype, lastselectedslot] -= 1;
                    if (inventorysize[lastselectedtype, lastselectedslot] == 0)
                    {
                        inventory[lastselectedtype, lastselectedslot] = 0;
                        slotselector("deselect");
                    }
                }
            }
            else
            {
                notificationupdate("Sorry i have no use for that");
            }
        }
        setinvtextures();
    }
    /// <summary>
    /// Immediate-mode HUD, drawn from the shared fields each GUI event.
    /// </summary>
    void OnGUI()
    {

        if (gamepause == 0)
        {
            // Notices stack upward from 245 pixels above the bottom, 10 pixels per line, newest
            // lowest, at most 12.
            int panelx = 20;
            int panely = Screen.height - 245;
            int shown = 12;
            if (notifindex < 12)
                shown = notifindex;
            else
                shown = 12;

            for (int i = 0; i < shown; i++)
            {
                GUI.Label(new Rect(panelx, panely - (10 * i), 600, Screen.height - 210), notifications[notifindex - i]);
            }
        }

        if (isinteracting == 0 && gamepause == 0 && cutscene == false)
        {
            if (defcross == 1)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), croshairdefault);
            }
            if (defcross == 2)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), croshairinteract);
            }
            if (defcross == 3)
            {
                // Only the console crosshair is shifted by consolecroshairposy.
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, consolecroshairposy + Screen.height / 2 - 16, 32, 32), croshairconsole);
            }
            if (defcross == 4)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), croshairdrive);
            }
            if (defcross == 5)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), croshairladder);
            }
        }

        if (isinteracting == 0 && gamepause == 0 && cutscene == false)
        {
            if (magboots == 0)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 + 160, Screen.height - 66, 64, 64), magbootsgrey);
            }
            if (magboots == 1)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 + 160, Screen.height - 66, 64, 64), magbootsgreen);
            }
            if (magboots == 2)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 + 160, Screen.height - 66, 64, 64), magbootsred);
            }
            // Orange covers holding (3) and mode 4 with something ahead.
            if (magboots == 3 || magboots == 4 && interact > 0)
            {
                GUI.DrawTexture(new Rect(Screen.width / 2 + 160, Screen.height - 66, 64, 64), magbootsorange);
            }
        }
        if (isinteracting == 0 && gamepause == 0 && cutscene == false && inventorytype == 0)
        {
            // The pad overlay shows when the active belt slot holds item 8 and no panel is open.
            if (inventory[2, beltselect] == 8)
                GUI.DrawTexture(new Rect(Screen.width / 2 - 500, Screen.height / 2 - 250, 1000, 500), padtexture);
        }



        if (isdriveing == 1 && gamepause == 0 && cutscene == false)
        {
            GUI.DrawTexture(new Rect(2, 2, 192, 96), drivetargetststus);
            GUI.DrawTexture(new Rect(2, Screen.height - 112, 250, 110), shipstatus);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 64, Screen.height - 100, 200, 100), shipspeed);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 64 + 300, Screen.height - 130, 128, 128), shipcontrol);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 192, 2, 384, 96), systemerrors);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 16, Screen.height / 2 - 16, 32, 32), drivecroshair);
            GUI.Label(new Rect(Screen.width / 2 - 40, Screen.height / 2 + 40, 80, 80), "Press Shift for MFM JUMP.(Warp)");
        }
        if (cutscene == false)
        {
            GUI.DrawTexture(new Rect(Screen.width - 132, Screen.height - 132, 130, 130), playerstatus);
            // Each bar is right-aligned in a 100 pixel track: health as is, food divided by 26
            // (2600 gives 100), water times 10, sleep and toilet as is.
            GUI.DrawTexture(new Rect(Screen.width - 132 + 5 + 100 - playerhealth, Screen.height - 132 + 5, playerhealth, 20), color1);
            GUI.DrawTexture(new Rect(Screen.width - 132 + 5 + 100 - (playerfood / 26), Screen.height - 132 + 30, (playerfood / 26), 20), color2);
            GUI.DrawTexture(new Rect(Screen.width - 132 + 5 + 100 - (playerwater * 10), Screen.height - 132 + 55, (playerwater * 10), 20), color3);
            GUI.DrawTexture(new Rect(Screen.width - 132 + 5 + 100 - (playersleep), Screen.height - 132 + 80, (playersleep), 20), color4);
            GUI.DrawTexture(new Rect(Screen.width - 132 + 5 + 100 - (playertoilet), Screen.height - 132 + 105, (playertoilet), 20), color5);
            GUI.Label(new Rect(Screen.width - 132 + 5, Screen.height - 132 + 5, Screen.width, Screen.height), playerhealth.ToString("0."));
            GUI.Label(new Rect(Screen.width - 132 + 5, Screen.height - 132 + 30, Screen.width, Screen.height), playerfood.ToString("0."));
            // The water label reads 90 plus the water value as a percent; for example, 5 shows
            // 95.0%.
            GUI.Label(new Rect(Screen.width - 132 + 5, Screen.height - 132 + 55, Screen.width, Screen.height), (90 + playerwater).ToString("0.0") + "%");
            GUI.Label(new Rect(Screen.width - 132 + 5, Screen.height - 132 + 80, Screen.width, Screen.height), playersleep.ToString("0."));
            GUI.Label(new Rect(Screen.width - 132 + 5, Screen.height - 132 + 105, Screen.width, Screen.height), playertoilet.ToString("0."));

        }
        //gui start
        if (showdebug == true || gamepause == 1)
        {
            if (cutscene == false)
            {
                // Controls help shown with the debug toggle or in the pause menu.
                int panelx = Screen.width - 300;
                int panely = 90;
                GUI.Label(new Rect(panelx, panely, Screen.width, 40), "------Controls------");
                GUI.Label(new Rect(panelx, panely + 10, Screen.width, 50), "WASD(C)space+mouse-move/rot;L-flashlight");
                GUI.Label(new Rect(panelx, panely + 20, Screen.width, 60), "midmouse changerot,B-buildmode,K-spawn Drone");
                GUI.Label(new Rect(panelx, panely + 30, Screen.width, 70), "g-toggle grav;scrol-change block;J-stop/start drone");
                GUI.Label(new Rect(panelx, panely + 40, Screen.width, 80), "Shift-free camera,Lclick-fire(driving);shift-run");
                GUI.Label(new Rect(panelx, panely + 50, Screen.width, 90), "tab-inventory,Shiftclick change item;o-export");
                GUI.Label(new Rect(panelx, panely + 60, Screen.width, 100), "exit-pause;enter-write;h-debug;Q-takeall;E-putall");
            }
        }

        if (showdebug == true || gamepause == 1)
        {
            if (cutscene == false)
            {
                int panelx = Screen.width - 700;
                int panely = 90;
                GUI.Label(new Rect(panelx, panely, Screen.width, 40), "---What can you do?--");
                GUI.Label(new Rect(panelx, panely + 10, Screen.width, 50), "Start the ship, then engines and weapons");
                GUI.Label(new Rect(panelx, panely + 20, Screen.width, 60), "drive the ship, hit asteroids and disable drones");
                GUI.Label(new Rect(panelx, panely + 30, Screen.width, 70), "loot disabled drones then destroy them");
                GUI.Label(new Rect(panelx, panely + 40, Screen.width, 80), "edit your inventory,sort it,drones are harmless");
                GUI.Label(new Rect(panelx, panely + 50, Screen.width, 90), "build your ship, save your ship,k-spawn drones to hit");
                GUI.Label(new Rect(panelx, panely + 60, Screen.width, 100), "use different magboots/jetpack/handmove motions");
            }
        }


        // Startup step lists for console types 21, 17 and 25 while they are in view.
        if (interact == 21 && cutscene == false)
        {
            int panelx = Screen.width - 700;
            int panely = 160;
            GUI.Label(new Rect(panelx, panely, Screen.width, 40), "MAIN POWER- STARTUP STEPS");
            GUI.Label(new Rect(panelx, panely + 10, Screen.width, 50), "1.Connect to grid");
            GUI.Label(new Rect(panelx, panely + 20, Screen.width, 60), "2.Prime reactant");
            GUI.Label(new Rect(panelx, panely + 30, Screen.width, 70), "3.Enable containment field");
            GUI.Label(new Rect(panelx, panely + 40, Screen.width, 80), "4.Open thermal vents");
            GUI.Label(new Rect(panelx, panely + 50, Screen.width, 90), "5.Bridge & sync turbines");
            GUI.Label(new Rect(panelx, panely + 60, Screen.width, 100), "6.Ignite the reaction");
            GUI.Label(new Rect(panelx, panely + 70, Screen.width, 100), "7.Change to full output mode");
        }
        if (interact == 17 && cutscene == false)
        {
            int panelx = Screen.width - 700;
            int panely = 160;
            GUI.Label(new Rect(panelx, panely, Screen.width, 40), "Engines- STARTUP STEPS");
            GUI.Label(new Rect(panelx, panely + 10, Screen.width, 50), "1.Must have power first");
            GUI.Label(new Rect(panelx, panely + 20, Screen.width, 60), "2.Connect to Plasma grid");
            GUI.Label(new Rect(panelx, panely + 30, Screen.width, 70), "3.Power ion converters");
            GUI.Label(new Rect(panelx, panely + 40, Screen.width, 80), "4.Open coolant manifolds");
            GUI.Label(new Rect(panelx, panely + 50, Screen.width, 90), "5.Power engines(cpn NYI)");
            GUI.Label(new Rect(panelx, panely + 60, Screen.width, 100), "6.Max engines1,2 power output(scroll)");
            GUI.Label(new Rect(panelx, panely + 70, Screen.width, 100), "7.Max system power output(scroll)");
        }
        if (interact == 25 && cutscene == false)
        {
            int panelx = Screen.width - 700;
            int panely = 160;
            GUI.Label(new Rect(panelx, panely, Screen.width, 40), "Weapons- STARTUP STEPS");
            GUI.Label(new Rect(panelx, panely + 10, Screen.width, 50), "1.Must have power first");
            GUI.Label(new Rect(panelx, panely + 20, Screen.width, 60), "2.Connect to plasma grid");
            GUI.Label(new Rect(panelx, panely + 30, Screen.width, 70), "3.Extend cannons");
            GUI.Label(new Rect(panelx, panely + 40, Screen.width, 80), "4.Open coolant manufolds");
            GUI.Label(new Rect(panelx, panely + 50, Screen.width, 90), "5.Sepparate induction plate");
            GUI.Label(new Rect(panelx, panely + 60, Screen.width, 100), "6.Power weapons");

        }

        if (showdebug == true || buildstate == true)
        {
            // Build label with the rotation mode and current block name, indexed the same way as
            // names.
            if (cutscene == false)
                GUI.Label(new Rect(Screen.width - 300, 210, Screen.width, 160), "Rottoggle:" + rottoggle.ToString() + " Curent block:" + currentblock.ToString("00") + " = " + names[currentblock]);
        }
        if (showdebug == true && cutscene == false)
        {
            int panelx = Screen.width - 300;
            int panely = 200;

            // Debug readout of tutorial state, position, ray hit, modes and floor distance.
            GUI.Label(new Rect(panelx, panely, Screen.width, 150), "----Player-Status----" + gamectrl.state.ToString());
            GUI.Label(new Rect(panelx, panely + 20, Screen.width, 170), "Player: x:" + transform.position.x.ToString("0.00") + " y:" + transform.position.y.ToString("0.00") + " z:" + transform.position.z.ToString("0.00")
            + ";cons offset:" + consolecroshairposy.ToString());
            if (interact != -1)
                GUI.Label(new Rect(panelx, panely + 30, Screen.width, 180), "Raycast: hit's type:" + interact.ToString() + " SUBcompindex:" + subcomphitindex.ToString());
            if (interact == -1)
                GUI.Label(new Rect(panelx, panely + 30, Screen.width, 180), "Raycast doesn't hit anything");
            if (interact != -1)
                GUI.Label(new Rect(panelx, panely + 40, Screen.width, 190), "  -hit name:" + select.name);
            if (interact == -1)
                GUI.Label(new Rect(panelx, panely + 40, Screen.width, 190), "Raycast doesn't hit anything");

            GUI.Label(new Rect(panelx, panely + 50, Screen.width, 200), "Drive/interact:" + isdriveing.ToString() + "," + isinteracting.ToString() + "; Console/inv:" + inventorytype.ToString() + ";Downhitdist:" + downhitdist.ToString("0.00"));

            if (ship != null)
                GUI.Label(new Rect(panelx, panely + 60, Screen.width, 210), "Shiprot| X:"
                + ship.transform.eulerAngles.x.ToString() + " Y:"
                + ship.transform.eulerAngles.y.ToString() + " Z:"
                + ship.transform.eulerAngles.z.ToString());

            GUI.Label(new Rect(panelx, panely + 70, Screen.width, 220), "Camera x angle: " + maincamera.transform.eulerAngles.x.ToString("0.0") + "; mX" + Input.mousePosition.x.ToString() + "; mY:" + Input.mousePosition.y.ToString() + ";hitdist:" + interactdistance.ToString("0.00"));
        }

        if (showdebug == true && cutscene == false)
        {
            int panelx2 = Screen.width - 750;
            int panely2 = 390;
            // Dumps the item ids and counts of each row; the box rows only while one is open.
            GUI.Label(new Rect(panelx2 + (20), panely2, Screen.width, 150), "DragItem:" + dragitem.ToString() + " Dragsize:" + dragitemsize.ToString() + " Type:" + cinvtype.ToString() + " Slot: " + cinvslot.ToString() + " Dragging:" + isdragging.ToString() + " strtb4drag:" + startedtodrag.ToString());
            for (int i = 1; i <= 25; i++)
            {
                GUI.Label(new Rect(panelx2 + (i * 20), panely2 + (10), Screen.width, 150), inventory[1, i].ToString() + " ");
            }
            for (int i = 1; i <= 25; i++)
            {
                GUI.Label(new Rect(panelx2 + (i * 20), panely2 + (20), Screen.width, 150), inventorysize[1, i].ToString() + " ");
            }
            for (int i = 1; i <= 6; i++)
            {
                GUI.Label(new Rect(panelx2 + (i * 20), panely2 + (30), Screen.width, 150), inventory[2, i].ToString() + " ");
            }
            for (int i = 1; i <= 6; i++)
            {
                GUI.Label(new Rect(panelx2 + (i * 20), panely2 + (40), Screen.width, 150), inventorysize[2, i].ToString() + " ");
            }
            if (cargoscript != null)
                for (int i = 1; i <= 36; i++)
                {
                    GUI.Label(new Rect(panelx2 + (i * 20), panely2 + 50, Screen.width, 150), inventory[3, i].ToString() + " ");
                }
            if (cargoscript != null)
                for (int i = 1; i <= 36; i++)
                {
                    GUI.Label(new Rect(panelx2 + (i * 20), panely2 + 60, Screen.width, 150), inventorysize[3, i].ToString() + " ");
                }
    }
    }
}
