using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoBanner : MonoBehaviour
{
	public bool showOnStart = false;
	public float delay;
	public bool removeThisApp = false;
	public string bannerServerURL;
	protected string bannerAppURL;

	public Image uiBannerImg;
	protected Canvas CanvasBanner{get{return transform.GetComponentInParent<Canvas>();}}
	public struct CrossGame
	{
		public string img;
		public string bundle;
		public string iosId;
		
		public CrossGame(string _img,string _bundle,string _iosId = "")
		{
			img = _img;
			bundle = _bundle;
			iosId = _iosId;
		}

		public string GetUrl()
		{
			string s = string.Empty;

			#if !UNITY_IOS && UNITY_ANDROID && !UNITY_STANDALONE
			s = string.Format("market://details?id={0}",bundle);
			#endif

			#if UNITY_IOS
			s = string.Format("itms-apps://itunes.apple.com/app/id{0}",iosId);
			#endif

			return s;
			
		}
	}
	public List<CrossGame> tempBase = new List<CrossGame>();

	void Start()
	{
		if(showOnStart)
		{
			Show();
		}
		else
		{
			delay = -1;
		}
	}

	public void Show()
	{
		Debug.Log("====> CrossPromoBanner.Show");
		StartCoroutine(ShowBanner());
	}

	IEnumerator ShowBanner()
	{
		string os = "Default";
		
		#if !UNITY_IOS && UNITY_ANDROID && !UNITY_STANDALONE
		os = "android";
		#endif
		
		#if UNITY_IOS
		os = "ios";
		#endif

		yield return new WaitForSeconds(delay>0?delay:0.15f);

		string serverUrl = string.Format(bannerServerURL,GetCompanyName(),os);

		WWW www1 = new WWW(serverUrl);
		yield return www1;
		if(www1.text != string.Empty)
		{
			Init(www1.text);
			if(tempBase.Count == 0) yield break;

			int randomNum = Random.Range(0,tempBase.Count);
			WWW www = new WWW(tempBase[randomNum].img);
			yield return www;

			uiBannerImg.sprite = Sprite.Create(www.texture,new Rect(0,0,www.texture.width,www.texture.height),new Vector2(0.5f,0.5f));
			CanvasBanner.enabled = true;
			bannerAppURL = tempBase[randomNum].GetUrl();
		}
	}

	public void BtnBanner()
	{
		Debug.Log("OPEN "+ bannerAppURL);
		Application.OpenURL(bannerAppURL);

		CanvasBanner.enabled = false;
	}
	void Init(string _txtFile)
	{
		tempBase = new List<CrossGame>();
		string[] s = _txtFile.Split("\r\n"[0], "\r\n"[1]);
		for(int i=0;i<s.Length;i++)
		{
			if(s[i] != string.Empty)
			{
				string[] s2 = s[i].Split(';',',');
				if(s2.Length > 1) tempBase.Add(new CrossGame(s2[0],s2[1],s2.Length <= 2?string.Empty:s2[2]));
			}
			
		}
		RemoveThis();
	}

	void RemoveThis()
	{
		if(removeThisApp)
		{
			string b = Application.bundleIdentifier.ToLower();
			for(int i=0;i<tempBase.Count;i++)
			{
				if(tempBase[i].bundle.Equals(b))
				{
					tempBase.Remove(tempBase[i]);
					break;
				}
			}
		}
	}

	public string GetCompanyName()
	{
		return Application.bundleIdentifier.Split('.')[1];
	}

}
