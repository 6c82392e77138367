// Stand-in for the Android views' measure pass (not the real library): a rough size for the
// views whose size Xamarin.Forms asks the platform for, from their text and font size, so
// layouts can run. No pixels are drawn here.
using System;

namespace Xamarin.Forms.Platform.Android
{
    internal static class NativeMeasure
    {
        private const double CharacterWidth = 0.55;
        private const double LineHeight = 1.2;
        private const double InputHeight = 48;

        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(label.FormattedText?.ToString() ?? label.Text, label.FontSize, widthConstraint, 0, 0);
                case Button button:
                    return Text(button.Text, button.FontSize, widthConstraint, 32, InputHeight);
                case Editor editor:
                    return Fixed(Math.Max(InputHeight * 2, Text(editor.Text, editor.FontSize, widthConstraint, 0, 0).Request.Height), widthConstraint);
                case InputView _:
                    return Fixed(InputHeight, widthConstraint);
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case ProgressBar _:
                    return Fixed(4, widthConstraint);
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
        }

        private static SizeRequest Text(string text, double fontSize, double widthConstraint, double padding, double minimumHeight)
        {
            text = text ?? string.Empty;
            var lines = text.Split('\n');
            var longest = 0;
            foreach (var line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            var width = longest * fontSize * CharacterWidth + padding;
            var lineCount = lines.Length;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > padding && width > widthConstraint)
            {
                var available = widthConstraint - padding;
                lineCount = 0;
                foreach (var line in lines)
                {
                    lineCount += Math.Max(1, (int)Math.Ceiling(line.Length * fontSize * CharacterWidth / available));
                }
                width = widthConstraint;
            }
            var height = Math.Max(minimumHeight, lineCount * fontSize * LineHeight);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, fontSize + padding), height));
        }

        private static SizeRequest Fixed(double height, double widthConstraint)
        {
            var width = double.IsInfinity(widthConstraint) ? 200 : widthConstraint;
            return new SizeRequest(new Size(width, height), new Size(40, height));
        }
    }
}
