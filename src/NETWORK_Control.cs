using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives across scene loads and runs either as host or as client over NetworkTransport. Every
/// message is a '|'-separated string sent as UTF-16 bytes, tag first, such as
/// SETNAME|id|name|x|y|z.
/// </summary>
public class NETWORK_Control : MonoBehaviour {
	///////////////////////////////////////////Error text-shows critical info
	public GameObject bodyprefab;
	public Text neterror; 
	//Common variables/functions
	///////////////////////////////////////////Network status (server or client)
	public bool isserver;
	public PLAYER_PlayerControl plctrl;
	public WORLD_WindowPosition windposscript;
	///////////////////////////////////////////Ping variables - temporary
	public float ping;
	public string version;
	//Server variables/functions
	#region NetVariables
		int psent;
		int prec;
		int psentpsec;
		int precpsec;
		int bitsrec;
		int bitssent;
		int bitssentpsec;
		int bitsrecpsec;
		int sumbitssentpsec;
		int sumbitsrecpsec;
		int sumpsentpsec;
		int sumprecpsec;
		[Header("Net stats")]
		float countdown = 1;
	#endregion
	#region Server variables
		public int maxconnections = 100; //Maximum connections(server)
		public int port = 27401; //The port the server is listening on
		public int nrplayers = 1; //Total nr of players

		//Server in general----------
		public Dictionary<int, client> players = new Dictionary<int, client>(); //Create dictionary for connection ids and playernames
		/// <summary>
		/// Keyed by totalnrofplayers at join time, which only ever grows. The host is key 1, so
		/// entries are kept (marked offline) and never reused.
		/// </summary>
		public Dictionary<int, client> allplayers = new Dictionary<int, client>(); //Create dictionary for connection ids and playernames
		/// <summary>
		/// Host side: one entry per transport connection id. The entry's connectionId holds its
		/// allplayers key instead.
		/// </summary>
		public Dictionary<int, client> clients = new Dictionary<int, client>();
		public int totalnrofplayers = 1;
		public List<string> banned = new List<string>(); //Names refused by /ban
		public bool newgame = true;
		public bool ishost = true;
	#endregion

	//Client variables/functions
	#region Client variables
		#region NetVariables
			public float defaulttime=0.03f;
			float fps;
			float fpscdown = 1;
		#endregion
		[Header("Client")]
		public string ipadress = "127.0.0.1"; //Server IP
		public float waitfordisconnect=6;

		//Client in general-----------
		public int clientconnectionId;
		public int clientconnectionidfromhost;
	#endregion

	//Network general
	#region Net variables
		//Errors
		public byte error; //If error occured - to find out what we ineed to print to the Debug Console

		public bool isstarted = false;
		public bool IsConnected = false;
		public bool scenewasloaded = false;

		////Variables for SERVER
		[Header("Server")]
		//OnLcal
		public int hostId; //Id of the host-server socket
		public int webhostID;
		public int reliableChannel; //Id of our reliable channel
		public int unreliableChannel; //Id of unreliable channel
		public int hostIdcl;
		public int webhostIDcl;
		public int reliableChannelcl;
		public int unreliableChannelcl;
		//Variables for general-------
		[Header("Both")]
		public string myip;

		//Variables for CLIENT
		//Global-----------------
		public int playernamesindex = 0; //Used for adding names
		public bool istryingtoconnect = false;
	#endregion

	//Connection handling
	#region Connection Handling
		//NEW GAME SETTINGS
		[Header("New game settings")]
		public string savefile;
		[Header("New game settings")]
		public string password; //Optional

		public int difficulty = 0; //Easy - 0 Medium - 1 Hard - 2 Extreme - 3
		public int internettype = 0; //Casual - 0 Max Speed - 1 Reliable - 2
		public int gametype = 0; //Adventure - 0 Explore - 1 PVP - 2

		public bool passtogle;
		public bool permadeath;
	#endregion

	#region OtherNet
		[Header("FPS related")]
		public Texture fpsbox;
		float fcounter;
		float fpssum;
		public string infoserver;
	#endregion

	#region SETTINGS PART-------------------------
		[Header("Graphics settings")]
		public int shadres = 1;
		[Header("Graphics settings")]
		public int textqual;
		[Header("Graphics settings")]
		public int antiali = 1;
		[Header("Graphics settings")]
		public int camangle = 70;
		[Header("Graphics settings")]
		public int volsfx = 100;
		[Header("Graphics settings")]
		public int volmusic = 100;
		[Header("Graphics settings")]
		public int volvoice = 100;
		[Header("Graphics settings")]
		public int vsync;
		public bool fullsc = true;
		public bool alignation = true;
		[Header("Graphics settings")]
		public int restype;
		[Header("Player related")]
		public string playername = "Default";
		[Header("Player related")]
		public string shipname = "Riroa";
		public Resolution[] ress;
		public int[,] resolutions;
		public int resindex=0;
		public int playerid;
		public int playercolor;
		public int playerface;
		public int playerhair;
		public int gender;
		public int startingclass;
		public int Sdeaths;
		public int Ssdist;
		public int Ssdisa;
		public int Squests;
		public int Sasteroids;
		public int Ssystems;
		public int Sraces;
		public int Srank;
		public int Sscore;
		public int Sreputation;

