/*
 * While this screen is enabled, both its button and MIBEVO_Show.IncentivizedComplited revive the
 * player; the static handler is removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeadScreen : MonoBehaviour
{
    public Button replatButton;

    void OnEnable()
    {
        // Clears earlier listeners so enabling the screen repeatedly does not stack handlers on
        // the button.
        replatButton.onClick.RemoveAllListeners();
        replatButton.onClick.AddListener(ButtonHandler);
        MIBEVO_Show.IncentivizedComplited += GiveReward;
    }

    void OnDisable()
    {
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
    }

    public void ButtonHandler()
    {
        Debug.Log("====> DeadScreen.ButtonHandler");
        GiveReward();
    }

    [ContextMenu("Revival")]
    void GiveReward()
    {
        MainConroller.Instance.player.Revival();
    }
}
