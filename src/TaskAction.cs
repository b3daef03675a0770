/// <summary>
/// What a mission or a quest asks of the player.
/// </summary>
public enum TaskAction
{
    Kill, Save, KillThemAll, Eat, Reach, Bring, Take, Grap, GrapEat, Sleep, TimeGrap
}
