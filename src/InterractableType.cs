/// <summary>
/// Enemy is a creature that can be struck or carried, Food is eaten; Eat marks a creature that is
/// plain food from the start (NPCBehaviour.Init).
/// </summary>
public enum InterractableType
{
    Enemy, Food, Ally, Eat
}
