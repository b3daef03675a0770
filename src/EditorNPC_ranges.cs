/*
 * Draws three diamonds one unit above this object in the Scene view: red for attack_range, green
 * for calm_down_distance and yellow for the aggro range, redrawn on every Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorNPC_ranges : MonoBehaviour
{
    public NPCBehaviour npc_behaviour;
    public NPCAutoBattleRange battle_range;

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor as well; a DrawLine with no duration lasts
    /// one frame, so all lines are redrawn each Update.
    /// </summary>
    void Update()
    {
        DrawAttack();
        DrawCalmDown();
        DrawBattleSerch();
    }

    /// <summary>
    /// The four lines join the points at distance r to the left, forward, right and back, which
    /// forms a square turned 45 degrees with corners r from the centre; e.g. attack_range 2 puts
    /// corners at (±2,1,0) and (0,1,±2) from the object. World axes are used, so the shape ignores
    /// the object's rotation.
    /// </summary>
    void DrawAttack()
    {
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * npc_behaviour.attack_range, Vector3.up + transform.position + Vector3.forward * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * npc_behaviour.attack_range, Vector3.up + transform.position + Vector3.back * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * npc_behaviour.attack_range, Vector3.up + transform.position + Vector3.right * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * npc_behaviour.attack_range, Vector3.up + transform.position + Vector3.left * npc_behaviour.attack_range, Color.red);
    }

    void DrawCalmDown()
    {
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance, Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance, Color.green);
    }

    void DrawBattleSerch()
    {
        // The range is stored squared, so its root gives the drawing radius; e.g. 16 draws at 4.
        var range = Mathf.Sqrt(battle_range.agrro_range_sqr);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * range, Vector3.up + transform.position + Vector3.forward * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * range, Vector3.up + transform.position + Vector3.back * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * range, Vector3.up + transform.position + Vector3.right * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * range, Vector3.up + transform.position + Vector3.left  * range, Color.yellow);
    }
}
