/*
 * Contract exposing a video player's status and duration, both readable and writable.
 */
using System;

namespace FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }
}
