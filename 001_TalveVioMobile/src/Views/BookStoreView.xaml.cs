/*
 * Runs a Xamarin.Forms page with a side category menu that slides in or out when a
 * "ToggleCategoryMenu" message carrying a bool arrives. The constructor loads the XAML, hides the
 * navigation bar when the bound view model reports offline, sets the category list template, then
 * subscribes to the message. Each message is moved to the main thread and passed to ToggleMenu,
 * which opens or closes the menu.
 */
using TalveVio.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace TalveVio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookStoreView : ContentPage
    {
        public BookStoreView()
        {
            InitializeComponent();

            // BindingContext must already be a BookStoreViewModel once InitializeComponent
            // returns, or this access throws.
            if ((this.BindingContext as BookStoreViewModel).IsOffline)
            {
                Shell.SetNavBarIsVisible(this, false);
            }

            categoryList.ItemTemplate = new DataTemplate(() => new CategoryItemTemplate().LoadDataTemplate());

            MessagingCenter.Subscribe<ViewModelBase, bool>(
                this,
                "ToggleCategoryMenu",
                (sender, args) =>
                {
                    // The message may be sent from a background thread, and view changes must run
                    // on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToggleMenu(args);
                    });
                });
        }
        void CloseMenu()
        {
            void cerateCallBack(double translationX) => MenuView.TranslationX = translationX;
            // The menu slides from 0 to -360 on tablets or -260 elsewhere, over 300 ms in 16 ms
            // steps.
            if (Device.Idiom == TargetIdiom.Tablet)
                MenuView.Animate("anim", cerateCallBack, 0, -360, 16, 300
                , easing: Easing.CubicInOut);
            else
                MenuView.Animate("anim", cerateCallBack, 0, -260, 16, 300
                , easing: Easing.CubicInOut);

            MenuGrid.IsVisible = false;
        }
        void OpenMenu()
        {
            void cerateCallBack(double translationX) => MenuView.TranslationX = translationX;

            // The grid is shown before the slide-in starts so the menu is visible while it moves.
            MenuGrid.IsVisible = true;

            if (Device.Idiom == TargetIdiom.Tablet)
                MenuView.Animate("anim", cerateCallBack, -360, 0, 16, 300
                , easing: Easing.CubicInOut);
            else
                MenuView.Animate("anim", cerateCallBack, -260, 0, 16, 300
                , easing: Easing.CubicInOut);
        }

        void ToggleMenu(bool args)
        {
            if (args)
                OpenMenu();
            else
                CloseMenu();
        }
    }
}