		[Header("Audio")]
		public AudioSource theme;
	#endregion

	//Initialize some variables
	public void Awake(){
		string path2 = string.Format("{0}{1}", Application.dataPath, "/TempSaves");
		if(!Directory.Exists(path2)){
			Directory.CreateDirectory(path2);
		}
		path2 = string.Format("{0}{1}", Application.dataPath, "/Ships");
		if(!Directory.Exists(path2)){
			Directory.CreateDirectory(path2);
		}
		path2 = string.Format("{0}{1}", Application.dataPath, "/Data");
		if(!Directory.Exists(path2)){
			Directory.CreateDirectory(path2);
		}
		path2 = string.Format("{0}{1}", Application.dataPath, "/Saves");
		if(!Directory.Exists(path2)){
			Directory.CreateDirectory(path2);
		}
		// Overwritten by loadpreferences when the settings file exists.
		playerid = UnityEngine.Random.Range (1, 500000000);
		windposscript=GetComponent<WORLD_WindowPosition>(); 

		DontDestroyOnLoad(transform.gameObject); //NETWORK will not be destroyed when changing scenes
		SceneManager.LoadScene("Main Menu", LoadSceneMode.Single);
		version = "Pre-Alpha 0.4.9";
		QualitySettings.shadowDistance=30f;

		theme = GetComponent<AudioSource>();
		// Only columns 1 (width) and 2 (height) are written. resindex counts the filled rows.
		resolutions = new int[150,5];

		ress = Screen.resolutions;
		resindex = 0;
		// Keeps only modes of at least 1200x670.
		for(int i=0; i<ress.Length; i++){
			if(ress[i].height>=670 && ress[i].width>=1200){ 
				resolutions[resindex,1]=ress[i].width;
				resolutions[resindex,2]=ress[i].height;
				resindex++;
			}
		}
		// Merges runs of adjacent rows with equal width and height. For example, rows A,A,A,B give
		// x=0 and y=2; shifting by 2 leaves A,B and resindex goes from 4 to 2. Equal rows that are
		// not adjacent stay.
		for(int x=0; x<resindex-1; x++){
			if(resolutions[x,1]==resolutions[x+1,1] && resolutions[x,2]==resolutions[x+1,2]){
				int y=x;
				while(y<resindex-1 && resolutions[y,1]==resolutions[y+1,1] && resolutions[y,2]==resolutions[y+1,2]){
					y++;
				}
				for(int z=x; z<resindex-(y-x); z++){
					resolutions[z,1]=resolutions[z+(y-x),1];
					resolutions[z,2]=resolutions[z+(y-x),2];
				}
				resindex=resindex-(y-x);
			}
		}
		// Must run after the table is built. A missing settings file picks the last row via
		// resindex, and each set* call below rewrites the whole file.
		loadpreferences("load");
		setres(restype, fullsc, alignation);
		setvolume(volsfx, volmusic, volvoice);
		setvsync(vsync);
		setcamangle(camangle);
		settexqual(textqual);
		setantiali(antiali);
		setshadres(shadres);

		// The local player takes allplayers key 1, so joiners start at 2.
		allplayers.Add(totalnrofplayers, new client());
		allplayers[totalnrofplayers].playerName=playername;
		allplayers[totalnrofplayers].playerid=totalnrofplayers;
		allplayers[totalnrofplayers].ishost=true;
		allplayers[totalnrofplayers].isonline=true;
	}

