/*
 * Defines a lookless WPF control with one bindable Text property; its look comes from a default
 * style keyed to the BusyIndicator type.
 */
using System.Windows;
using System.Windows.Controls;

namespace iTraveller.SpinnerAnimation
{
    public class BusyIndicator : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BusyIndicator), new UIPropertyMetadata(null));

        static BusyIndicator()
        {
            // Without this override the control would use the style keyed to Control and show
            // nothing of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }
    }
}
