/*
 * Shows a loading backdrop and switches scenes by name, finding the instance through a lazily
 * cached scene lookup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Loading : MonoBehaviour
{

	public GameObject Back;
	public Slider Progress;

	static Loading instance;
	public static Loading Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<Loading>();
			}

			return instance;
		}


	}

	/// <summary>
	/// Turns the backdrop on, then loads the scene synchronously; the progress slider is not
	/// touched on this path.
	/// </summary>
	public static void LoadLevel(string LevelName)
	{
		Instance.Back.SetActive(true);
		SceneManager.LoadScene(LevelName);
	}



	IEnumerator cr_LoadLevel(string LevelName)
	{

		yield return new WaitForEndOfFrame();

		AsyncOperation ao = SceneManager.LoadSceneAsync(LevelName);

		while (!ao.isDone)
		{
			Progress.value = ao.progress;

			yield return null;
		}

		yield return null;

		ao.allowSceneActivation = true;



	}
}