	void OnGUI(){ //If game scene was loaded we show info about FPS, version and debug info.
		int x=2;
		if(scenewasloaded==false){
			x=0;
		}
		else{
			x=2;
		}
		// The box is 43 px high in the menu and 63 px in game, leaving room for the two extra
		// lines.
		GUI.DrawTexture(new Rect(Screen.width-120,0,120,43+x*10),fpsbox);
		GUI.Label(new Rect (Screen.width-95, 10, 110, 20), "FPS:"+fps.ToString("0.00"));
		GUI.Label(new Rect (Screen.width-110, 20, 110, 30), version);
		if(scenewasloaded==true){
			GUI.Label(new Rect (Screen.width-112, 30, 110, 40), "Me: "+myip);
		}
		if(scenewasloaded==true){
			GUI.Label(new Rect (Screen.width-113, 40, 110, 50), infoserver);
		}
		// The own id from ASKNAME, used to place the "(me)" row at the same height the others use
		// for their id.
		int z=clientconnectionidfromhost;

		if(scenewasloaded==true){
			// The configured send rate, capped by the frame rate. At defaulttime 0.03 it is
			// 1/0.031 ≈ 32.26, shown as 20 when running at 20 fps.
			float updaterate=1/(defaulttime+0.001f);
			if(updaterate>1/Time.deltaTime){
				updaterate=1/Time.deltaTime;
			}
			if(plctrl.showdebug==true){
				GUI.Label(new Rect (Screen.width-300, 300, Screen.width, 600), "Pk. sent: "+psent+"\nPk. sent/sec:  "+psentpsec+"\n\nBits sent: "+bitssent+"\nBits sent/sec: "+bitssentpsec+"\nUpdaterate/second:"+updaterate.ToString("0.00")+"   ^V(arrows)");
			}
			if(plctrl.showdebug==true){
				GUI.Label(new Rect (Screen.width-158, 300, Screen.width, 600), "Pk. received:"+prec+"\nPk. received/sec:"+precpsec+"\n\nBits received:"+bitsrec+"\nBits received/sec:"+bitsrecpsec);
			}
			if(isserver==true && nrplayers>1){
				GUI.Label(new Rect (470, 30, 800, 40), "(me)");
				GUI.Label(new Rect (500, 30, 800, 40), hostId+" <-> "+playername+"   (Host)");
				foreach(KeyValuePair<int,client> entry in clients) {
					// Looked up by the entry's connectionId, which is its allplayers key, not by
					// the transport id.
					if(allplayers[entry.Value.connectionId].isonline==true){
						GUI.Label(new Rect (500, 30+entry.Key*10, 800, 40+entry.Key*10), entry.Key+" <-> "+entry.Value.playerName);
					}
				}
			}
			if(isserver==false){
				GUI.Label(new Rect (470, 30+z*10, 800, 40+z*10), "(me)");
				GUI.Label(new Rect (500, 30+z*10, 800, 40+z*10), z+" <-> "+playername);
				foreach(KeyValuePair<int,client> entry in players) {
					GUI.Label(new Rect (500, 30+entry.Key*10, 800, 40+entry.Key*10), entry.Key+" <-> "+entry.Value.playerName);
				}
			}
		}
	}
	public void setscene(string type){//Call from container scene, to see when the scene was loaded and to update the script to see whats the next step if needed
		if(isserver==false){
			istryingtoconnect=false;
		}
		if(type=="game"){
			// The game scene must contain an object named PLAYER-1.
			plctrl=GameObject.Find ("PLAYER-1").GetComponent<PLAYER_PlayerControl>();
			if(isserver==true){
				scenewasloaded=true;
				neterror.text=string.Empty;
			}
			else{
				infoserver="Host:"+ipadress;
				neterror.text=string.Empty;
				scenewasloaded=true;
				// The host reads the name from field 2 and the position from fields 3 to 5. Field
				// 1 is the id it sent in ASKNAME.
				send("SETNAME|"+clientconnectionidfromhost+"|"+playername+"|"+plctrl.gameObject.transform.position.x.ToString("0.00")+"|"+plctrl.gameObject.transform.position.y.ToString("0.00")+"|"+plctrl.gameObject.transform.position.z.ToString("0.00"),"reli");
			}	
		}
		if(type=="menu"){
			scenewasloaded=false;
		}
		
	}

	void Update () {
		fpscount();
		if(isstarted==true){
			messagecount();
		}
		if(Input.GetKeyDown(KeyCode.P)){
			ping=Time.time;
			send("PINGING|test","reli","all");
		}
		// Six-second join timeout. istryingtoconnect is cleared by setscene once the game scene
		// arrives.
		if(istryingtoconnect==true && waitfordisconnect>0){
			waitfordisconnect=waitfordisconnect-Time.deltaTime;
		}
		if(istryingtoconnect==true && waitfordisconnect<0){
			StopClient();
			neterror.text="Connection timed out";
			return;
		}
		// Drains every queued event this frame. It stops on Nothing, or when a handler sets
		// isstarted to false.
		while(isstarted==true){ //Every event that has arrived is handled this frame
			byte error;
			int outHostId;
			int outConnectionID;
			int outChannelID;
			// 1024 bytes hold at most 512 UTF-16 characters per message.
			byte[] buffer = new byte[1024];
			int bufferSize = 1024;

			int datsize;
			NetworkEventType nwReceivedAction=NetworkTransport.Receive(out outHostId, out outConnectionID, out outChannelID, buffer, bufferSize, out datsize, out error);
			if(nwReceivedAction==NetworkEventType.Nothing) break;
			if(isserver==true){
				switch (nwReceivedAction)
				{
				case NetworkEventType.ConnectEvent:
					initplayer(outConnectionID);
					break;
				case NetworkEventType.DataEvent:
					string msg = Encoding.Unicode.GetString(buffer, 0, datsize);
					prec++;
					// The "bits" counters add two per character, which is the byte size of the
					// UTF-16 message.
					bitsrec=bitsrec+msg.Length*2;
					sumbitsrecpsec=sumbitsrecpsec+msg.Length*2;
					sumprecpsec++;
					decodemessageserver(msg, outConnectionID);
					break;
				case NetworkEventType.DisconnectEvent:
					deleteplayer(outConnectionID);
					break;
				}
			}
			else{
				switch (nwReceivedAction)
				{
				case NetworkEventType.DataEvent:
					string msg = Encoding.Unicode.GetString(buffer, 0, datsize);
					prec++;
					bitsrec=bitsrec+msg.Length*2;
					sumbitsrecpsec=sumbitsrecpsec+msg.Length*2;
					sumprecpsec++;
					decodemessageclient(msg);
					break;
				case NetworkEventType.DisconnectEvent:
					StopClient();
					neterror.text="Disconnected from server.";
					break;
				}
			}
		}
	}
	/// <summary>
	/// Averages the instantaneous frame rate over about one second. The frame that ends the window
	/// is not counted.
	/// </summary>
	void fpscount(){
		fpscdown=fpscdown-Time.deltaTime;
		if(fpscdown<0){
			fps=fpssum/fcounter;
			fcounter=0;
			fpssum=0;
			fpscdown=1;
		}
		else{
			fpssum=fpssum+(1/Time.deltaTime);
			fcounter=fcounter+1;
		}
	}
	/// <summary>
	/// Publishes the per-second sums about once a second, then restarts them.
	/// </summary>
	void messagecount(){
		countdown=countdown-Time.deltaTime;
		if(countdown<0){
			bitsrecpsec=sumbitsrecpsec;
			bitssentpsec=sumbitssentpsec;
			precpsec=sumprecpsec;
			psentpsec=sumpsentpsec;
			sumbitsrecpsec=0;
			sumbitssentpsec=0;
			sumprecpsec=0;
			sumpsentpsec=0;
			countdown=1;
		}
	}

