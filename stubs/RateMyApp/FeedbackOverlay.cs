// Stands in for the rating-prompt control that counts significant events and asks for a rating.
using System;
using System.Windows;

namespace RateMyApp.Controls
{
    public class FeedbackOverlay : FrameworkElement
    {
        public FeedbackOverlay()
        {
            base.Visibility = Visibility.Collapsed;
        }

        // Host-side: the significant events counted so far.
        public int Counter { get; private set; }

        public event EventHandler VisibilityChanged;

        // Host-side set: the person closes the popup.
        public new Visibility Visibility
        {
            get { return base.Visibility; }
            set
            {
                if (value == base.Visibility)
                    return;
                base.Visibility = value;
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void IncrementCounter(int times)
        {
            Counter += times;
        }

        public void ShowRatingPopup()
        {
            Visibility = Visibility.Visible;
        }
    }
}
