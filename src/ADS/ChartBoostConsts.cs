/*
 * Holds the app ID and app signature strings as compile-time constants in a static class.
 */
using UnityEngine;

namespace ADS
{
    public static class ChartBoostConsts
    {
        public const string APP_ID = "YOUR_CHARTBOOST_APP_ID";
        public const string APP_SIGNATURE = "YOUR_CHARTBOOST_APP_SIGNATURE";
    }
}
