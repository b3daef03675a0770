/*
 * Quest offer window. Opening it pauses the game and picks a random quest to describe. Accept
 * hands that quest to the quest controller and resumes play, while any cancel button just closes
 * the window and resumes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskGiverWindows : MonoBehaviour
{
    
    public Button AcceptQuest;
    public Button[] Cancels;

    public Text Description;

    /// <summary>
    /// Index into QuestsList chosen on each opening, so Accept creates the same quest the
    /// description shows.
    /// </summary>
    int _idQuest;

    public bool isAccept;

	void OnEnable()
	{
        MainConroller.Instance.Pause();

		// Cleared before adding, so reopening the window doesn't run Accept or CloseWindows more
		// than once per click.
		AcceptQuest.onClick.RemoveAllListeners();
		AcceptQuest.onClick.AddListener(Accept);

        foreach(var cancel in Cancels)
        {
            cancel.onClick.RemoveAllListeners();
            cancel.onClick.AddListener(CloseWindows);
        }

        _idQuest = MainConroller.Instance.quest_controller.RandomQuest();
        Description.text = MainConroller.Instance.quest_controller.QuestsList[_idQuest].description;
    }

    void CloseWindows()
    {
		MainConroller.Instance.Play(true);
        gameObject.SetActive(false);
    }

    void Accept()
    {
        // Stays true until a death handler, an eat handler or a completion clears it; while it is
        // true, TaskGiver won't open this window.
        isAccept = true;
        MainConroller.Instance.quest_controller.SetQuest(_idQuest);
        gameObject.SetActive(false);
        MainConroller.Instance.Play(true);
    }

}
