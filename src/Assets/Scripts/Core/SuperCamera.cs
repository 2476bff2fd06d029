using UnityEngine;

// The logical screen of the game: an orthographic camera where 1 unit is 1 pixel of a
// 1024x768 reference. The height is always the reference's 768; the width follows the
// aspect of the real screen (1024 on a 4:3 screen, more on a wider one).
public static class SuperCamera
{
	public const float REFERENCE_WIDTH = 1024.0f;
	public const float REFERENCE_HEIGHT = 768.0f;
	// Smallest real screen the game accepts (VideoPlayerScript shows MIN_RESOL below it)
	public const int MIN_SCREEN_WIDTH = 1024;
	public const int MIN_SCREEN_HEIGHT = 768;

	// The logical screen in pixels (x, y: its lower left corner, always 0)
	public static Rect ScreenSize = new Rect(0, 0, REFERENCE_WIDTH, REFERENCE_HEIGHT);
	// The real screen is smaller than the minimum
	public static bool m_bResolutionError = false;

	// The windowed / full screen option, as last applied
	public static bool m_bFullScreen = true;
	private static bool m_bIsInit = false;
	private static int m_nScreenWidth = -1;
	private static int m_nScreenHeight = -1;

	// Called every frame: follows the real screen's size and the full screen option
	public static void CheckFullScreen(bool bFullScreen)
	{
		// The first call always applies, so the full screen option is set once at start even if it
		// equals the default.
		if (!m_bIsInit || bFullScreen != m_bFullScreen)
		{
			CheckResolution(bFullScreen);
		}
		else if (Screen.width != m_nScreenWidth || Screen.height != m_nScreenHeight)
		{
			// A resize without an option change only recomputes the logical screen.
			UpdateScreenSize();
		}
	}

	// Applies the windowed / full screen option and computes the logical screen
	public static void CheckResolution(bool bFullScreen)
	{
		m_bIsInit = true;
		m_bFullScreen = bFullScreen;
		Screen.fullScreen = bFullScreen;
		UpdateScreenSize();
	}

	// A position in real screen pixels to the logical screen
	public static Vector2 RemapScreenPos(Vector2 vPos)
	{
		// On a 1080 pixel high screen the ratio is 768/1080, about 0.711, so real (540, 540) maps
		// to (384, 384).
		float fRatio = GetScreenRatio();
		return new Vector2(vPos.x * fRatio, vPos.y * fRatio);
	}

	// Logical pixels per real pixel
	private static float GetScreenRatio()
	{
		// Guards the division while the window has no height.
		if (Screen.height <= 0)
		{
			return 1.0f;
		}
		return REFERENCE_HEIGHT / (float)Screen.height;
	}

	private static void UpdateScreenSize()
	{
		m_nScreenWidth = Screen.width;
		m_nScreenHeight = Screen.height;
		m_bResolutionError = m_nScreenWidth < MIN_SCREEN_WIDTH || m_nScreenHeight < MIN_SCREEN_HEIGHT;
		if (m_nScreenWidth <= 0 || m_nScreenHeight <= 0)
		{
			ScreenSize = new Rect(0, 0, REFERENCE_WIDTH, REFERENCE_HEIGHT);
			return;
		}
		float fRatio = GetScreenRatio();
		// Example: a 1920x1080 screen gives 1920 * 0.711 = 1365.3 by 768.
		ScreenSize = new Rect(0, 0, m_nScreenWidth * fRatio, REFERENCE_HEIGHT);
	}
}
