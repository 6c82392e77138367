/*
 * Drives a six-box PIN entry control in which each box, Pin1 to Pin6, holds one character. The
 * handlers move focus forward as a box fills and, for boxes two to six, back when it empties.
 * After each change they rebuild the bindable Pin string from all six boxes and recompute
 * IsFilled. A multi-character input into the first box is spread across the boxes, with
 * pastedValue telling the nested event from that trimming apart from normal typing. Setting Pin to
 * an empty or whitespace string from outside clears and unfocuses every box.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPinEntryView : ContentView
    {
        /// <summary>
        /// Set by CheckIsFilled after every box change.
        /// </summary>
        public static BindableProperty IsFilledProperty =
            BindableProperty.Create(
                nameof(IsFilled),
                typeof(bool),
                typeof(ConfirmationPinEntryView));

        /// <summary>
        /// Two-way by default, so the concatenated box text written by the handlers flows back to
        /// the bound source, and a blank source value flows in and clears the boxes.
        /// </summary>
        public static BindableProperty PinProperty =
          BindableProperty.Create(
            propertyName: "Pin",
            returnType: typeof(string),
            declaringType: typeof(ConfirmationPinEntryView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnPinPropertyChanged);
        public ConfirmationPinEntryView()
        {
            InitializeComponent();

            // Runs before the handlers are subscribed, so the clearing that OnPinPropertyChanged
            // does for this empty value cannot reach them. The default is null, so this assignment
            // is a change and does trigger the callback.
            Pin = string.Empty;
            Pin1.TextChanged += Pin1_TextChanged;
            Pin2.TextChanged += Pin2_TextChanged;
            Pin3.TextChanged += Pin3_TextChanged;
            Pin4.TextChanged += Pin4_TextChanged;
            Pin5.TextChanged += Pin5_TextChanged;
            Pin6.TextChanged += Pin6_TextChanged;
        }

        public bool IsFilled
        {
            get { return (bool)GetValue(IsFilledProperty); }
            set { SetValue(IsFilledProperty, value); }
        }

        public string Pin
        {
            get { return (string)GetValue(PinProperty); }
            set { SetValue(PinProperty, value); }
        }

        /// <summary>
        /// Only a non-null value that is empty or whitespace resets the boxes; null and any
        /// non-blank text leave them as they are.
        /// </summary>
        private static void OnPinPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ConfirmationPinEntryView;
            var newValueAsString = newValue as string;
            if (newValueAsString != null && string.IsNullOrWhiteSpace(newValueAsString))
            {
                // Boxes are cleared from last to first. Each clear that changes text fires that
                // box's handler, which moves focus to the previous box and rewrites Pin. Pin1 goes
                // last, so its handler sets Pin to an empty string, and the final Pin1.Unfocus
                // leaves no box focused.
                view.Pin6.Text = string.Empty;
                view.Pin6.Unfocus();
                view.Pin5.Text = string.Empty;
                view.Pin5.Unfocus();
                view.Pin4.Text = string.Empty;
                view.Pin4.Unfocus();
                view.Pin3.Text = string.Empty;
                view.Pin3.Unfocus();
                view.Pin2.Text = string.Empty;
                view.Pin2.Unfocus();
                view.Pin1.Text = string.Empty;
                view.Pin1.Unfocus();
            }
        }

        private void CheckIsFilled()
        {
            // Whitespace counts as empty, so a box holding only a space keeps IsFilled false.
            IsFilled = !string.IsNullOrWhiteSpace(Pin1.Text) &&
                       !string.IsNullOrWhiteSpace(Pin2.Text) &&
                       !string.IsNullOrWhiteSpace(Pin3.Text) &&
                       !string.IsNullOrWhiteSpace(Pin4.Text) &&
                       !string.IsNullOrWhiteSpace(Pin5.Text) &&
                       !string.IsNullOrWhiteSpace(Pin6.Text);
        }

        /// <summary>
        /// Holds the last multi-character text that reached Pin1, so the nested TextChanged raised
        /// when the handler trims Pin1 to one character can be recognised by its OldTextValue.
        /// </summary>
        private string pastedValue { get; set; }
        private void Pin1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // More than one character means something like a paste. Example: 482913 puts 4, 8, 2,
            // 9, 1, 3 into Pin1 to Pin6 and unfocuses Pin6. By contrast, "48 9" fills Pin1, Pin2
            // and Pin4 and leaves Pin3 untouched, because whitespace positions are skipped.
            if (e.NewTextValue.Length > 1)
            {
                pastedValue = e.NewTextValue;
                if (e.NewTextValue.Length >= 1 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(0, 1)))
                {
                    Pin1.Text = e.NewTextValue.Substring(0, 1);
                    Pin2.Focus();
                }
                else
                {
                    // A leading whitespace character is not kept: the box returns to its previous
                    // text, while the rest of the string is still spread out below.
                    Pin1.Text = e.OldTextValue;
                }
                if (e.NewTextValue.Length >= 2 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(1, 1)))
                {
                    Pin2.Text = e.NewTextValue.Substring(1, 1);
                    Pin3.Focus();
                }
                if (e.NewTextValue.Length >= 3 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(2, 1)))
                {
                    Pin3.Text = e.NewTextValue.Substring(2, 1);
                    Pin4.Focus();
                }
                if (e.NewTextValue.Length >= 4 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(3, 1)))
                {
                    Pin4.Text = e.NewTextValue.Substring(3, 1);
                    Pin5.Focus();
                }
                if (e.NewTextValue.Length >= 5 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(4, 1)))
                {
                    Pin5.Text = e.NewTextValue.Substring(4, 1);
                    Pin6.Focus();
                }
                if (e.NewTextValue.Length >= 6 && !string.IsNullOrWhiteSpace(e.NewTextValue.Substring(5, 1)))
                {
                    Pin6.Text = e.NewTextValue.Substring(5, 1);
                    Pin6.Unfocus();
                }
            }
            // Normal typing of one character. The nested event from trimming a paste has
            // OldTextValue equal to pastedValue, so it skips this branch.
            if (e.OldTextValue != pastedValue && e.NewTextValue.Length == 1)
            {
                Pin1.Text = e.NewTextValue;
                Pin2.Focus();
            }

            // Null box text concatenates as empty, so Pin holds only the filled boxes in order;
            // for example, 1 and 2 in the first two boxes give 12.
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
        private void Pin2_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A filled box hands focus to the next box and asks it to select one character. After
            // a deletion, an emptied box sends focus back to the previous box in the same way.
            // Pin3 to Pin5 follow this pattern.
            if (Pin2.Text.Length > 0)
            {
                Pin3.Focus();
                Pin3.SelectionLength = 1;
            }
            else { Pin1.Focus(); Pin1.SelectionLength = 1; }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
        private void Pin3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin3.Text.Length > 0)
            {
                Pin4.Focus();
                Pin4.SelectionLength = 1;
            }
            else { Pin2.Focus(); Pin2.SelectionLength = 1; }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
        private void Pin4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin4.Text.Length > 0)
            {
                Pin5.Focus();
                Pin5.SelectionLength = 1;
            }
            else { Pin3.Focus(); Pin3.SelectionLength = 1; }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
        private void Pin5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin5.Text.Length > 0)
            {
                Pin6.Focus();
                Pin6.SelectionLength = 1;
            }
            else { Pin4.Focus(); Pin4.SelectionLength = 1; }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
        private void Pin6_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Pin6.Text.Length > 0)
            {
                // The last box has no next box, so filling it only drops focus.
                Pin6.Unfocus();
                Pin6.SelectionLength = 1;
            }
            else { Pin5.Focus(); Pin5.SelectionLength = 1; }
            Pin = Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text + Pin5.Text + Pin6.Text;
            CheckIsFilled();
        }
    }
}
