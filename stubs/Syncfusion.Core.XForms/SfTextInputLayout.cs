// Stand-in for Syncfusion.Core.XForms (not the real library). Wraps one input view (its XAML
// content) and shows ErrorText under it while HasError is true. It runs unlicensed and says so
// once on the device log.
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTextInputLayout)bindable).ShowInputView((View)oldValue, (View)newValue));

        public static readonly BindableProperty ShowHintProperty =
            BindableProperty.Create(nameof(ShowHint), typeof(bool), typeof(SfTextInputLayout), true);

        private readonly StackLayout layout;

        public SfTextInputLayout()
        {
            LicenseState.NoteControlCreated(nameof(SfTextInputLayout));

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            errorLabel.SetBinding(IsVisibleProperty, new Binding(nameof(HasError), source: this));

            this.layout = new StackLayout { Spacing = 0, Children = { errorLabel } };
            Content = this.layout;
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        /// <summary>
        /// The wrapped entry or editor.
        /// </summary>
        public View InputView
        {
            get => (View)GetValue(InputViewProperty);
            set => SetValue(InputViewProperty, value);
        }

        /// <summary>
        /// Whether the hint is shown; the app sets no hint text.
        /// </summary>
        public bool ShowHint
        {
            get => (bool)GetValue(ShowHintProperty);
            set => SetValue(ShowHintProperty, value);
        }

        private void ShowInputView(View oldView, View newView)
        {
            if (oldView != null)
            {
                this.layout.Children.Remove(oldView);
            }

            if (newView != null)
            {
                this.layout.Children.Insert(0, newView);
            }
        }
    }
}