	public void StartServer(){ //Start the server
		isserver=true;

		//See NetworkTransportIntro at unity
		NetworkTransport.Init();
		ConnectionConfig config = new ConnectionConfig();
		// The client adds the same two channels in the same order, so the channel ids match on
		// both ends.
		reliableChannel=config.AddChannel(QosType.Reliable);
		unreliableChannel=config.AddChannel(QosType.Unreliable);
		HostTopology topology = new HostTopology(config, maxconnections);
		// All sends use hostId, so the websocket host only receives.
		hostId = NetworkTransport.AddHost(topology, port, null);
		webhostID = NetworkTransport.AddWebsocketHost(topology, port, null);
		//Sefine which text to show
		if(newgame==true && gametype==2){neterror.text="Starting game...";}
		if(newgame==true && gametype!=2){neterror.text="Starting server...";}
		if(newgame==false && gametype==2){neterror.text="Loading game...";}
		if(newgame==false && gametype!=2){neterror.text="Loading server...";}
		//Last step
		isstarted=true;
		infoserver="   I am the host.";
		myip=Network.player.ipAddress.ToString();
		SceneManager.LoadScene("My Game", LoadSceneMode.Single);
	}
	public void StopServer(){
		infoserver=string.Empty;
		isstarted=false;
		scenewasloaded=false;
		SceneManager.LoadScene("Main Menu", LoadSceneMode.Single);
		NetworkTransport.Shutdown();
		clients.Clear(); //Their connections and bodies are gone with the server and the game scene
		nrplayers=1;
	}

	/// <summary>
	/// A join gets two ids: the transport connid (key in clients) and totalnrofplayers (key in
	/// allplayers). Only connid is told to the client and used in the messages.
	/// </summary>
	public void initplayer(int connid){ //When someone connects, add him to the list, give him a name(ID)
		nrplayers++; //Tally nr of players
		totalnrofplayers++;
		client bufferplayer = new client();
		//Create new client in clients structure
		bufferplayer.connectionId=totalnrofplayers; //So total nr of players will not reset
		bufferplayer.playerName="Temporary";
		// A placeholder body at a fixed spot. It stays unannounced (isonline false) until SETNAME
		// gives its name and position.
		bufferplayer.body = Instantiate(bodyprefab, new Vector3(0f,1.3f,5f), Quaternion.identity);
		bufferplayer.body.transform.parent=GameObject.Find("LIST-Players").transform;
		clients.Add(connid, bufferplayer);
		bufferplayer=new client();
		bufferplayer.playerName="Temporary";
		bufferplayer.playerid=totalnrofplayers;
		bufferplayer.ishost=false;
		bufferplayer.isonline=true;
		allplayers.Add(totalnrofplayers,bufferplayer);
		// The client needs this id before it loads the game scene and sends SETNAME.
		send ("ASKNAME|"+connid,"reli",connid); //When connecting to a host, client will get the id(id in host dictionary structure) from this message
		send("ALLOWJO|","reli", connid); //Send a message to alow for joining
	}

	#region COMM HOST---------------------
	
		public void send(string message, string channeltype, string all){ //Function used for sending to all clients
			foreach(KeyValuePair<int,client> entry in clients){ //For each client send the updates
				send(message,channeltype,entry.Key); //For each client(outside this function)  send the message
			}
			// The host shows its own ship chat by decoding it locally with connection 0.
			if(message.StartsWith("SHPCHAT")){
				decodemessageserver(message, 0);
			}
		}
		public void send(string message, string channeltype, int conid){ //Function used for sending to specific clients
			psent++;
			bitssent=bitssent+message.Length*2;
			sumbitssentpsec=sumbitssentpsec+message.Length*2;
			sumpsentpsec++;
			//Find out the chanel we need to send to
			int deschannel=1;
			if(channeltype=="reli"){
				deschannel=reliableChannel;
			}
			if(channeltype=="unreli"){
				deschannel=unreliableChannel;
			}
			//Encoding the message to bytes
			byte[] bytebuffer = Encoding.Unicode.GetBytes(message);
			//Sending once we encoded it to bytes
			NetworkTransport.Send(hostId, conid, deschannel, bytebuffer, message.Length*2, out error);
			if(error.ToString()!="0"){
				plctrl.notificationupdate("Error index: "+error);
			}
		}

