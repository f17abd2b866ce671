/*
 * Scales its Content with a pinch and shifts it with a pan once zoomed in. A pinch stores the
 * scale at its start in _startScale and multiplies it by the gesture's factor. A pan moves the
 * content only above scale 1, and a pinch ending at 1 recentres it.
 */
namespace PeltaVex.Controls
{
    /// <summary>
    /// Lets its content be zoomed with two fingers (1x to 4x) and moved while zoomed.
    /// </summary>
    public class PinchZoom : ContentView
    {
        private const double MaxScale = 4;

        private double _startScale = 1;

        public PinchZoom()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
            {
                return;
            }

            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = Content.Scale;
                    break;
                case GestureStatus.Running:
                    // With _startScale 2 and e.Scale 3 the product 6 is clamped to 4; anything
                    // below 1 becomes 1, so the content never shrinks below its laid-out size.
                    Content.Scale = Math.Clamp(_startScale * e.Scale, 1, MaxScale);
                    break;
                case GestureStatus.Completed:
                    if (Content.Scale <= 1)
                    {
                        Content.TranslationX = 0;
                        Content.TranslationY = 0;
                    }
                    break;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null || Content.Scale <= 1 || e.StatusType != GestureStatus.Running)
            {
                return;
            }

            // TotalX and TotalY count from the pan's start and are assigned, not added, so a new
            // pan places the content relative to its unshifted position.
            Content.TranslationX = e.TotalX;
            Content.TranslationY = e.TotalY;
        }
    }
}
