/*
 * Asset holding the reward entries and wheel tuning. GetRandItem picks a winning index, either
 * weighted by each entry's chance or uniformly, and GetReward maps an index back to its coin
 * count.
 */
using UnityEngine;
using Assets.RewardSpin.Script;

namespace VALRABEX.Plugins.RewardSpin {
    public class SpinWheelSetup : ScriptableObject
    {
        [Header ("Награды")]
        public RewardItem[] rewardsList;

        [Header ("Скорость вращения")]
        public int speed;

        [Header ("Границы продолжительности вращения")]
        public int spinDurationMin;
        public int spinDurationMax;

        [Header ("Использовать ли шансы")]
        public bool useChances = true;

        public int GetReward (int id)
        {
            return rewardsList[Mathf.Clamp(id, 0, rewardsList.Length)].count;
        }
        
        public int GetRandItem ()
        {
            if (useChances) {
                int totalChanceSum = GetTotalChanceSum ();
                int rand = Random.Range (0, totalChanceSum);

                int leftSide = 0, rightSide = 0;
                for (int i = 0; i < rewardsList.Length; i++) {
                    // Each entry owns the half-open range from leftSide up to leftSide plus its
                    // chance; with chances 50, 30 and 20, the roll is 0 to 99, and a roll of 65
                    // falls in 50 to 80, returning index 1. An entry with chance 0 can never win.
                    if (leftSide <= rand && rand < leftSide + rewardsList[i].chance)
                    {
                        return i;
                    }

                    leftSide += rewardsList[i].chance;
                }
            } else {
                return UnityEngine.Random.Range(0, rewardsList.Length);
            }

            // Reached when the roll matches no range, such as when every chance is 0.
            return 0;
        }

        private int GetTotalChanceSum ()
        {
            int sum = 0;
            for (int i = 0; i < this.rewardsList.Length; i++) {
                sum += this.rewardsList [i].chance;
            }

            return sum;
        }
    }
}
