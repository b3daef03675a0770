using UnityEngine;

/// <summary>
/// Something the player's search trigger can link: food, creatures and allies.
/// </summary>
public interface IInterractable
{
    InterractableType interractale_type { get; }
    MonoBehaviour GetMB();
}
