/*
 * Runs a one-off DoubleAnimation on any double property of an element, with an optional begin
 * time.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dratavo.Wpf.Controls
{
    public static class SimpleAnimation
    {
        /// <summary>
        /// For example, Fade(element, 1, 0, 250, UIElement.OpacityProperty,
        /// TimeSpan.FromSeconds(1)) holds for one second and then moves opacity from 1 to 0 over
        /// 250 ms. The storyboard is never returned, so callers cannot stop it, and the final value
        /// is held after it ends.
        /// </summary>
        public static void Fade(UIElement parent, double start, double end, int ms, object prop, TimeSpan? delay = null)
        {
            var story = new Storyboard();

            var animation = new DoubleAnimation
            {
                BeginTime = delay,
                From = start,
                To = end,
                Duration = new Duration(System.TimeSpan.FromMilliseconds(ms))
            };

            story.Children.Add(animation);

            Storyboard.SetTargetProperty(animation, new PropertyPath(prop));

            Storyboard.SetTarget(animation, parent);

            story.Begin();
        }
    }
}