		/// <summary>
		/// conneid 0 stands for the host's own messages.
		/// </summary>
		public void decodemessageserver(string message, int conneid){
			string[] buffer; 			//Split message to act
			buffer=message.Split('|'); 	//in respect on incoming
				
			if(buffer[0]=="SETNAME"){ //Set name for each client
				// Checked before any state change. The disconnect then reaches deleteplayer, which
				// returns early because the entry was never announced.
				if(banned.Contains(buffer[2])){ //A banned name is refused
					NetworkTransport.Disconnect(hostId, conneid, out error);
					return;
				}
				clients[conneid].playerName=buffer[2];
				clients[conneid].isonline=true; //Announced to the others from here on
				clients[conneid].body.transform.position = new Vector3(float.Parse(buffer[3]),float.Parse(buffer[4]),float.Parse(buffer[5]));
				send ("WELCOME|","reli",conneid); //Sets the connection id as an identifier for the client side - the one the server gives
				decodemessageclient(message);
				// Only announced clients are told. A client still joining finds him in its own
				// GETPLAY later.
				foreach(KeyValuePair<int,client> entry2 in clients) {
					if(entry2.Key!=conneid && entry2.Value.isonline){ //Only announced clients: one still joining finds him in its own player list
						send ("HASCONN|"+(conneid)+"|"+buffer[2],"reli",entry2.Key); //Ask the other clients to add the new client for movement updating
					}
				}
				//Send player list
				string playersmessage="GETPLAY|"+nrplayers+"|0|"+playername+"   (Host)|"+plctrl.gameObject.transform.position.x.ToString("0.00")+"|"+plctrl.gameObject.transform.position.y.ToString("0.00")+"|"+plctrl.gameObject.transform.position.z.ToString("0.00");
				foreach(KeyValuePair<int,client> entry2 in clients) {
					if(entry2.Value.isonline) //One still joining is announced to him later by HASCONN
					playersmessage=playersmessage+"|"+entry2.Key+"|"+entry2.Value.playerName+"|"+entry2.Value.body.transform.position.x.ToString("0.00")+"|"+entry2.Value.body.transform.position.y.ToString("0.00")+"|"+entry2.Value.body.transform.position.z.ToString("0.00");
				}
				send (playersmessage,"reli",conneid);
			}
			if(buffer[0]=="SHPCHAT"){
				plctrl.notificationupdate("Ship: "+buffer[1]);
			}
			if(buffer[0]=="PUBPCHA"){ //Public chat from a client: show it and pass it on to the others
				plctrl.notificationupdate(buffer[1]+": "+buffer[2]);
				foreach(KeyValuePair<int,client> entry in clients){
					if(entry.Key!=conneid){
						send(message,"reli",entry.Key);
					}
				}
			}
			if(buffer[0]=="PRIPCHA"){ //PRIPCHA|from|text|to: private chat, passed to the player named last (0 is the host itself)
				// findclient returns -1 when no client has that name.
				int to=findclient(buffer[3]);
				if(buffer[3]==playername){
					decodemessageclient(message);
				}
				else if(to>0){
					send(message,"reli",to);
				}
				else if(conneid==0){
					plctrl.notificationupdate("No player named "+buffer[3]+".");
				}
				else{
					send("SRVCHAT|No player named "+buffer[3]+".","reli",conneid);
				}
			}
			if(buffer[0]=="PINGOUT"){
				plctrl.notificationupdate((Time.time-ping).ToString("0.000"));
			}
			if(buffer[0]=="UPPOSPL"){
				plctrl.notificationupdate("rec from client:"+message);
				int conid;
				// UPPOSPL|id|px|py|pz|rx|ry|rz. The id must be the sender's own connection.
				if(buffer.Length<8 || !int.TryParse(buffer[1], out conid) || conid!=conneid || !clients.ContainsKey(conid) || !clients[conid].isonline){
					return; //A client may only update its own body, once it is announced
				}
				float px, py, pz, rx, ry, rz;
				if(!float.TryParse(buffer[2], out px) || !float.TryParse(buffer[3], out py) || !float.TryParse(buffer[4], out pz) ||
				   !float.TryParse(buffer[5], out rx) || !float.TryParse(buffer[6], out ry) || !float.TryParse(buffer[7], out rz)){
					return;
				}
				clients[conid].body.transform.position = new Vector3(px,py,pz);
				clients[conid].body.transform.rotation = Quaternion.Euler(rx,ry,rz);
				// Also echoed to the sender, whose decoder ignores its own id.
				send(message,"unreli","all"); //Head does not need to be sent separately, can be deduced
			}
		}
		public int findclient(string name){ //Connection id of the client with that name, -1 if none
			foreach(KeyValuePair<int,client> entry in clients){
				if(entry.Value.playerName==name){
					return entry.Key;
				}
			}
			return -1;
		}
		/// <summary>
		/// Matches the first client with exactly that name. A ban is added even when nobody has
		/// that name, and it is kept in memory only.
		/// </summary>
		public bool kick(string name, bool ban){ //Disconnect a client by name; a banned name is refused while the host runs
			if(ban==true){
				banned.Add(name);
			}
			int conid=findclient(name);
			if(conid<0){
				return false;
			}
			NetworkTransport.Disconnect(hostId, conid, out error);
			return true;
		}
		public void deleteplayer(int conid){ //Delete the player when he disconnects
			nrplayers--;
			// Read before the entry is removed below.
			string name=clients[conid].playerName;
			allplayers[clients[conid].connectionId].isonline=false;
			bool announced=clients[conid].isonline;
			Destroy(clients[conid].body);
			clients.Remove(conid);
			if(announced==false){
				return; //Never named (a refused or unfinished join): nobody was told of him
			}
			send ("HASDISC|"+conid+"|"+name,"reli","all"); //Tell all other clients to delete him(Other side is to delete Host not player)
			// The host shows the notice too. The isserver check in decodemessageclient keeps it
			// from touching players.
			decodemessageclient("HASDISC|"+conid+"|"+name);
		}

