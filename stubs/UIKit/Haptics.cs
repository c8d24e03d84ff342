// Stand-in for the phone's haptic engine (iOS UIKit's feedback generators): a device that can't be
// had here, so each haptic prints what fired.
using System;

namespace UIKit
{
    public enum UIImpactFeedbackStyle
    {
        Medium
    }

    public enum UINotificationFeedbackType
    {
        Success,
        Error
    }

    public class UIImpactFeedbackGenerator
    {
        private readonly UIImpactFeedbackStyle style;

        public UIImpactFeedbackGenerator(UIImpactFeedbackStyle style)
        {
            this.style = style;
        }

        public void ImpactOccurred() => Console.WriteLine("[haptic] impact " + style);
    }

    public class UINotificationFeedbackGenerator
    {
        public void NotificationOccurred(UINotificationFeedbackType type) => Console.WriteLine("[haptic] notification " + type);
    }
}
