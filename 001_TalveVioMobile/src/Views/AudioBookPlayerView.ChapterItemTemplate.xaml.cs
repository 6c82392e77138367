/*
 * Builds, in code, the item template for the audiobook player's chapter list: a borderless Frame
 * wrapping a three-column Grid with a truncated title, a formatted duration and a chevron icon.
 * Colors come from application resources, some through theme bindings that switch between dark and
 * light keys, and sizes are picked per device idiom. The Frame and the Grid each get "Normal" and
 * "Selected" visual states that change their background colors. The Grid's setter finds its target
 * by name through the NameScope attached to the Frame.
 */
using System;
using TalveVio.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Views
{
    public partial class AudioBookPlayerView : ContentPage
    {
        private sealed class ChapterItemTemplate
        {
            /// <summary>
            /// Each call builds a fresh element tree; the Title and Duration bindings resolve
            /// against whatever BindingContext the returned Frame is given.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 0f,
                    IsClippedToBounds = true
                };
                // Attaching the scope to the root lets the Grid's Selected setter resolve
                // TargetName "containerFrame"; an unregistered name would leave that setter
                // without a target.
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);

                // Uses the dark key in dark mode and the light key otherwise, since ThemeBinding
                // makes the light key the Default as well.
                frame.SetBinding(Frame.BorderColorProperty,
                    ThemeBinding(frame, Frame.BorderColorProperty,
                        "AudioPlayerControlPanelsColorDarkTheme", "AudioPlayerControlPanelsColorLightTheme"));

                // The Selected state sets the same themed border color, so selection changes only
                // the corner radius and background.
                var selectedBorderColor = new Setter { Property = Frame.BorderColorProperty };
                selectedBorderColor.Value = ThemeBinding(selectedBorderColor, Frame.BorderColorProperty,
                    "AudioPlayerControlPanelsColorDarkTheme", "AudioPlayerControlPanelsColorLightTheme");

                var frameSelected = new VisualState { Name = "Selected" };
                frameSelected.Setters.Add(selectedBorderColor);
                frameSelected.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 0f });
                frameSelected.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Resource("SecondaryDarkColor")
                });

                var frameStates = new VisualStateGroup { Name = "CommonStates" };
                frameStates.States.Add(new VisualState { Name = "Normal" });
                frameStates.States.Add(frameSelected);

                var frameGroups = new VisualStateGroupList();
                frameGroups.Add(frameStates);

                var frameStyle = new Style(typeof(Frame));
                // The Frame receives its state groups through its Style, so assigning another
                // Style to it later would drop them.
                frameStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = frameGroups });
                frame.Style = frameStyle;

                var containerFrame = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    StyleId = "containerFrame"
                };
                ((INameScope)nameScope).RegisterName("containerFrame", containerFrame);
                // Padding is 8 on phones and 6 on tablets; on any other idiom it keeps its
                // default.
                SetOnIdiom(containerFrame, Xamarin.Forms.Layout.PaddingProperty, new Thickness(8), new Thickness(6));
                if (Device.RuntimePlatform == Device.iOS)
                    containerFrame.HeightRequest = 20;

                // This setter targets the Grid by the name registered above rather than by owning
                // the state, so the lookup depends on the Frame's name scope.
                var gridSelected = new VisualState { Name = "Selected" };
                gridSelected.Setters.Add(new Setter
                {
                    TargetName = "containerFrame",
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Resource("SecondaryColor")
                });

                var gridStates = new VisualStateGroup { Name = "CommonStates" };
                gridStates.States.Add(new VisualState { Name = "Normal" });
                gridStates.States.Add(gridSelected);
                // Unlike the Frame's groups, these are added straight to the Grid's attached
                // collection.
                VisualStateManager.GetVisualStateGroups(containerFrame).Add(gridStates);

                var titleLabel = new Label
                {
                    FontFamily = "Regular",
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    TextColor = (Color)Resource("PrimaryTextColor"),
                    VerticalOptions = LayoutOptions.Center,
                    StyleId = "titleLabel"
                };
                ((INameScope)nameScope).RegisterName("titleLabel", titleLabel);
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                // Font size is 14 on phones and 22 on tablets.
                SetOnIdiom(titleLabel, Label.FontSizeProperty, 14d, 22d);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                containerFrame.Children.Add(titleLabel);

                var durationLabel = new Label
                {
                    FontFamily = "Regular",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = (Color)Resource("PrimaryTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(durationLabel, 0);
                Grid.SetColumn(durationLabel, 1);
                SetOnIdiom(durationLabel, Label.FontSizeProperty, 14d, 22d);
                SetOnIdiom(durationLabel, Label.LineHeightProperty, 1d, 1d);
                // The format shows only minutes and seconds, each zero-padded: a duration of 3 min
                // 7 s is shown as "03m07s".
                durationLabel.SetBinding(Label.TextProperty, new Binding("Duration", stringFormat: "{0:mm}m{0:ss}s"));
                containerFrame.Children.Add(durationLabel);

                var chevronLabel = new Label
                {
                    FontFamily = "Material",
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    Text = (string)Resource("IconChevronRight"),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(chevronLabel, 2);
                SetOnIdiom(chevronLabel, Label.FontSizeProperty, 24d, 32d);
                // Unlike the other labels, whose color is read once, this color follows later
                // changes to the "PrimaryTextColor" resource.
                chevronLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
                containerFrame.Children.Add(chevronLabel);

                frame.Content = containerFrame;
                return frame;
            }

            /// <summary>
            /// Reads one value from the application's resource dictionary at build time, so later
            /// replacement of that key does not reach elements already built.
            /// </summary>
            private static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Sets the value only on Phone and Tablet; every other idiom keeps the property's
            /// default. Callers pass doubles such as 14d because the value must match the
            /// property's type.
            /// </summary>
            private static void SetOnIdiom(BindableObject target, BindableProperty property, object phone, object tablet)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    target.SetValue(property, phone);
                else if (Device.Idiom == TargetIdiom.Tablet)
                    target.SetValue(property, tablet);
            }

            /// <summary>
            /// Produces the binding that an AppThemeBinding markup extension would give in XAML.
            /// ProvideValue is handed a provider naming the target object and property, which the
            /// extension asks for.
            /// </summary>
            private static BindingBase ThemeBinding(object target, BindableProperty property, string darkKey, string lightKey)
            {
                var extension = new AppThemeBindingExtension
                {
                    Dark = Resource(darkKey),
                    Light = Resource(lightKey),
                    Default = Resource(lightKey)
                };
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ValueTarget(target, property));
            }

            /// <summary>
            /// Minimal provider that answers only IProvideValueTarget with itself and returns null
            /// for every other service type.
            /// </summary>
            private sealed class ValueTarget : IServiceProvider, IProvideValueTarget
            {
                public ValueTarget(object targetObject, object targetProperty)
                {
                    TargetObject = targetObject;
                    TargetProperty = targetProperty;
                }

                public object TargetObject { get; }

                public object TargetProperty { get; }

                public object GetService(Type serviceType)
                {
                    return serviceType == typeof(IProvideValueTarget) ? this : null;
                }
            }
        }
    }
}
