// Test-run stand-in for WPF's PresentationCore, which Mono does not have. It holds only the types
// and members that the code under test names, so that Mono can load that code; nothing is drawn.

namespace System.Windows.Media
{
    public abstract class Drawing
    {
    }

    public abstract class ImageSource
    {
    }

    public abstract class Brush
    {
        public double Opacity { get; set; } = 1.0;
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush Clone()
        {
            return (SolidColorBrush)MemberwiseClone();
        }
    }
}

namespace System.Windows.Input
{
    public enum MouseButton
    {
        Left,
        Middle,
        Right,
        XButton1,
        XButton2,
    }
}
