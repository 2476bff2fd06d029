// Using directives
using System.Runtime.InteropServices;
using UnityEngine;

public class GameCenterBinding : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// "__Internal" binds these externs to native functions linked into the player binary itself,
    /// as on iOS, rather than to a separate library.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern bool gameCenterIsAvailable();

    [DllImport ("__Internal")]
    private static extern bool gameCenterIsPlayerLogged();

    [DllImport ("__Internal")]
    private static extern void gameCenterInit();
    
    [DllImport ("__Internal")]
    private static extern void gameCenterResetAchievements();
    
    [DllImport ("__Internal")]
    private static extern void gameCenterShowAchievements();

    /// <summary>
    /// The float is passed to the native side as is; no range check is done here or in
    /// SubmitAchievement.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern void gameCenterSubmitAchievement(string id, float fPercentComplete);
    
    [DllImport ("__Internal")]
    private static extern void gameCenterShowLeaderboard(string name);
    
    [DllImport ("__Internal")]
    private static extern void gameCenterSubmitScore(int score, string name);

    /// <summary>
    /// Every public wrapper first checks for the iPhone player, so on any other platform the
    /// queries return false, the actions do nothing, and the native entry points are never reached.
    /// </summary>
    public static bool IsGameCenterAvailable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return gameCenterIsAvailable();
        }
        return false;
    }

    public static bool IsGameCenterPlayerLogged()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return gameCenterIsPlayerLogged();
        }
        return false;
    }

    /// <summary>
    /// Init only forwards the call and keeps no state, so nothing here stops the other wrappers
    /// from being called before it.
    /// </summary>
    public static void Init()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterInit();
        }
    }

    public static void ResetAchievements()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterResetAchievements();
        }
    }

    public static void ShowAchievements()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterShowAchievements();
        }
    }

    public static void SubmitAchievement(string id, float fPercentComplete)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterSubmitAchievement(id, fPercentComplete);
        }
    }

    public static void ShowLeaderboard(string name)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterShowLeaderboard(name);
        }
    }

    /// <summary>
    /// The score and leaderboard name reach the native call unchanged.
    /// </summary>
    public static void SubmitScore(int score, string name)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameCenterSubmitScore(score, name);
        }
    }
}
