/*
 * Classifies the screen as landscape or portrait from its pixel size, and keeps static state so
 * that callers polling HasOrientationChanged can detect a switch between calls.
 */
using UnityEngine;

namespace Alvario.Modules.CrossPromotion
{
    public class OrientationHelper
    {
        public enum Orientation { Unknown, Landscape, Portrait }

        public static Orientation CurrentOrientation { get; protected set; }
        public static Orientation OldOrientation { get; protected set; }
        public static bool OrientationHasChanged { get; protected set; }

        public static bool IsLandscape { get; protected set; }
        public static bool IsPortrait { get; protected set; }
        /// <summary>
        /// Each call moves the current value into OldOrientation before sampling, so a change is
        /// reported only against the previous call; the first call always returns true because
        /// CurrentOrientation starts as Unknown.
        /// </summary>
        public static bool HasOrientationChanged()
        {
            OldOrientation = CurrentOrientation;
            CurrentOrientation = GetOrientation();
            OrientationHasChanged = (CurrentOrientation != OldOrientation);
            if (OrientationHasChanged)
            {
                if (CurrentOrientation == Orientation.Landscape)
                {
                    // The two flags are updated only when a change is detected, so both stay false
                    // until the first call.
                    IsLandscape = true;
                    IsPortrait = false;
                }
                else if (CurrentOrientation == Orientation.Portrait)
                {
                    IsLandscape = false;
                    IsPortrait = true;
                }
            }
            return OrientationHasChanged;
        }

        public static OrientationHelper.Orientation GetOrientation()
        {
            // Equal width and height, e.g. 1024x1024, counts as Landscape.
            return (Screen.width >= Screen.height) ? OrientationHelper.Orientation.Landscape : OrientationHelper.Orientation.Portrait;
        }
    }
}
