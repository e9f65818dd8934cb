/*
 * Holds, in a static field, the id treated as currently playing; StopPlaying clears it.
 */
namespace PriviNix
{
    public static class AudioHelper
    {
        static string currentPlayingId;

        public static string GetCurrentPlayingId() => currentPlayingId;

        public static void StopPlaying() => currentPlayingId = null;
    }
}
