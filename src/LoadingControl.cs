using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading screen: creates one manager a frame and shows how far it has got on the loading bar.
/// </summary>
public class LoadingControl : MonoBehaviour
{
    private const int NUMBER_OF_MANAGERS = 8;

    private int mManagerIndex = 0;
    private StatsBarAnimatedControl mStatsBarLoading;

    void Start()
    {
        GameObject goSliderLoading = GameObject.Find("SliderLoading");
        if (goSliderLoading != null)
        {
            mStatsBarLoading = goSliderLoading.GetComponent<StatsBarAnimatedControl>();
        }
    }

    void Update()
    {
        if (mManagerIndex < NUMBER_OF_MANAGERS)
        {
            KeyValuePair<float, string> managerCreated = SingletonMonoBehaviour<GameManager>.GetInstance().CreateManager(mManagerIndex);
            mManagerIndex++;

            if (mStatsBarLoading != null)
            {
                mStatsBarLoading.AddValue(managerCreated.Key);
                mStatsBarLoading.SetForcedLoadingText(managerCreated.Value);
            }
        }
    }
}
