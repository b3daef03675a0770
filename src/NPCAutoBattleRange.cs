/*
 * Once a second, puts its NPC in battle state while the player is in range and in simple state
 * otherwise. It keeps doing so until the object is destroyed or deactivated.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(NPCBehaviour))]
public class NPCAutoBattleRange : MonoBehaviour {

    /// <summary>
    /// This is the squared range, so a 10-unit radius is set as 100.
    /// </summary>
    public float agrro_range_sqr;

    NPCBehaviour linked_npc;

    PlayerController player;

    IEnumerator Start() {
        WaitForSeconds update_period = new WaitForSeconds(1f);

        linked_npc = GetComponent<NPCBehaviour>();
        player = PlayerController.Instance;

        while(true) {
           
            if (Vector3.SqrMagnitude(player.position - transform.position) < agrro_range_sqr) {
                linked_npc.ToBattleState();
            } else {
                linked_npc.ToSimpleState();
            }
            yield return update_period;
        }
    }
}
