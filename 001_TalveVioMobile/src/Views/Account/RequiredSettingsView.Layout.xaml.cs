/*
 * Builds in code the page that asks for missing settings: a country picker, save, skip and login
 * buttons, each bound by name to commands on the Prism-autowired view model. Styles, converters
 * and colours come from app resources, and CreateThemeBinding turns light/dark pairs into
 * bindings.
 */
using TalveVio.Mobile.Converters;
using TalveVio.Mobile.Resx;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace TalveVio.Mobile.Views.Account
{
    public partial class RequiredSettingsView : ContentPage
    {
        /// <summary>
        /// Select-country button and save button bind to SelectedCountry through inverse
        /// converters, so exactly one shows: the button while it is null, save once a country is
        /// chosen.
        /// </summary>
        private void InitializeComponent()
        {
            var isNullConverter = new IsNullConverter();
            var isNotNullConverter = new IsNotNullConverter();

            var containerFrameStyle = new Style(typeof(Frame));
            containerFrameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = (float)new OnIdiom<float> { Phone = 24, Tablet = 30 } });
            containerFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = (Thickness)new OnIdiom<Thickness> { Phone = 2, Tablet = 5 } });
            containerFrameStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            var borderColorSetter = new Setter { Property = Frame.BorderColorProperty };
            borderColorSetter.Value = CreateThemeBinding(borderColorSetter, Frame.BorderColorProperty, AppResource("PrimaryDarkColor"), AppResource("SecondaryDarkColor"));
            containerFrameStyle.Setters.Add(borderColorSetter);
            containerFrameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            containerFrameStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });

            Resources = new ResourceDictionary
            {
                { "isNullConverter", isNullConverter },
                { "isNotNullConverter", isNotNullConverter },
                { "containerFrame", containerFrameStyle }
            };

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            ControlTemplate = CreatePageContentTemplate();

            var scrollView = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = new OnIdiom<LayoutOptions> { Default = LayoutOptions.CenterAndExpand, Phone = LayoutOptions.FillAndExpand }
            };

            var contentLayout = new StackLayout
            {
                Padding = new OnIdiom<Thickness> { Phone = 10, Tablet = 20 },
                Margin = new OnIdiom<Thickness> { Phone = 10, Tablet = 20 },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.SetBinding(VisualElement.BackgroundColorProperty,
                CreateThemeBinding(contentLayout, VisualElement.BackgroundColorProperty, AppResource("PageBackgroundColorLightTheme"), AppResource("PageBackgroundColorDarkTheme")));

            var formLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(0, 20), Tablet = new Thickness(0, 20) }
            };

            var titleLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)AppResource("sectionHeaderDarkLabelStyle"),
                Text = AppResources.missing_settings_title
            };
            formLayout.Children.Add(titleLabel);

            var countryGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 10)
            };

            var countryControl = new CountryControl
            {
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            countryControl.SetBinding(CountryControl.CountryProperty, "SelectedCountry");
            var countryTap = new TapGestureRecognizer();
            countryTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenCountrySelectorCommand");
            countryControl.GestureRecognizers.Add(countryTap);

            var countryFrame = new Frame
            {
                Style = containerFrameStyle,
                Content = countryControl
            };
            countryGrid.Children.Add(countryFrame);

            var selectCountryButton = new Button
            {
                CornerRadius = new OnIdiom<int> { Phone = 24, Tablet = 30 },
                Text = AppResources.rs_select_country,
                Padding = new OnIdiom<Thickness> { Phone = 10, Tablet = 20 },
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)AppResource("PrimaryActionButton"),
                ImageSource = new FontImageSource
                {
                    FontFamily = "Material",
                    Glyph = (string)AppResource("IconGlobe"),
                    Color = (Color)AppResource("SecondaryColor")
                }
            };
            selectCountryButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedCountry", converter: isNullConverter));
            selectCountryButton.SetBinding(Button.CommandProperty, "OpenCountrySelectorCommand");
            countryGrid.Children.Add(selectCountryButton);
            formLayout.Children.Add(countryGrid);

            var saveButton = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(5, 0), Tablet = new Thickness(10, 0) },
                Style = (Style)AppResource("PrimaryActionButton"),
                Text = AppResources.rs_form_save_settings_button
            };
            saveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedCountry", converter: isNotNullConverter));
            saveButton.SetBinding(Button.CommandProperty, "SubmitMissingSettingsCommand");
            formLayout.Children.Add(saveButton);
            contentLayout.Children.Add(formLayout);

            var skipButton = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(5, 0), Tablet = new Thickness(10, 0) },
                Style = (Style)AppResource("SecondaryActionButton"),
                Text = AppResources.rs_form_skip_button_label
            };
            skipButton.SetBinding(Button.CommandProperty, "SkipCountrySelectCommand");
            contentLayout.Children.Add(skipButton);

            var separatorLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(5, 20), Tablet = new Thickness(10, 40) }
            };

            var leftLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            leftLine.SetBinding(VisualElement.BackgroundColorProperty,
                CreateThemeBinding(leftLine, VisualElement.BackgroundColorProperty, AppResource("PrimaryDarkColor"), AppResource("SecondaryDarkColor")));
            separatorLayout.Children.Add(leftLine);

            separatorLayout.Children.Add(new Label { Text = AppResources.login_or_label });

            var rightLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            rightLine.SetBinding(VisualElement.BackgroundColorProperty,
                CreateThemeBinding(rightLine, VisualElement.BackgroundColorProperty, AppResource("PrimaryDarkColor"), AppResource("SecondaryDarkColor")));
            separatorLayout.Children.Add(rightLine);
            contentLayout.Children.Add(separatorLayout);

            var loginButton = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(5, 0), Tablet = new Thickness(10, 0) },
                Style = (Style)AppResource("SecondaryActionButton"),
                Text = AppResources.welcome_page_goto_login
            };
            loginButton.SetBinding(Button.CommandProperty, "GotoLoginPageCommand");
            contentLayout.Children.Add(loginButton);

            scrollView.Content = contentLayout;
            Content = scrollView;
        }

        /// <summary>
        /// Indexes Application.Current.Resources directly, so a missing key throws while the page
        /// is being built instead of yielding null.
        /// </summary>
        private static object AppResource(string key) => Application.Current.Resources[key];

        private static BindingBase CreateThemeBinding(object target, object targetProperty, object light, object dark)
        {
            // Default repeats the light value, so an unspecified theme renders as light.
            var themeBinding = new AppThemeBindingExtension { Light = light, Dark = dark, Default = light };
            var serviceProvider = new XamlServiceProvider();
            // ProvideValue needs the target object and property in the service provider to build
            // the theme binding.
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, targetProperty, null));
            // The result still has to be applied by the caller, through SetBinding or as a Setter
            // value; target and property only feed ProvideValue.
            return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(serviceProvider);
        }
    }
}
