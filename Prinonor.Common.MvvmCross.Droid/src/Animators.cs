/*
 * Swaps which of two views is shown, or fades a single view, using fade animators inflated from
 * resources. For a swap the fade-out runs first, and its end handler sets visibility and then
 * starts the fade-in, so the two fades never overlap.
 */
using System;
using Android.Content;
using Android.Views;
using Animator = Android.Animation.Animator;
using AnimatorInflater = Android.Animation.AnimatorInflater;

namespace Prinonor.Common.MvvmCross.Droid
{
	public static class Animators
	{
		public static void FadeOutAndOtherIn (this View protagonist, View antagonist, Context context, bool reverse, System.Action onFinishAction = null)
		{
			var fadeIn = AnimatorInflater.LoadAnimator (context, Resource.Animator.fadein);
			var fadeOut = AnimatorInflater.LoadAnimator (context, Resource.Animator.fadeout);

			// With reverse set the roles flip: antagonist fades out and protagonist fades in.
			fadeOut.SetTarget (reverse ? antagonist : protagonist);
			fadeIn.SetTarget (reverse ? protagonist : antagonist);
				
			fadeOut.AnimationEnd += (sender, args) => {
				if (!reverse) {
					protagonist.Visibility = ViewStates.Gone;
					antagonist.Visibility = ViewStates.Visible;
				} else {
					protagonist.Visibility = ViewStates.Visible;
					antagonist.Visibility = ViewStates.Gone;
				}
				// Hooked to the fade-in's end, so the callback runs only after both fades finish.
				if (onFinishAction != null)
					fadeIn.AnimationEnd += (o, eventArgs) => onFinishAction ();
					
				fadeIn.Start ();
			};
			fadeOut.Start ();
		}

		public static Animator FadeOut (this View protagonist, Context context)
		{
			var fadeOut = AnimatorInflater.LoadAnimator (context, Resource.Animator.fadeout);
			fadeOut.SetTarget (protagonist);
			fadeOut.AnimationEnd += (sender, args) => protagonist.Visibility = ViewStates.Gone;

			// Returned unstarted; the caller must call Start, and the view turns Gone only when
			// the animation ends.
			return fadeOut;
		}

		public static Animator FadeIn (this View protagonist, Context context)
		{
			var fadeIn = AnimatorInflater.LoadAnimator (context, Resource.Animator.fadein);
			fadeIn.SetTarget (protagonist);
			fadeIn.AnimationStart += (sender, args) => protagonist.Visibility = ViewStates.Visible;

			return fadeIn;
		}
	}
}
