/*
 * A singleton that persists across scenes and holds the web-service settings from the Inspector.
 * In Awake it adds one component per service to its own GameObject. The static properties read
 * through _instance, so they throw until the first instance has run Awake. Any later instance
 * destroys its GameObject instead.
 */
using UnityEngine;

public class QuameLia_Services : MonoBehaviour {

	public string webServiceUrl;
	public int gameId;
	public string gameGuid;
	public string apiKey;
	public string secretKey;
	public string authSalt;
	
	private QuameLia_Authenticate    authenticate    = null;
	private QuameLia_UserInfo        userInfo        = null;
	private QuameLia_ClanInfo        clanInfo        = null; 
	private QuameLia_SubmitStats     submitStats     = null;
	private QuameLia_Stats           stats           = null;
	private QuameLia_SubmitClanStats submitClanStats = null;
	private QuameLia_Servers         servers         = null;
	private QuameLia_CustomArenas    customArenas    = null;
	private QuameLia_Weapons		  weapons 		  = null;

	/// <summary>
	/// Set by the first instance to wake up; nothing here clears it.
	/// </summary>
	private static QuameLia_Services _instance = null;
	

	public void Awake() {
		// A second copy destroys its whole GameObject, not just this component, so other
		// components on that object go too.
		if (_instance != null)
		{//Duplicate
			Destroy(gameObject);
			return;
		}
		// Keeps the object across scene loads, so the service components and their running
		// coroutines survive.
		DontDestroyOnLoad (this);
		_instance = this;
		
		// The services act as coroutine hosts; QuameLia_Stats starts its upload loop in its own
		// Start, so sending begins once this object is active.
		this.authenticate     = gameObject.AddComponent<QuameLia_Authenticate>();
		this.userInfo         = gameObject.AddComponent<QuameLia_UserInfo>();      
		this.clanInfo         = gameObject.AddComponent<QuameLia_ClanInfo>();  
		this.submitStats      = gameObject.AddComponent<QuameLia_SubmitStats>();
		this.stats            = gameObject.AddComponent<QuameLia_Stats>();
		this.submitClanStats  = gameObject.AddComponent<QuameLia_SubmitClanStats>();
		this.servers		  = gameObject.AddComponent<QuameLia_Servers>();
		this.customArenas     = gameObject.AddComponent<QuameLia_CustomArenas>();
		this.weapons		  = gameObject.AddComponent<QuameLia_Weapons>();
	}
	
	public static string WebServiceUrl {
		get {
			return _instance.webServiceUrl;
		}
	}
	
	public static string SecretKey {
		get {
			return _instance.secretKey;
		}
	}

	public static string AuthSalt {
		get {
			return _instance.authSalt;
		}
	}
	
	public static QuameLia_Authenticate Authenticate {
		get {
			return _instance.authenticate;
		}
	}
	
	public static QuameLia_UserInfo UserInfo {
		get {
			return _instance.userInfo;
		}
	}
	
	public static QuameLia_ClanInfo ClanInfo {
		get {
			return _instance.clanInfo; 
		}
	}
	
	public static QuameLia_SubmitStats SubmitStats {
		get {
			return _instance.submitStats;
		}
	}
	
	public static QuameLia_Stats Stats {
		get {
			return _instance.stats;		
		}
	}
		
	public static QuameLia_SubmitClanStats SubmitClanStats {
		get {
			return _instance.submitClanStats;
		}
	}
	
	public static QuameLia_Servers Servers {
		get {
			return _instance.servers;
		}
	}

	public static QuameLia_CustomArenas CustomArenas {
		get {
			return _instance.customArenas;
		}
	}

	public static QuameLia_Weapons Weapons {
		get {
			return _instance.weapons;
		}
	}
}
