/*
 * Stores farm prefab samples in two arrays, one per view side, and returns the one at the index
 * given by the FarmType value.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class FarmSamplesContainer : MonoBehaviour
    {
        [Tooltip("Order by FarmType enum")] [SerializeField] private GameObject[] _botFarmSamples;
        [Tooltip("Order by FarmType enum")] [SerializeField] private GameObject[] _topFarmSample;

        public GameObject GetFarmObjectSample(FarmType farmType, FarmViewSide farmViewSide)
        {
            switch (farmViewSide)
            {
                case FarmViewSide.Top:
                    // Both arrays must list prefabs in FarmType order and cover every value, or
                    // the index lookup throws.
                    return _topFarmSample[(int) farmType];
                case FarmViewSide.Bot:
                    return _botFarmSamples[(int) farmType];
                default:
                    // Any side other than Top or Bot is rejected.
                    throw new ArgumentOutOfRangeException(nameof(farmViewSide), farmViewSide, null);
            }
        }
    }
}
