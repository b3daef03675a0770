/*
 * Reports this object to the achievement controller when a Player-tagged collider enters its
 * trigger.
 */
using UnityEngine;

public class AchievementQuestFind : MonoBehaviour
{
    public AchievementController achievementController;

    private void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag == "Player")
        {
            achievementController.CheckFindObject(this.gameObject);
        }
    }
}
