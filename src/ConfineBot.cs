/*
 * Defers a bot's setup until the player first comes closer than canMoveWhenPlayerCloserThan. After
 * that, eating its Food reports it to the task controller and destroys it, and its NPCBehaviour is
 * initialized with its death reported to BotController.
 */
using UnityEngine;

public class ConfineBot : MonoBehaviour
{
    bool init;
    public float canMoveWhenPlayerCloserThan = 100;
    void Update()
    {
        // The init flag makes setup run once; until then the distance is measured every frame.
        if (PlayerIsNear && !init)
        {
            InitBot();
        }
    }

    bool PlayerIsNear { 
        get {
            return Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < canMoveWhenPlayerCloserThan;
        }
    }

    void InitBot()
    {
        Food food = GetComponent<Food>();
        if (food != null)
        {
            // The handler reports the captured food component, not its obj argument.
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
                npc.dontDestroy = false;
            };
        }
        init = true;
    }
}
