using UnityEngine;

namespace VelneTix.Utilites
{
	public class GMSocialButtons:MonoBehaviour
	{
		[Header("Button refs")]
		public UnityEngine.UI.Button facebookButton;
		public UnityEngine.UI.Button vkButton;
		public UnityEngine.UI.Button privacyButton;

		[Tooltip("Ссылка на приложение для iOS")]
		public string ios_identifier; 

		[Tooltip("Заголовок приложения")]
		public string title;

		[Tooltip("Описание приложения")]
		public string description;

		/// <summary>
		/// Bundle на устройстве
		/// </summary>
		private string bundle;
		private string privacyButtonURL;

		private const string IOS_URL_CONSTANT_PART = "https://itunes.apple.com/ru/app/id";
		private const string ANDROID_URL_CONSTANT_PART = "https://play.google.com/store/apps/details?id=";

		void Start()
		{
			Debug.Log ("====> GMSocialButtons.Start");
			bundle = Application.bundleIdentifier;

			SetUpButton(privacyButton, GetPrivacyURL());
			SetUpButton(facebookButton, GetFacebookURL());
			SetUpButton(vkButton, GetVkURL());

			base.gameObject.transform.FindChild("SocialButtonsLayout").gameObject.active = false;


			#if UNITY_ANDROID && !UNITY_EDITOR
			AndroidJavaClass cls = new AndroidJavaClass("edu.Ka");
			cls.CallStatic("showKds","banner",7);

			#endif

			#if UNITY_ANDROID && !UNITY_EDITOR
			try{
				AndroidJavaClass moreGameCls = new AndroidJavaClass("com.ponygames.addwatchvideo.AddMoreGame");
				moreGameCls.CallStatic("GetUserInfoAdd");

			} catch {
				
				Debug.Log("====> btnBackGetMoreGameAdd==catch"); 
			}

			#endif

		}

		private void SetUpButton(UnityEngine.UI.Button button, string url)
		{
			Debug.Log ("====> GMSocialButtons.SetUpButton");
			button.onClick.AddListener(() => {
					Application.OpenURL(url);
					});
		}

		private string GetVkURL()
		{
			const string IS_FIRST_PARAM = "http://vkontakte.ru/share.php?";

			string vkURL = IS_FIRST_PARAM;
			vkURL += "url=";

			vkURL += "https://play.google.com/store/apps/details?id=";
			vkURL += bundle;

			if(!string.IsNullOrEmpty(title))
			{
				vkURL += "&title=";
				vkURL += title;
			}

			if(!string.IsNullOrEmpty(description))
			{
				vkURL += "&description=";
				vkURL += description;
			}

			return vkURL;
		}

		private string GetFacebookURL()
		{
			Debug.Log ("====> GMSocialButtons.GetFacebookURL");
			return "http://m.facebook.com/sharer.php?u=" + ANDROID_URL_CONSTANT_PART + bundle;
		}

		private string GetPrivacyURL()
		{
			Debug.Log ("====> GMSocialButtons.GetPrivacyURL");
			string companyBudle = bundle.Substring (0, 15);
			switch(companyBudle)
			{
			case "com.gamemaveric":
				return "http://velnetix.example/privacy/";
			case "com.wildanimals":
				return "http://privovan.example/privacy/";
			case "com.blockygames":
				return "http://telrora.example/privacy/";
			case "com.games3dhere":
				return "http://pelrera.example/privacy/";
			case "com.jackpotgame":
				return "http://freebelvonix.example/privacy/";
			}

			Debug.LogError ("VelneTix.Utilites.GMSocialButtons: Unknown account");
			return string.Empty;
		}
	}
}