	#endregion
		
#region COMM CONTROL------------------
/// <summary>
/// A pending attempt is torn down first, since the transport is initialised again below.
/// </summary>
public void StartClient(){ //Start the client
	if(istryingtoconnect==true){
		NetworkTransport.Disconnect(hostIdcl, clientconnectionId, out error);
		NetworkTransport.Shutdown();
	}
	
	isserver=false;
	NetworkTransport.Init();
	ConnectionConfig config = new ConnectionConfig();
	reliableChannelcl=config.AddChannel(QosType.Reliable);
	unreliableChannelcl=config.AddChannel(QosType.Unreliable);

	HostTopology topology = new HostTopology(config, maxconnections);

	// Port 0 lets the system pick the local port.
	hostIdcl = NetworkTransport.AddHost(topology, 0);

	// Connect only starts the attempt. The join then goes on through ASKNAME and ALLOWJO, or ends
	// at the timeout in Update.
	clientconnectionId=NetworkTransport.Connect(hostIdcl, ipadress, port, 0, out error); //Trying to connect to server
	NetworkError errorr=(NetworkError)error;
	if (errorr != NetworkError.Ok)
	{
		Debug.LogError(string.Format("Unable to connect to {0}:{1}, Error: {2}", ipadress, port, errorr));
		neterror.text=string.Format("Unable to connect to {0}:{1}, Error: {2}", ipadress, port, errorr);
		NetworkTransport.Disconnect(hostIdcl, clientconnectionId, out error);
		NetworkTransport.Shutdown();
	}
	else{
		isstarted=true;
		istryingtoconnect=true;
		neterror.text="Connecting to server...";
		waitfordisconnect=6f;
	}
	myip=Network.player.ipAddress.ToString();
}
public void StopClient(){ //Stop the client
	istryingtoconnect=false;	
		// The menu is reloaded only if a session was started, so a failed connect stays where it
		// is.
		if(isstarted==true){
			SceneManager.LoadScene("Main Menu", LoadSceneMode.Single);
		}
		isstarted=false;
		NetworkTransport.Disconnect(hostIdcl, clientconnectionId, out error);
		players.Clear(); //Their bodies went with the game scene
		scenewasloaded=false;
		NetworkTransport.Shutdown();
		infoserver=string.Empty;
}
#endregion

