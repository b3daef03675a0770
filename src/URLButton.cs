using UnityEngine;
using System.Collections.Generic;

public class URLButton:MonoBehaviour
{
	
	//Android
	
	private string bundle;
	private string companyName;

	void Awake()
	{
		bundle = Application.bundleIdentifier;
	}

	//char separatirs to brackets encoding
	//'.'-%2E, '+'-%2B, ' '-%20
	void SetCompanyName()
	{
		List <string> companyList = new List<string>();
		companyList.Add("com.gamemaveric");
		companyList.Add("com.wildanimals");
		companyList.Add("com.blockygames");
		companyList.Add("com.games3dhere");
		companyList.Add("com.jackpotgame");
		companyList.Add("com.simulatorsw");
		companyList.Add("com.animalsimul");

		switch (companyList.IndexOf(bundle.Substring(0,15)))
		{
			case 0:{
				companyName = "Game+Mavericks";
				break;
			}
				
			case 1:{
				companyName = "Wild+Animals+World";
				break;
			}
			
			case 2:{
				companyName = "Blocky+Game+Studio";
				break;
			}
				
			case 3:{
				companyName = "3D+Games+Here";
				break;
			}
			
			case 4:{
				companyName = "JackPot+Games";
				break;
			}

			case 5:{
				companyName = "Simulators+World";
				break;
			}
			
			case 6:{
				companyName = "Animal+Simulators+Online";
				break;
			}
		}
		
	}

	public void FreeGamesBtn()
	{
		#if !UNITY_IOS && UNITY_ANDROID && !UNITY_STANDALONE

		SetCompanyName();
		
		if (Debug.isDebugBuild)
			Debug.Log (companyName);
		
		//for games from play-store
		Application.OpenURL ("market://search?q=pub:" + companyName);

		#endif
	}

	public void RateUs()
	{	

		#if !UNITY_IOS && UNITY_ANDROID && !UNITY_STANDALONE

		if (Debug.isDebugBuild)
			Debug.Log (bundle);
		
		Application.OpenURL ("market://details?id=" + bundle);
		#endif

		#if !UNITY_IOS && UNITY_STANDALONE && UNITY_EDITOR
		
		string editorBundle = "com.example.spinandrun";
		Debug.Log ("RateUs " + bundle);
		Application.OpenURL ("market://details?id=" + editorBundle);
		
		#endif

	}

}
