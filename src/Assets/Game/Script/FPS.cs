/*
 * Measures the frame rate over windows of real time and draws it in an on-screen box. Update
 * counts frames, and once more than updateInterval seconds have passed it divides the count by the
 * elapsed time and starts a new window.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    private double lastInterval;
    private int frames;
    public float fps;
    public int updateInterval = 1;

    void Start ()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }
    
    void Update ()
    {
        ++frames;

        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // For example, 61 frames over 1.02 s gives 59.80, which OnGUI shows with two decimals.
            fps = (float)((double)frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }

    void OnGUI ()
    {
        GUI.Box(new Rect (5, 5, 100, 20), fps.ToString("f2"));
    }
}