	#region COMM CLIENT-----------------------
		/// <summary>
		/// Uses the client socket and channel ids. The host's overloads use hostId.
		/// </summary>
		public void send(string message, string channeltype){ //Only intended for clients - since host has a different way of handeling ids
		psent++;
		bitssent=bitssent+message.Length*2;
		sumbitssentpsec=sumbitssentpsec+message.Length*2;
		sumpsentpsec++;
		//Find out the chanel we need to send to
		int deschannel=1;
		if(channeltype=="reli"){
			deschannel=reliableChannelcl;
		}
		if(channeltype=="unreli"){
			deschannel=unreliableChannelcl;
		}
		//Encoding the message to bytes
		byte[] bytebuffer = Encoding.Unicode.GetBytes(message);
		//Sending once we encoded it to bytes
		NetworkTransport.Send(hostIdcl, clientconnectionId, deschannel, bytebuffer, message.Length*2, out error);
		if(error.ToString()!="0"){
			plctrl.notificationupdate("Error index:"+error);
		}
	}
		public void decodemessageclient(string message){
			string[] buffer; //When recieving messages client side they are analyzed here, and acted upon
			buffer=message.Split('|'); //Note: this can probably be done better/faster
			if(buffer[0]=="ASKNAME"){
				clientconnectionidfromhost=int.Parse(buffer[1]);
			}
			if(buffer[0]=="GETPLAY"){
				// i<=Length-5 makes sure all five fields of a group exist. With two players the
				// Length is 12, so i is 2 and 7.
				for(int i=2; i<=buffer.Length-5; i=i+5){
					if(int.Parse(buffer[i])!=clientconnectionidfromhost){ //Don't add for your own client playere (only one body is needed, since he moves)
						client buff=new client();
						buff.connectionId=int.Parse(buffer[i]);
						buff.playerName=buffer[i+1];
						buff.body = Instantiate(bodyprefab, new Vector3(float.Parse(buffer[i+2]),float.Parse(buffer[i+3]),float.Parse (buffer[i+4])), Quaternion.identity);
						buff.body.transform.parent=GameObject.Find("LIST-Players").transform;
						players.Add(buff.connectionId, buff);
					}
				}
			// The count includes the receiver, hence the minus one.
			plctrl.notificationupdate("Receievd and spawned:"+(int.Parse(buffer[1])-1)+" players plus me.");
		}
		if(buffer[0]=="ALLOWJO"){
			// The game scene then calls setscene("game"), which sends SETNAME.
			SceneManager.LoadScene("My Game", LoadSceneMode.Single);
		}
		if(buffer[0]=="HASCONN"){ //New client connected for others to know
			plctrl.notificationupdate("Server:Player "+buffer[2]+"("+buffer[1]+") connected to the server.");
			if(isserver==false){
				client buff=new client();
				buff.connectionId=int.Parse(buffer[1]);
				buff.playerName=buffer[2];
				buff.body = Instantiate(bodyprefab, new Vector3 (0f,1.3f,5f), Quaternion.identity);
				players.Add(buff.connectionId, buff);
			}
		}
		if(buffer[0]=="HASDISC"){ //If client disconnected, destroy body
			plctrl.notificationupdate("Server:Player "+buffer[2]+" disconneted from the server.");
			if(isserver==false){
				// Only on a real client. The host has already removed the body from clients.
				Destroy(players[int.Parse(buffer[1])].body);
				players.Remove(int.Parse(buffer[1]));
				plctrl.notificationupdate("Destroied player "+buffer[2]+"("+buffer[1]+").");
			}
		}
		if(buffer[0]=="WELCOME"){
			plctrl.notificationupdate("Server:Welcome to the server!");
		}
		if(buffer[0]=="SRVCHAT"){
			plctrl.notificationupdate("Server: "+buffer[1]);
		}
		if(buffer[0]=="PUBPCHA"){
			plctrl.notificationupdate(buffer[1]+": "+buffer[2]);
		}
		if(buffer[0]=="PRIPCHA"){
			plctrl.notificationupdate("(Private)"+buffer[1]+": "+buffer[2]);
		}
		if(buffer[0]=="SHPCHAT"){
			plctrl.notificationupdate("Ship: "+buffer[1]);
		}
		if(buffer[0]=="UPPOSPL"){
			plctrl.notificationupdate("rec from host:"+message);
			int conid=int.Parse(buffer[1]);
			// Skips the echo of this player's own update.
			if(conid!=clientconnectionidfromhost){
				players[conid].body.transform.position = new Vector3(float.Parse(buffer[2]),float.Parse(buffer[3]),float.Parse(buffer[4]));
				players[conid].body.transform.rotation= Quaternion.Euler(float.Parse(buffer[5]),float.Parse(buffer[6]),float.Parse(buffer[7]));
			}
		}
		if(buffer[0]=="PINGING"){
			send ("PINGOUT","reli");
		}
	}
	#endregion

	#region OtherFunctions
		public void ambienton(bool yes){
			if(yes==true){
				plctrl.changelighting(3);
			}
			else{
				plctrl.changelighting(4);
			}
		}
	#endregion

	#region Preferences
		public void setres(int _restype, bool _fullsc, bool _alignation){
			restype=_restype;
			fullsc=_fullsc;
			alignation=_alignation;
			// restype must be below resindex, the number of filled rows.
			Screen.SetResolution(resolutions[restype,1], resolutions[restype,2], fullsc);
			if(alignation==false){
				// The window is moved a moment later, after Screen.SetResolution has applied the
				// new size.
				StartCoroutine(delayedsetpos());
			}
			loadpreferences("save");
		}
		public void setvolume(int _volsfx, int _volmusic, int _volvoice){
			volsfx=_volsfx;
			volmusic=_volmusic;
			volvoice=_volvoice;
			loadpreferences("save");
			// Music volume 0-100 maps to 0-0.2. For example, 50 gives 0.1.
			GetComponent<AudioSource>().volume=0.2f*(volmusic/100f);
		}
		public void setvsync(int _vsync){
			vsync=_vsync;
			QualitySettings.vSyncCount=vsync;
			loadpreferences("save");
		}
		public void setcamangle(int _camangle){
			camangle=_camangle;
			loadpreferences("save");
		}
		public void settexqual(int _textqual){
			textqual=_textqual;
			// 0 means full-size textures, and each step halves them.
			QualitySettings.masterTextureLimit=textqual;
			loadpreferences("save");
		}
		public void setantiali(int _antiali){
			antiali=_antiali;
			// 0, 1 and 2 give 0, 2 and 4 samples.
			QualitySettings.antiAliasing=(antiali*2);
			loadpreferences("save");
		}
		public void setshadres(int _shadres){
			shadres=_shadres;
			// Values outside 0-3 leave the shadow resolution as it was.
			if(shadres==0){
				QualitySettings.shadowResolution= ShadowResolution.Low;
			}
			if(shadres==1){
				QualitySettings.shadowResolution= ShadowResolution.Medium;
			}
			if(shadres==2){
				QualitySettings.shadowResolution= ShadowResolution.High;
			}
			if(shadres==3){
				QualitySettings.shadowResolution= ShadowResolution.VeryHigh;
			}
			loadpreferences("save");
		}
		IEnumerator delayedsetpos(){
			yield return new WaitForSeconds(.01f);
			windposscript.setpos(0,0);
		}

