/*
 * Plays a movie texture with its audio, lets a press stop it, and loads the "Logo" scene once the
 * movie is no longer playing. m_bWait holds playback until PlayVideo is called. A resolution error
 * stops all of this and shows a quit prompt instead.
 */
using UnityEngine;

public class VideoPlayerScript : MonoBehaviour 
{
	public DelegateOnVideoStop m_EndCbk;
	public bool m_bWait;
	
	// --------------------------
	// Start
	// --------------------------
	void Start()
	{
        // Compute scene width and height
        GameSingleton.Instance.ManageResolution(true);
        
        if (SuperCamera.m_bResolutionError)
        {
            return;
        }

        if (!m_bWait)
        {
            PlayVideo();
        }
	}

    public void PlayVideo()
    {
        ((MovieTexture)gameObject.renderer.material.mainTexture).Play();
        gameObject.audio.Play();

        // Clearing m_bWait lets Update start checking the movie.
        m_bWait = false;
    }
	
	// --------------------------
	// Update
	// --------------------------
	void Update () 
	{
        if (m_bWait)
        {
            return;
        }

        if (SuperCamera.m_bResolutionError)
        {
            return;
        }
        
		// Check if video is finish
		if(((MovieTexture)gameObject.renderer.material.mainTexture).isPlaying)
        {
			// Skip video on touch
			if(Input.GetMouseButton(0))
			{
				((MovieTexture)gameObject.renderer.material.mainTexture).Stop();
			}
        }
        else
        {
            // Reached both when the movie ends and on the frame after a press stops it.
            Application.LoadLevel("Logo");
        }
	}

    public void SetWait()
    {
        m_bWait = true;
    }

    void OnGUI()
    {
        // Give a warning in case of minimum resolution not respected
        if (SuperCamera.m_bResolutionError)
        {
            Screen.showCursor = true;
            // Drawn on every GUI pass while SuperCamera.m_bResolutionError is set.
            GUI.Label(new Rect(Screen.width / 2f - 250, 100, 600, 100), LangManager.GetInstance().GetString("MIN_RESOL"));

            if (GUI.Button(new Rect(Screen.width / 2f - 100, 200, 200, 40), LangManager.GetInstance().GetString("str_title_btn_quit")))
            {
                Application.Quit();
            }
        }
    }

}
