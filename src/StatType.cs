/// <summary>
/// Player stats, in the order StaticData.Init lists them; UpgradeBox.IncreaseStat gets the value as
/// an int from the upgrade buttons.
/// </summary>
public enum StatType
{
    health, hunger, energy, damage, armor, regenHp
}
