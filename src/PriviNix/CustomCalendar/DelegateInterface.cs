/*
 * Contract for drawing on a SkiaSharp surface and for ending interactions from a set of points.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace CustomCalendar
{
    public interface IDrawableControlDelegate
    {
        void Draw(SKSurface surface, SKImageInfo info);
        void EndInteractions(IEnumerable<SKPoint> points);
    }
}
