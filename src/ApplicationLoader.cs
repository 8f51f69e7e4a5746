/*
 * On start, plays the intro movie full screen, spawns the managers prefab and waits in a coroutine
 * until the managers are ready and the screen manager exists before showing the title screen. The
 * VideoFinished event fires a quarter second after start, or on a debug click, and switches the
 * display to landscape-only auto-rotation.
 */
using Core;

using System.Collections;
using UnityEngine;

using ToolkitUI.ScreenManagement;

public class ApplicationLoader : MonoBehaviour
{
    [SerializeField]
    private Managers m_ManagersPrefab = null;

    public event System.Action VideoFinished;

    private void Start()
    {
        VideoFinished += () =>
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToPortrait = false;
        };
        
        // Fires VideoFinished after 0.25 seconds of scaled time, however long the movie itself
        // runs.
        StartCoroutine(WaitForVideoEnd(0.25f));

        if (Debug.isDebugBuild)
        {
            // Debug builds let input cancel the movie, while release builds hide the movie
            // controls.
            Handheld.PlayFullScreenMovie("RalreliaLogos_AllalorUS.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        }
        else
        {
            Handheld.PlayFullScreenMovie("RalreliaLogos_AllalorUS.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        }

        Instantiate(m_ManagersPrefab);

        StartCoroutine(Initialize());
    }

    IEnumerator WaitForVideoEnd(float aDuration)
    {
        yield return new WaitForSeconds(aDuration);
        VideoFinished?.Invoke();
    }

    private IEnumerator Initialize()
    {
        yield return new WaitUntil(() => Managers.IsReady());

        Core.Managers.Load(true);

        yield return new WaitUntil(() => MonoSingleton<ScreenManager>.IsInstantiated);

        MonoSingleton<ScreenManager>.Instance.Show(EScreen.Title, EScreenHistory.None);
    }

    bool videoPlaying = false;

    private void Update()
    {
        if(Debug.isDebugBuild)
        {
            if(videoPlaying)
            {
                if(Input.GetMouseButtonDown(0))
                {
                    videoPlaying = false;
                    // Stops every coroutine on this object, including WaitForVideoEnd and
                    // Initialize if either is still waiting, before raising the event directly.
                    StopAllCoroutines();
                    VideoFinished();
                }
            }
        }
    }
}
