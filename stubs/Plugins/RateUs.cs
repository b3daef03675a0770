// Stand-in for the rating plug-in (AppAdvisory.VSRATE): the rating dialog is a log line.
using UnityEngine;

namespace AppAdvisory.VSRATE
{
    public static class RateUsManager
    {
        public static void ShowRateUsMessage() => Debug.Log("RateUsManager: rating dialog shown");
    }
}
