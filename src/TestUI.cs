/*
 * Test buttons that raise the player level, add gold, show the win screen with the current task's
 * reward, reset saved data, and refill the player's stats.
 */
using UnityEngine;

public class TestUI : MonoBehaviour
{
    public void GetLvl()
    {
        StaticData.PlayerLevel++;
        StaticData.Save();
    }

    public void GetGold()
    {
        StaticData.AddGold(1000);
    }

    public void Win()
    {
        var win_screen = MainConroller.Instance.win_screen;
        var task_controller = MainConroller.Instance.task_controller;
        win_screen.Show(task_controller
            .Current_task.reward);
    }

    public void ClearData()
    {
        StaticData.LoadDefault();
        MainConroller.Instance.Menu();
    }

    public void RefreshPlayer()
    {
        var player = PlayerController.Instance;

        // Only stats present as keys in StatLevels are refilled, and each one is set to its
        // maximum.
        foreach (StatType stat in StaticData.StatLevels.Keys)
        {
            player.Stats.SetCurrentValue(stat, player.Stats.GetMaxValue(stat));
        }
    }
}
