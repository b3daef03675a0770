public enum FoodType
{
    WaterSingle, WaterEndless, FoodSingle, FoodEndless
}
