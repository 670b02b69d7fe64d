// Stands in for the Big Fish SDK's bfgRating: the "rate this app" prompts. There is no store page, so
// they are only logged.
using UnityEngine;

public static class bfgRating
{
    public static void mainMenuRateApp()
    {
        Debug.Log("bfgRating: mainMenuRateApp");
    }

    public static void mainMenuGiveFeedback()
    {
        Debug.Log("bfgRating: mainMenuGiveFeedback");
    }

    public static void userDidSignificantEvent()
    {
        Debug.Log("bfgRating: userDidSignificantEvent");
    }
}
