using UnityEngine;

public class MyCard_SDK_Plugin : MonoBehaviour {
	
	#if UNITY_ANDROID
	AndroidJavaClass UnityPlayerInstance ;
	AndroidJavaObject UnityCurrentActivity  ;

	AndroidJavaClass MyCardSDKClass ;
	public string Game_ID = "YOUR_MYCARD_GAME_ID";
	public string Realm_ID = string.Empty; //world id
	public string Realm_Name = string.Empty;//world name
	public string Character_ID = string.Empty;//user id unity g_ID
	public string Character_Name  = string.Empty;//user id unity g_ID
	public string CompanySecurityKey = "YOUR_COMPANY_SECURITY_KEY";
	public bool   showDebugger = true;
	public bool   isTestServer = true; // if advancedSetting is off, SDK will use testServer, please follow the opinions of QA team to decide which server to use.
	string send_showDebugger=string.Empty;
	string send_isTestServer=string.Empty;
	
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
		else if (Input.GetKeyDown(KeyCode.Home))
			Application.Quit();
	}
	void Start(){
		UnityPlayerInstance = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		MyCardSDKClass = new AndroidJavaClass("tw.com.mycard.mycardsdk_unity.MainActivity");
		UnityCurrentActivity = UnityPlayerInstance.GetStatic<AndroidJavaObject>("currentActivity");
		
	}
	
	public void ChangeCharacter(string New_Character_ID,string New_Character_Name) {
		Character_ID = New_Character_ID;//process in background
		Character_Name  = New_Character_Name;//process in background
	}
	public void ChangeRealm(string New_Realm_ID,string New_Realm_Name) {
		Realm_ID  = New_Realm_ID;//process in background
		Realm_Name = New_Realm_Name;//process in background
	}
	public void MakeTransaction(string CP_TXid,string NTD,string Product_Desc){
		
		if (showDebugger)
			send_showDebugger = "true";
		else
			send_showDebugger = "false";
		
		if (isTestServer)
			send_isTestServer = "true";
		else
			send_isTestServer = "false";
		
		Debug.Log("Game_ID:" + Game_ID);
		MyCardSDKClass.CallStatic("StartWebView",CP_TXid,Product_Desc,NTD,Game_ID,Realm_ID,Realm_Name,Character_ID,Character_Name,CompanySecurityKey,send_showDebugger,send_isTestServer);
	}
	
	public void MakeTransaction(string CP_TXid,string NTD,string Product_Desc,string Billing_Mode){
		
		if (showDebugger)
			send_showDebugger = "true";
		else
			send_showDebugger = "false";
		
		if (isTestServer)
			send_isTestServer = "true";
		else
			send_isTestServer = "false";
		
		Debug.Log("Game_ID:" + Game_ID);
		MyCardSDKClass.CallStatic("StartWebView",CP_TXid,Product_Desc,NTD,Game_ID,Realm_ID,Realm_Name,Character_ID,Character_Name,Billing_Mode,CompanySecurityKey,send_showDebugger,send_isTestServer);
	}
#endif
}
