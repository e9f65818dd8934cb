/*
 * States a video can be in: not ready, playing or paused.
 */
namespace FormsVideoLibrary
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
