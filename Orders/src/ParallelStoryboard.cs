/*
 * Starts every animation of the storyboard together and raises Ended once all have finished.
 * Animations left at their default target, easing or duration take the storyboard's values. Only
 * the borrowed duration is reset afterwards, so a later change to the storyboard's duration still
 * reaches them.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamanimation;

namespace Orders
{
    public class ParallelStoryboard : StoryBoard
    {
        public event EventHandler Ended;
        protected override async Task BeginAnimation()
        {
            var tasks = new Task[Animations.Count];
            var defaultDurationAnimations = new List<AnimationBase>();
            for (var i = 0; i < Animations.Count; i++)
            {
                var anim = Animations[i];

                if (anim.Target == null)
                {
                    anim.Target = Target;
                }

                if (anim.Easing == (EasingType)AnimationBase.EasingProperty.DefaultValue)
                {
                    anim.Easing = Easing;
                }

                if (anim.Duration == (string)AnimationBase.DurationProperty.DefaultValue)
                {
                    defaultDurationAnimations.Add(anim);
                    anim.Duration = Duration;
                }


                tasks[i] = Animations[i].Begin();
            }

            // If any animation faults, WhenAll rethrows, and both the duration reset and Ended are
            // skipped.
            await Task.WhenAll(tasks);

            foreach (var animation in defaultDurationAnimations)
            {
                animation.Duration = (string)AnimationBase.DurationProperty.DefaultValue;
            }

            Ended?.Invoke(this, EventArgs.Empty);
        }
    }
}
