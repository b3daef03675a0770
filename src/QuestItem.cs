/*
 * At Start, makes eating this object's Food report it to the task controller and destroy it. It
 * also initializes its NPCBehaviour and reports that NPC's death to BotController. Setup runs
 * immediately, with no player distance check.
 */
using UnityEngine;

public class QuestItem : MonoBehaviour
{
    void Start()
    { 
        Food food = GetComponent<Food>();
        if (food != null)
        {
            food.OnEat += (Food obj) =>
            {
                MainConroller.Instance.task_controller.ItemEated(food);
                Destroy(gameObject);
            };
        }
        NPCBehaviour npc = GetComponent<NPCBehaviour>();
        if (npc != null)
        {
            npc.Init();
            npc.OnDeath += (NPCBehaviour obj) =>
            {
                BotController.Instance.OnNPCDie(npc);
            };
        }

    }
}
