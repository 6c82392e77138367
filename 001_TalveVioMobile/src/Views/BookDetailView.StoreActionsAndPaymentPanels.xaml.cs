/*
 * Builds in code three view trees for the book detail page: a column of store actions, a credit
 * card payment panel and a TeleBirr payment panel. None of the methods sets a BindingContext, so
 * each binding path resolves against the context the returned view inherits from the page. The
 * buttons only forward taps to commands found there. Both panels bind the same close command,
 * terms flag and purchase flag, so they read and write the same state on that context.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.Views.Popups;
using System;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class BookDetailView : ContentPage
    {
        /// <summary>
        /// Returns a vertical stack whose children appear in the order listed. Only the shelf and
        /// buy buttons have visibility bindings, so the sample button, labels and indicator stay
        /// visible whatever the context's state.
        /// </summary>
        private View CreateStoreActions()
        {
            var addToShelfButton = new Button { Text = "Add to shelf" };
            addToShelfButton.SetBinding(Button.CommandProperty, "AddToShelfCommand");
            // IsVisibleProperty is the static bindable property inherited from VisualElement, so
            // binding it on a button controls that button rather than the page.
            addToShelfButton.SetBinding(IsVisibleProperty, "ShowAddToShelf");

            var buyButton = new Button { Text = "Buy" };
            // The buy button only toggles the payment window; the actual charge happens through
            // the pay commands in the panels below.
            buyButton.SetBinding(Button.CommandProperty, "TogglePaymentWindowCommand");
            buyButton.SetBinding(IsVisibleProperty, "ShowBuyButton");

            var sampleButton = new Button { Text = "Sample" };
            sampleButton.SetBinding(Button.CommandProperty, "SampleEbookCommand");

            var typeLabel = new Label();
            // The dotted paths here and in the panels walk through CurrentEbook. When that
            // property is null, the binding supplies no value instead of throwing.
            typeLabel.SetBinding(Label.TextProperty, "CurrentEbook.Type");

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

            var summaryLabel = new Label();
            summaryLabel.SetBinding(Label.TextProperty, "CurrentEbook.Summary");

            return new StackLayout
            {
                Children =
                {
                    addToShelfButton,
                    buyButton,
                    sampleButton,
                    typeLabel,
                    busyIndicator,
                    summaryLabel
                }
            };
        }

        /// <summary>
        /// The Grid puts the background and the content stack in the same cell, and the later child
        /// draws on top. A tap that misses the stack therefore lands on the background and closes
        /// the panel. The background tap, close button and cancel button give three ways to trigger
        /// the same close command.
        /// </summary>
        private View CreateCreditCardPaymentPanel()
        {
            var background = new BoxView();
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClosePaymentOptionsCommand");
            background.GestureRecognizers.Add(backgroundTap);

            var closeButton = new Button { Text = "Close" };
            closeButton.SetBinding(Button.CommandProperty, "ClosePaymentOptionsCommand");

            var cancelButton = new Button { Text = "Cancel" };
            cancelButton.SetBinding(Button.CommandProperty, "ClosePaymentOptionsCommand");

            var priceLabel = new Label();
            priceLabel.SetBinding(Label.TextProperty, "CurrentEbook.Price.PriceDisplay");

            var taxLabel = new Label();
            taxLabel.SetBinding(Label.TextProperty, "TaxDisplay");

            var totalLabel = new Label();
            totalLabel.SetBinding(Label.TextProperty, "TotalPrice");

            var termsCheckBox = new CheckBox();
            // CheckBox.IsChecked binds two-way by default, so ticking the box writes straight back
            // to AgreeToTermsOfSale on the context.
            termsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "AgreeToTermsOfSale");

            var termsLabel = new Label { Text = "Terms of sale" };
            var termsTap = new TapGestureRecognizer();
            // No CommandParameter is set, so the link command receives a null parameter when the
            // label is tapped.
            termsTap.SetBinding(TapGestureRecognizer.CommandProperty, "GotoLinkCommand");
            termsLabel.GestureRecognizers.Add(termsTap);

            var payButton = new Button { Text = "Pay with credit card" };
            // The pay button is not tied to the checkbox in this view. Whether agreement is
            // required depends on the command's CanExecute, which drives the button's enabled
            // state, or on the command's body.
            payButton.SetBinding(Button.CommandProperty, "PayWithCreditCardCommand");

            var purchaseIndicator = new ActivityIndicator();
            purchaseIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsPurchaseOngoing");
            // Binding IsVisible as well as IsRunning to the same flag hides the indicator when
            // idle, so it takes no room in the stack.
            purchaseIndicator.SetBinding(IsVisibleProperty, "IsPurchaseOngoing");

            return new Grid
            {
                Children =
                {
                    background,
                    new StackLayout
                    {
                        Children =
                        {
                            closeButton,
                            priceLabel,
                            taxLabel,
                            totalLabel,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = { termsCheckBox, termsLabel }
                            },
                            payButton,
                            purchaseIndicator,
                            cancelButton
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Repeats the credit card layout without the tax, total and cancel controls, so only the
        /// base price is shown. The panel can be closed from the background or the close button.
        /// </summary>
        private View CreateTeleBirrPaymentPanel()
        {
            var background = new BoxView();
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClosePaymentOptionsCommand");
            background.GestureRecognizers.Add(backgroundTap);

            var closeButton = new Button { Text = "Close" };
            closeButton.SetBinding(Button.CommandProperty, "ClosePaymentOptionsCommand");

            var priceLabel = new Label();
            priceLabel.SetBinding(Label.TextProperty, "CurrentEbook.Price.PriceDisplay");

            var termsCheckBox = new CheckBox();
            termsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "AgreeToTermsOfSale");

            var termsLabel = new Label { Text = "Terms of sale" };
            var termsTap = new TapGestureRecognizer();
            termsTap.SetBinding(TapGestureRecognizer.CommandProperty, "GotoLinkCommand");
            termsLabel.GestureRecognizers.Add(termsTap);

            var payButton = new Button { Text = "Pay with TeleBirr" };
            payButton.SetBinding(Button.CommandProperty, "PayWithTeleBirrCommand");

            var purchaseIndicator = new ActivityIndicator();
            purchaseIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsPurchaseOngoing");
            purchaseIndicator.SetBinding(IsVisibleProperty, "IsPurchaseOngoing");

            return new Grid
            {
                Children =
                {
                    background,
                    new StackLayout
                    {
                        Children =
                        {
                            closeButton,
                            priceLabel,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = { termsCheckBox, termsLabel }
                            },
                            payButton,
                            purchaseIndicator
                        }
                    }
                }
            };
        }
    }
}
