using UnityEngine;

// Attach this to any object to make a frames/second indicator.
//
// It counts the frames rendered during each second,
// so the display does not keep changing wildly.

public class FPSCounter : MonoBehaviour
{
    int fpscnt = 0;
	float timer = 0;
    int fps = 0;
    
    void Start()
    {
		fpscnt = 0;
		timer = 0;
		fps = 0;
    }

    void Update()
    {
		timer += Time.deltaTime;
        fpscnt++;
        // Counts frames over each full second; subtracting 1 keeps the leftover time so the next
        // window stays aligned.
        if (timer > 1)
        {
            timer -= 1;
            fps = fpscnt;
            fpscnt = 0;
        }
    }

    void OnGUI()
	{
		GUI.Box(new Rect(10, 60, 100, 25), "FPS: "+fps);
	}
}
