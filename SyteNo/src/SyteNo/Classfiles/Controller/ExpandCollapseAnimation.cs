/*
 * Animation that shows or hides a view. Type 0 makes the view visible as soon as the animation is
 * built; any other type sets it to Gone when the animation ends.
 */
using Android.Views;
using Android.Views.Animations;

namespace SyteNo.Classfiles.Controller
{
    /// <summary>
    /// shows (type 0) or hides (type 1) a view
    /// </summary>
    public class ExpandCollapseAnimation : Animation
    {
        private View animatedView;
        private int type;

        public ExpandCollapseAnimation(View view, int duration, int type)
        {
            Duration = duration;
            animatedView = view;
            this.type = type;
            if (type == 0)
            {
                view.Visibility = ViewStates.Visible;
            }
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            base.ApplyTransformation(interpolatedTime, t);
            // interpolatedTime reaches 1 only at the end, so hiding waits for the full duration,
            // which is given in milliseconds.
            if (interpolatedTime >= 1.0f && type != 0)
            {
                animatedView.Visibility = ViewStates.Gone;
            }
        }
    }
}
