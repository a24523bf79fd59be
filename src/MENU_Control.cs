/*
 * Runs the main menu: it shows one panel at a time, checks the names and choices typed into it and
 * copies each value onto the NETWORK_Control it finds in Awake, which then starts a server or a
 * client. Awake copies the current player stats and settings from that object into the fields and
 * the UI controls. After that, each UI callback writes its value back to it at once. The save list
 * and the resolution list are built from the Saves folder under Application.dataPath and from
 * Screen.resolutions. Each frame, Update slowly turns the camera and moves a drone across the
 * background.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.IO;

public class MENU_Control : MonoBehaviour
{
	[Header("Referencess")]
	public NETWORK_Control netscript;
	public GameObject canvasoptions, canvasabout;
	public GameObject canvascontinue, canvasnewgame, canvasjoin, canvaspl;
	public Dropdown dropdowncontinue, dropdclass, dropdgender;
	public Slider slidgtype1, slidgtype2, slidgtype3;
	public InputField inputname, inputship, inputsavefile;
	public Toggle pass1, pass2, death1, death2;
	[Header("Referencess-Settings")] 
	public Dropdown dropdres;
	[Header("Referencess-Settings")]
	public Dropdown dropdvsync;
	[Header("Referencess-Settings")]
	public Dropdown dropdtextq;
	[Header("Referencess-Settings")]
	public Dropdown dropdantiali;
	[Header("Referencess-Settings")]
	public Dropdown dropdshadres;
	public Toggle togcenter, togfullsc;
	public Slider slidaud1, slidaud2, slidaud3, slidcamangle;
	public Text texaud1, texaud2, texaud3, texcamangle;

	#region Startdrown
	[Header("New game settings")]
	public string savefile = "test";
	[Header("New game settings")]
	public string password;
	[Header("New game settings")]
	public string defaultnewgame;
	public int difficulty;
	public bool newgame = true;
	public bool ishost = true;
	public int internettype;
	public int gametype;
	public bool passtogle;
	public bool permadeath;
	[Header("Graphics settings")]
	public int shadres = 2;
	[Header("Graphics settings")]
	public int antiali = 2;
	[Header("Graphics settings")]
	public int textqual;
	[Header("Graphics settings")]
	public int camangle = 60;
	[Header("Graphics settings")]
	public int vsync = 1;
	[Header("Graphics settings")]
	public int restype = 1;
	[Header("Graphics settings")]
	public int volsfx = 100;
	[Header("Graphics settings")]
	public int volmusic = 100;
	[Header("Graphics settings")]
	public int volvoice = 100;
	public bool fullsc = true;
	public bool alignation = true;
	public Resolution[] ress;
	public int[,] resolutions;
	public int resindex;
	[Header("Player related")]
	public string playername = "Default";
	[Header("Player related")]
	public string shipname = "Riroa";
	public int playerid;
	public int playercolor;
	public int playerface;
	public int playerhair;
	public int gender;
	public int startingclass;
	public Text TSdeaths, TSsdisa, TSsdist;
	public Text TSquests, TSasteroids, TSsystems;
	public Text TSraces, TSrank, TSscore;
	public Text TSreputation;
	public int Sdeaths, Ssdisa, Ssdist, Squests;
	public int Sasteroids, Ssystems, Sraces, Srank;
	public int Sscore, Sreputation;
	[Header("Animated drone")]
	public GameObject drone;
	public float waitturn;
	[Header("Other")]
	public Camera maincamera;
	public bool showoptions, showabout;
	public bool showcontinue, shownewgame;
	public bool showjoin, showpl;
	[Header("Folder editting")]
	public string[] folders;
	public int nrofsaves;
	#endregion
	void Awake()
	{
		// Row r of this table holds one resolution, with width in column 1 and height in column 2.
		// feedresdrop fills it and setres passes the selected row index on.
		resolutions = new int[150,5];
		folders = new string[256];
		// netscript must be found before anything below runs, because the two get calls and every
		// setter read or write its fields.
		netscript = GameObject.Find("GAME-Network_SCTR_Fpsbox").GetComponent<NETWORK_Control>();
		canvasabout.SetActive(showabout);
		canvasoptions.SetActive(showoptions);
		canvasnewgame.SetActive(shownewgame);
		canvascontinue.SetActive(showcontinue);
		canvasjoin.SetActive(showjoin);
		canvaspl.SetActive(showpl);
		Cursor.lockState = CursorLockMode.None;
		RenderSettings.ambientIntensity = 1.0f;
		netscript.setscene("menu");
		getplayerstats();
		getsettingsstats();
	}
	/// <summary>
	/// Lists each distinct screen size of at least 1200 wide and 670 high. The dropdown index then
	/// matches the row index in resolutions, and restype is used as that index.
	/// </summary>
	public void feedresdrop()
	{
		ress = Screen.resolutions;
		resindex = 0;
		for(int x = 0; x < ress.Length; x++)
		{
			if(ress[x].height >= 670 && ress[x].width >= 1200)
			{
				resolutions[resindex,1] = ress[x].width;
				resolutions[resindex,2] = ress[x].height;
				resindex++;
			}
		}
		// Screen.resolutions can list the same size once per refresh rate, and this pass collapses
		// each run of adjacent equal rows into one. Example: rows A,A,A,B with resindex 4. At x=0
		// the scan stops at res=2, rows 2 and 3 move to rows 0 and 1, and resindex becomes
		// 4-2+0=2, giving A,B. Equal rows that are not next to each other stay.
		for(int x = 0; x < resindex - 1; x++)
		{
			if(resolutions[x,1] == resolutions[x+1,1] && resolutions[x,2] == resolutions[x+1,2])
			{
				int res;
				for(res = x; res < resindex - 1 && resolutions[res,1] == resolutions[res+1,1] && resolutions[res,2] == resolutions[res+1,2]; res++){}
				for(int y = x; y < resindex - res + x; y++)
				{
					resolutions[y,1] = resolutions[y+res-x,1];
					resolutions[y,2] = resolutions[y+res-x,2];
				}
				resindex = resindex - res + x;
			}
		}
		dropdres.options.Clear();
		for(int x = 0; x < resindex; x++)
		{
			dropdres.options.Add(new Dropdown.OptionData(){text = string.Format("{0}x{1}", resolutions[x,1].ToString(), resolutions[x,2].ToString())});
		}
		dropdres.value = restype;
		// The caption is set directly from the restype row, so restype has to be below resindex.
		dropdres.captionText.text = string.Format("{0}x{1}", resolutions[restype,1].ToString(), resolutions[restype,2].ToString());
	}
	/// <summary>
	/// Replaces folders with the name of every subfolder of Saves, marked or not. checksavefile
	/// therefore counts unmarked folders as taken, while the dropdown shows only marked ones.
	/// </summary>
	public void feedsavedrop()
	{
		folders = Directory.GetDirectories(string.Format("{0}{1}", Application.dataPath, "/Saves/"));
		nrofsaves = folders.Length;
		for(int x = 0; x < nrofsaves; x++)
		{
			// GetDirectories returns full paths, so only the part after the last '/' is kept as
			// the save name.
			string[] fold = folders[x].Split('/');
			folders[x] = fold[fold.Length - 1];
		}
		dropdowncontinue.options.Clear();
		for(int x = 0; x < nrofsaves; x++)
		{
			// Only folders holding a "safetoload" marker are listed.
			if(File.Exists(Application.dataPath + "/Saves/" + folders[x] + "/safetoload"))
			{
				dropdowncontinue.options.Add(new Dropdown.OptionData(){text = folders[x]});
			}
		}
		// The Dropdown value setter does nothing when the value is unchanged. Switching 1, 0, 1
		// makes sure at least one real change refreshes the caption and raises onValueChanged,
		// whatever the value was before.
		dropdowncontinue.value = 1;
		dropdowncontinue.value = 0;
		dropdowncontinue.value = 1;
	}
	/// <summary>
	/// Pulls the player's identity and ten counters from netscript, then shows them in the stats
	/// texts, the name inputs and the class and gender dropdowns.
	/// </summary>
	public void getplayerstats()
	{
		playername = netscript.playername;
		shipname = netscript.shipname;
		playerid = netscript.playerid;
		playercolor = netscript.playercolor;
		playerface = netscript.playerface;
		playerhair = netscript.playerhair;
		gender = netscript.gender;
		startingclass = netscript.startingclass;
		Sdeaths = netscript.Sdeaths;
		Ssdisa = netscript.Ssdisa;
		Ssdist = netscript.Ssdist;
		Squests = netscript.Squests;
		Sasteroids = netscript.Sasteroids;
		Ssystems = netscript.Ssystems;
		Sraces = netscript.Sraces;
		Srank = netscript.Srank;
		Sscore = netscript.Sscore;
		Sreputation = netscript.Sreputation;
		TSdeaths.text = Sdeaths.ToString();
		TSsdisa.text = Ssdisa.ToString();
		TSsdist.text = Ssdist.ToString();
		TSquests.text = Squests.ToString();
		TSasteroids.text = Sasteroids.ToString();
		TSsystems.text = Ssystems.ToString();
		TSraces.text = Sraces.ToString();
		TSrank.text = Srank.ToString();
		TSscore.text = Sscore.ToString();
		TSreputation.text = Sreputation.ToString();
		inputname.text = playername;
		inputship.text = shipname;
		dropdclass.value = startingclass;
		dropdgender.value = gender;
	}
	/// <summary>
	/// Same pull as getplayerstats, for the graphics and audio settings. The resolution dropdown is
	/// not set here; feedresdrop sets it when the options or new game panel opens.
	/// </summary>
	public void getsettingsstats()
	{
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
	}
	/// <summary>
	/// Finds the first free name of the form start(n), counting n up from 1. Example: with "My
	/// Game(1)" and "My Game(2)" present, "My Game" gives "My Game(3)". feedsavedrop runs first so
	/// that folders holds the current names.
	/// </summary>
	public void getrightsavename(string start)
	{
		int nr = 1;
		feedsavedrop();
		// Every folder name is compared exactly, so "My Game(1)" and "my game(1)" count as
		// different.
		while(checksavefile(start + "(" + nr.ToString() + ")")){nr++;}
		savefile = start + "(" + nr + ")";
		inputsavefile.text = savefile;
	}
	bool checksavefile(string type)
	{
		foreach(string a in folders)
		{
			if(type == a) return true;
		}
		return false;
	}
	void Update()
	{
		// Rotate takes degrees, so the camera turns half a degree per second about its y axis.
		maincamera.transform.Rotate(0, Time.deltaTime / 2, 0);
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Index -1 matches no panel, so every panel closes. The options canvas is not handled
			// by togglecanvas and is closed separately.
			togglecanvas(-1,false);
			showoptions = false;
			canvasoptions.SetActive(showoptions);
		}
		dronecontrol();
	}

	/// <summary>
	/// Counts waitturn down each frame and moves the drone 100 units per second along its own
	/// negative x axis. Once the timer drops below zero, the drone jumps to a random local position
	/// and the 9-second cycle restarts.
	/// </summary>
	void dronecontrol()
	{
		if(waitturn < 0)
		{
			waitturn = 9;
			drone.transform.localPosition = new Vector3(Random.Range(350,220), Random.Range(-60,60), Random.Range(170,360));
		}
		else
		{
			waitturn -= Time.deltaTime;
			drone.transform.Translate(-Vector3.right * Time.deltaTime * 100);
		}
	}
	/// <summary>
	/// Each panel toggle does nothing while netscript reports a connection attempt. Opening new
	/// game also suggests a free "My Game(n)" save name and resets the network type, permadeath and
	/// password choices, both here and on netscript.
	/// </summary>
	public void togglenewgame()
	{
		if(netscript.istryingtoconnect) return;
		feedresdrop();
		shownewgame = !shownewgame;
		togglecanvas(1,shownewgame);
		getrightsavename("My Game");
		newgame = true;
		netscript.newgame = newgame;
		permadeath = false;
		passtogle = false;
		netscript.permadeath = permadeath;
		netscript.passtogle = passtogle;
		slidgtype1.value = 0;
		slidgtype2.value = 0;
		slidgtype3.value = 0;
		internettype = 0;
		netscript.internettype = internettype;
		pass1.isOn = false;
		pass2.isOn = false;
		death1.isOn = false;
		death2.isOn = false;
	}
	public void togglecontinue()
	{
		if(netscript.istryingtoconnect) return;
		showcontinue = !showcontinue;
		togglecanvas(2,showcontinue);
		// Selects the first listed save as savefile. With no marked saves, savefile keeps its
		// previous value.
		if(showcontinue)
		{
			feedsavedrop();
		}
		if(showcontinue)
		{
			dropdowncontinue.value = 0;
			if(dropdowncontinue.options.Count > 0)
			savefile = dropdowncontinue.options[0].text;
		}
		newgame = false;
		netscript.newgame = newgame;
		permadeath = false;
		passtogle = false;
		netscript.permadeath = permadeath;
		netscript.passtogle = passtogle;
		slidgtype1.value = 0;
		slidgtype2.value = 0;
		slidgtype3.value = 0;
		internettype = 0;
		netscript.internettype = internettype;
		pass1.isOn = false;
		pass2.isOn = false;
		death1.isOn = false;
		death2.isOn = false;
	}
	public void togglejoin()
	{
		if(netscript.istryingtoconnect) return;
		showjoin = !showjoin;
		togglecanvas(3,showjoin);
		slidgtype1.value = 0;
		slidgtype2.value = 0;
		slidgtype3.value = 0;
		internettype = 0;
		netscript.internettype = internettype;
	}
	/// <summary>
	/// Options sits outside togglecanvas, so it can stay open alongside another panel, and its
	/// resolution list is rebuilt each time it is toggled.
	/// </summary>
	public void toggleoptions()
	{
		if(netscript.istryingtoconnect) return;
		showoptions = !showoptions;
		canvasoptions.SetActive(showoptions);
		feedresdrop();
	}
	public void toggleabout()
	{
		if(netscript.istryingtoconnect) return;
		showabout = !showabout;
		togglecanvas(6,showabout);
	}
	public void togglepl()
	{
		if(netscript.istryingtoconnect) return;
		showpl = !showpl;
		togglecanvas(5,showpl);
		if(showpl)
		{
			inputname.text = playername;
			inputship.text = shipname;
		}
	}
	/// <summary>
	/// Closes every panel, then opens only the one with index i when val is true: 1 new game, 2
	/// continue, 3 join, 5 player, 6 about. Any other index, such as the 10 used by startgame,
	/// leaves all of them closed. The network error text is cleared as well.
	/// </summary>
	public void togglecanvas(int i, bool val)
	{
		shownewgame = false;
		showcontinue = false;
		showjoin = false;
		showpl = false;
		showabout = false;
		if(i == 1) shownewgame = val;
		if(i == 2) showcontinue = val;
		if(i == 3) showjoin = val;
		if(i == 5) showpl = val;
		if(i == 6) showabout = val;
		canvasnewgame.SetActive(shownewgame);
		canvascontinue.SetActive(showcontinue);
		canvasjoin.SetActive(showjoin);
		canvaspl.SetActive(showpl);
		canvasabout.SetActive(showabout);
		netscript.neterror.text = string.Empty;
	}
	/// <summary>
	/// Keeps only ASCII letters, digits, spaces and parentheses, and cuts the name to 16
	/// characters. If a folder already has that name, it is replaced with the next free numbered
	/// name. An empty entry is replaced with the next free "My Game(n)" name.
	/// </summary>
	public void setsavename(string name)
	{
		savefile = name;
		if(savefile == string.Empty)
		{
			getrightsavename("My Game");
		}
		// foreach reads the string as it was when the loop started, so reassigning savefile inside
		// is allowed. Replace removes every copy of the bad character at once.
		foreach(char a in savefile)
		{
			if(a > 'z' || a < 'a')
			if(a > 'Z' || a < 'A')
			if(a > '9' || a < '0')
			if(a != ')' && a != '(' && a != ' ')
			{
				savefile = savefile.Replace(a.ToString(),string.Empty);
				inputsavefile.text = savefile;
			}
		}
		if(savefile.Length > 16)
		{
			savefile = savefile.Substring(0,16);
			inputsavefile.text = savefile;
		}
		string dir = string.Format("{0}{1}{2}", Application.dataPath, "/Saves/", savefile);
		if(Directory.Exists(dir) && name != string.Empty)
		{
			// Example: "My Game(2)" splits into "My Game", "2" and "", giving 3 parts. newval
			// becomes 2, and the substring keeps 10-2-1=7 characters, "My Game", so the search for
			// a free number starts again from that base instead of producing "My Game(2)(1)".
			string[] splited = savefile.Split('(',')');
			int newval = 0;
			if(splited.Length > 2 && int.TryParse(splited[splited.Length - 2], out newval))
			{
				getrightsavename(savefile.Substring(0,savefile.Length - 2 - newval.ToString().Length));
			}
			else
			{
				getrightsavename(savefile);
			}
		}
		netscript.savefile = savefile;
	}
	public void setcontinue(int index)
	{
		savefile = dropdowncontinue.options[index].text;
		netscript.savefile = savefile;
	}
	/// <summary>
	/// An empty address falls back to the loopback address 127.0.0.1.
	/// </summary>
	public void setip(string ip)
	{
		if(ip != string.Empty)
		netscript.ipadress = ip;
		else
		netscript.ipadress = "127.0.0.1";
	}
	public void setpermadeath(bool type)
	{
		permadeath = type;
		netscript.permadeath = permadeath;
	}
	public void setnetworktype(float type)
	{
		// The network type comes from a slider, so the float is cut to an int.
		internettype = (int)type;
		netscript.internettype = internettype;
	}
	public void setgametype(int type)
	{
		gametype = type;
		netscript.gametype = gametype;
	}
	public void setdificulty(int type)
	{
		difficulty = type;
		netscript.difficulty = difficulty;
	}
	public void setpassword(string name)
	{
		password = name;
		netscript.password = password;
	}
	public void settogglepass(bool type)
	{
		passtogle = type;
		netscript.passtogle = passtogle;
		Debug.Log(type.ToString());
	}
	/// <summary>
	/// Keeps only ASCII letters, digits and parentheses, with no spaces. An empty result becomes
	/// "Player" and the name is cut to 16 characters. The input field is updated to match whenever
	/// the text changes, and netscript.loadpreferences("save") runs after each change.
	/// </summary>
	public void setplayername1(string name)
	{
		playername = name;
		foreach(char a in playername)
		{
			if(a > 'z' || a < 'a')
			if(a > 'Z' || a < 'A')
			if(a > '9' || a < '0')
			if(a != ')' && a != '(')
			{
				playername = playername.Replace(a.ToString(),string.Empty);
				inputname.text = playername;
			}
		}
		if(playername == string.Empty)
		{
			playername = "Player";
			inputname.text = playername;
		}
		if(playername.Length > 16)
		{
			playername = playername.Substring(0,16);
			inputname.text = playername;
		}
		netscript.playername = playername;
		netscript.loadpreferences("save");
	}
	/// <summary>
	/// Same checks as setplayername1, with "Riroa" as the default when the result is empty.
	/// </summary>
	public void setshipname1(string name)
	{
		shipname = name;
		foreach(char a in shipname)
		{
			if(a > 'z' || a < 'a')
			if(a > 'Z' || a < 'A')
			if(a > '9' || a < '0')
			if(a != ')' && a != '(')
			{
				shipname = shipname.Replace(a.ToString(),string.Empty);
				inputship.text = shipname;
			}
		}
		if(shipname == string.Empty)
		{
			shipname = "Riroa";
			inputship.text = shipname;
		}
		if(shipname.Length > 16)
		{
			shipname = shipname.Substring(0,16);
			inputship.text = shipname;
		}
		netscript.shipname = shipname;
		netscript.loadpreferences("save");
	}
	public void setgender(int type)
	{
		gender = type;
		netscript.gender = gender;
		netscript.loadpreferences("save");
	}
	public void setclass(int type)
	{
		startingclass = type;
		netscript.startingclass = startingclass;
		netscript.loadpreferences("save");
	}
	/// <summary>
	/// Sets all ten counters to zero locally and on netscript, refreshes their texts, then calls
	/// netscript.loadpreferences("save").
	/// </summary>
	public void resetstats()
	{
		Sdeaths = 0;
		netscript.Sdeaths = 0;
		Ssdisa = 0;
		netscript.Ssdisa = 0;
		Ssdist = 0;
		netscript.Ssdist = 0;
		Squests = 0;
		netscript.Squests = 0;
		Sasteroids = 0;
		netscript.Sasteroids = 0;
		Ssystems = 0;
		netscript.Ssystems = 0;
		Sraces = 0;
		netscript.Sraces = 0;
		Srank = 0;
		netscript.Srank = 0;
		Sscore = 0;
		netscript.Sscore = 0;
		Sreputation = 0;
		netscript.Sreputation = 0;
		TSdeaths.text = Sdeaths.ToString();
		TSsdisa.text = Ssdisa.ToString();
		TSsdist.text = Ssdist.ToString();
		TSquests.text = Squests.ToString();
		TSasteroids.text = Sasteroids.ToString();
		TSsystems.text = Ssystems.ToString();
		TSraces.text = Sraces.ToString();
		TSrank.text = Srank.ToString();
		TSscore.text = Sscore.ToString();
		TSreputation.text = Sreputation.ToString();
		netscript.loadpreferences("save");
	}
	/// <summary>
	/// setres, setalignament and setfullsc each send all three display values together, so changing
	/// one reapplies the other two stored values.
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
	public void setfullsc(bool _fullsc)
	{
		fullsc = _fullsc;
		netscript.setres(restype, fullsc, alignation);
	}
	/// <summary>
	/// Each volume setter cuts the slider value to an int, updates its label and sends all three
	/// volumes, not just the changed one.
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
	public void setcamangle(float _camangle)
	{
		camangle = (int)_camangle;
		texcamangle.text = camangle.ToString();
		netscript.setcamangle(camangle);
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
	/// <summary>
	/// Joining does not need a save name. A new game needs a folder that does not exist yet, and it
	/// creates that folder. Continuing needs the folder to exist already. When a check fails,
	/// nothing starts; only the new game case with an existing folder also shows an error message.
	/// </summary>
	public void startgame(string type)
	{
		string dir = string.Format("{0}{1}{2}", Application.dataPath, "/Saves/", savefile);
		if(savefile != string.Empty || type == "join")
		{
			if(Directory.Exists(dir) && newgame)
			{
				netscript.neterror.text = " Directory exists already...";
			}
			// && binds tighter than ||, so this reads as (folder missing and new game) or (folder
			// present and continuing) or joining.
			if(!Directory.Exists(dir) && newgame || (Directory.Exists(dir) && !newgame || type == "join"))
			{
				// Before the connection starts, all panels close, including options, and the save
				// name and mode type go to netscript. A "join" type starts a client and any other
				// type starts a server.
				togglecanvas(10,false);
				if(showoptions) toggleoptions();
				if(newgame)
				{
					Directory.CreateDirectory(dir);
				}
				netscript.savefile = savefile;
				netscript.infoserver = type;
				if(type == "join")
				netscript.StartClient();
				if(type != "join")
				netscript.StartServer();
			}
		}
	}
	public void exitgame()
	{
		Application.Quit();
	}
}
