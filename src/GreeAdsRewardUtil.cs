/*
 * Fetches the running Android activity from the Unity player class's static currentActivity field.
 */
using UnityEngine;

public class GreeAdsRewardUtil{

    public static AndroidJavaObject getCurrentActivity() {
        AndroidJavaClass playerClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
        return playerClass.GetStatic<AndroidJavaObject>( "currentActivity" );
    }
}
