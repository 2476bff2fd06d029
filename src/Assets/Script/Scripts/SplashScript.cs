/*
 * Shows a splash image before the video. When splashes are enabled it holds the video player,
 * turns the sprite black, loads the "Splash" texture, and after SPLASH_TIME seconds starts the
 * video and hides itself.
 */
using UnityEngine;
using System.Collections;

public class SplashScript : MonoBehaviour 
{
    public VideoPlayerScript videoPlayer;
	public Sprite BlackSprite;
    
    // Splash scene start time
    public float fStartTime = -1.0f;

    public float SPLASH_TIME = 5f;

	IEnumerator Start()
	{
		LangManager Lg = LangManager.GetInstance();
		GameSingleton pGame = GameSingleton.Instance;
		bool bEnable = pGame.m_GameSetting.bIsSplash;
		if(bEnable == true)
		{
            if( videoPlayer != null )
            {
                videoPlayer.SetWait();
            }
            
			Sprite sBkg = this.gameObject.GetComponent<Sprite>();

            // Set color at black to avoid white flash at scene loading
            sBkg.SetColor( Color.black );
			
			// The timer starts only after the texture coroutine finishes, so loading time is not
			// counted toward SPLASH_TIME.
			yield return StartCoroutine(Tools.LoadTextureFromExternal(sBkg, "Splash"));
			
			// Init splash scene timer
            fStartTime = Time.time;
		}
		else
		{
			// When splashes are disabled, SetWait is never called, so the player follows its own
			// m_bWait.
			gameObject.SetActiveRecursively(false);
		}
		if(BlackSprite != null)
		{
            BlackSprite.gameObject.SetActiveRecursively(false);
        }	
    }

    void Update()
    {
        // Check timer to start next scene
        if (fStartTime != -1.0f && Time.time - fStartTime > SPLASH_TIME)
        {
            // Reset to -1 so this branch fires only once.
            fStartTime = -1.0f;
            if (videoPlayer != null)
            {
                videoPlayer.PlayVideo();
            }

            gameObject.SetActiveRecursively(false);
        }
    }
}
