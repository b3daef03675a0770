using UnityEngine;
using UnityEngine.UI;
using FyberPlugin;

public class MIBEVO_Init:MonoBehaviour
{
	public bool test_ads = false;

	void Awake ()
	{

	}
}

public class MIBEVO_Show : MonoBehaviour {

	static bool first_time_shown; //this field indicates the first run of the system; if the ad is not there, the field will never be true
	public bool show_on_first_run; //should the ad be shown on the first run
	public static MIBEVO_Show Instance;
	public bool show_on_timer;
	public float timer = 240;
	float timer_val; 

	//опорные поля для окна "Самореклама"
	bool isPause;
	GameObject adCanvasGO; //ссылка на внутренний Canvas для окна
	Button fakeAdevertButton;
	Text  fakeAdevertText;

	//Events for ad success
	public static event System.Action IncentivizedComplited;
	public static event System.Action IncentivizedIncomplited;

	/// <summary>
	/// Indicates whether incentivized ad is available.
	/// </summary>
	public static bool IncentivizedAvailable {
		get
		{
			return true; //default
		}
	}

	void Awake() 
	{
		if(Instance==null) {
			// Only the first instance survives scene loads; later copies destroy themselves and
			// return before any setup, so setup runs once.
			DontDestroyOnLoad(this.gameObject);
			Instance= this; 
		}else if(Instance!=this){ 
			Destroy(this.gameObject);
			return;
		} 
		
		//Initializing select ads plugin
		InitializeInterstitial();
		InitializeIncentivized();

		//Inner ad window
		timer_val = timer;
		// The close button needs an EventSystem to receive clicks; a missing one is only logged.
		if (UnityEngine.EventSystems.EventSystem.current == null) {
			Debug.LogError("It seems that the scene doesn't have EventSystem.");
		}
		// The hierarchy must hold AdCanvas with FakeMessageText and CloseButton children; a
		// missing one fails here.
		adCanvasGO = transform.FindChild("AdCanvas").gameObject;
		fakeAdevertText = adCanvasGO.transform.FindChild("FakeMessageText").GetComponent<Text>();
		fakeAdevertButton = adCanvasGO.transform.FindChild("CloseButton").GetComponent<Button>();
		fakeAdevertButton.onClick.AddListener(() => {
			CloseFakeAd();
		});

		// The ad window starts hidden until ShowFakeAd activates it.
		CloseFakeAd();
	}

	//--INNER AD--

	void ShowFakeAd(string message){
		adCanvasGO.SetActive(true);
		fakeAdevertText.text = message;
	}
	
	void CloseFakeAd(){
		adCanvasGO.SetActive(false);
	}


	static void InitializeIncentivized ()
	{
	}
	
	void InitializeInterstitial ()
	{
	}

	void OnEnable() {
		if (Instance == this && show_on_first_run && !first_time_shown)
			ShowNow ();
	}

	void PauseOn ()
	{
		if (Time.timeScale == 0)
			isPause = true;
		Time.timeScale = 0;
		AudioListener.volume = 0;
	}

	void PauseOff ()
	{
		Time.timeScale = 1;
		if (isPause) {
			Time.timeScale = 0;
			isPause = false;
		}
		AudioListener.volume = 1;
	}

	void Update() {
		if (show_on_timer == false)
			return;
		
		timer_val-=Time.deltaTime;
		if (timer_val <=0) {
			ShowNow();
			return;
		}
	}
	
	/// <summary>
	/// Request the display of an interstitial ad to be presented in the application.
	/// </summary>
	public void ShowNow() {
		// Restarts the countdown at timer, 240 seconds by default.
		if (show_on_timer)
			timer_val = timer;

		if (Debug.isDebugBuild) {
			ShowFakeAd("Interstitial");
			return;
		}
	}
	
	/// <summary>
	/// Request the display of an incentivized ad to be presented in the application.
	/// </summary>
	public void ShowIncentivized() { 
		if (Debug.isDebugBuild) {
			ShowFakeAd("Incentivized");
			return;
		}
	}
}
