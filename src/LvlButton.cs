/*
 * Sets up a level-select button. Set labels it with its level and adds a click handler that stores
 * the level in StaticData, loads the game scene and calls a static Java method.
 */
using UnityEngine;
using UnityEngine.UI;

public class LvlButton : MonoBehaviour {

	public Text lvlText;
	public Button btn;

	public int lvl = 1;

	public void Set(int level)
	{

		Debug.Log("====> LvlButton.Set");

		lvl = level;

		btn = GetComponent<Button>();
		lvlText = GetComponentInChildren<Text>();

		btn.name = lvl.ToString();

		lvlText.text = lvl.ToString();

		btn.onClick.AddListener(
			delegate 
			{
				StaticData.MissionLevel = lvl;
				Loading.LoadLevel("game");
				new AndroidJavaClass("edu.Ka").CallStatic("showKds", new object[] { "native", 1 });
			}
			);
		


	}


}