		/// <summary>
		/// "load" reads the file line by line in the exact order that the writer below uses.
		/// "save", or a missing file on load, rewrites the whole file. The two orders must change
		/// together.
		/// </summary>
		public void loadpreferences(string accestype){
			string path = string.Format("{0}{1}", Application.dataPath, "/Data/Settings");
			string[] lineoftxt = new string[50];
				
			if(File.Exists(path)==false){
				restype=resindex-1;
			}
			if(File.Exists(path)==true && accestype=="load"){ 
			using(System.IO.StreamReader file = new System.IO.StreamReader(path)){ //Closed even when a line does not parse
			// Each line is split on '='. A value containing '=' keeps only its part before that
			// '='.
			lineoftxt=file.ReadLine().Split('=');
			playername=lineoftxt[1];
			lineoftxt=file.ReadLine().Split('=');
				shipname=lineoftxt[1];
				lineoftxt=file.ReadLine().Split('=');
				playerhair=int.Parse(lineoftxt[1]);
				lineoftxt=file.ReadLine().Split('=');
				playerface=int.Parse(lineoftxt[1]);
				lineoftxt=file.ReadLine().Split('=');
				playercolor=int.Parse(lineoftxt[1]);
				lineoftxt=file.ReadLine().Split('=');
				playerid=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				gender=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				startingclass=int.Parse(lineoftxt[1]);
			// One line with ten values. Field 0 is the "#Stats" key.
			lineoftxt=file.ReadLine().Split('=');
				Sdeaths=int.Parse(lineoftxt[1]);
				Ssdisa=int.Parse(lineoftxt[2]);
				Ssdist=int.Parse(lineoftxt[3]);
				Squests=int.Parse(lineoftxt[4]);
				Sasteroids=int.Parse(lineoftxt[5]);
				Ssystems=int.Parse(lineoftxt[6]);
				Sraces=int.Parse(lineoftxt[7]);
				Srank=int.Parse(lineoftxt[8]);
				Sscore=int.Parse(lineoftxt[9]);
				Sreputation=int.Parse(lineoftxt[10]);
			// Skips the dashed separator line.
			lineoftxt=file.ReadLine().Split('=');
			lineoftxt=file.ReadLine().Split('=');
				restype=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				alignation=bool.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				fullsc=bool.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				volsfx=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				volmusic=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				volvoice=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				vsync=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				camangle=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				textqual=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				antiali=int.Parse(lineoftxt[1]);
			lineoftxt=file.ReadLine().Split('=');
				shadres=int.Parse(lineoftxt[1]);
			}
			}
			// Reads as (missing and load) or save.
			if(File.Exists(path)==false && accestype=="load" || accestype=="save"){
				// CreateText replaces any existing file.
				StreamWriter writer = File.CreateText(path);
						writer.WriteLine("#playername="+playername);
						writer.WriteLine("#shipname="+shipname);
						writer.WriteLine("#playerhair="+playerhair);
						writer.WriteLine("#playerface="+playerface);
						writer.WriteLine("#playercolor="+playercolor);
						writer.WriteLine("#playerid="+playerid);
						writer.WriteLine("#Gender="+gender);
						writer.WriteLine("#Class="+startingclass);
						writer.WriteLine("#Stats="+Sdeaths+"="+Ssdisa+"="+Ssdist+"="+Squests+"="+Sasteroids+"="+Ssystems+"="+Sraces+"="+
						Srank+"="+Sscore+"="+Sreputation);
						writer.WriteLine("---------------");
						writer.WriteLine("#restype="+restype);
						writer.WriteLine("#alignament="+alignation);
						writer.WriteLine("#fullscreen="+fullsc);
						writer.WriteLine("#Sfx Volume="+volsfx);
						writer.WriteLine("#Music Volume="+volmusic);
						writer.WriteLine("#Voice Volume="+volvoice);
						writer.WriteLine("#Vsync="+vsync);
						writer.WriteLine("#FieldOfView="+camangle);
						writer.WriteLine("#Texture quality="+textqual);
						writer.WriteLine("#AntiAliasing="+antiali);
						writer.WriteLine("#Shadow Resolution="+shadres);
						writer.Close();

			}
		}
	#endregion

	#region MyStructures
		/// <summary>
		/// Shared by the host lists (clients, allplayers) and the client list (players).
		/// </summary>
		public class client{
			/// <summary>
			/// In clients this holds the allplayers key. In players it holds the host's connection
			/// id for that player.
			/// </summary>
			public int connectionId; //Specific id(Host/Client) sent to clients
			public string playerName; //Their name read only by clients-defined by themselves
			public int playerid;
			public GameObject body; //Client body
			public GameObject head; //Client head

			public bool posupd; //Has positions of objects on ship been updated?
			//Both client and server
			public float health; //Control health
			public float food;
			public float water;
			public float sleep;
			public float toilet;
			public float morale;	

			public int equipment;

			public int[] inventory = new int[30]; //30 Slots for items

			public bool isonline;
			public bool ishost;

			public int sector;
			public float posx;
			public float posy;
			public float posz;
			public int rotx;
			public int roty;
			public int rotz;
		}
	#endregion

}
