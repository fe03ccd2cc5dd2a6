/*
 * Plays a full-screen handheld video each time the PlayOpeningMovie event is sent. It uses the
 * path, background colour, control mode and scaling mode set in the inspector, and it listens from
 * Start until the object is destroyed.
 */
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{
    /// <summary>
    /// 出現大CG前的劇情動畫
    /// </summary>
    public string streamingAssetsVideoPath = "/Video/Eternal_Determination_1minver.mp4";
    public Color bgColor = Color.black;
    public FullScreenMovieControlMode fullScreenMovieControlMode = FullScreenMovieControlMode.Hidden;
    public FullScreenMovieScalingMode fullScreenMovieScalingMode = FullScreenMovieScalingMode.AspectFit;

    private void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.PlayOpeningMovie, OnPlayOpeningMovie);
    }

    private void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.PlayOpeningMovie, OnPlayOpeningMovie);
    }

    private void OnPlayOpeningMovie(params object[] args)
    {
        Handheld.PlayFullScreenMovie(streamingAssetsVideoPath, bgColor, fullScreenMovieControlMode, fullScreenMovieScalingMode);
    }
}
