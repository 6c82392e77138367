// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity (not the real library): it
// hosts the Forms application, tells it when it starts, sleeps and resumes as the activity does,
// makes its pages appear and disappear as they are shown (PageLifecycle), and hands the back
// button to the top modal page or the main page.
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private global::Xamarin.Forms.Application application;
        private PageLifecycle pageLifecycle;
        private bool isPaused;
        private bool isStarted;

        public override void OnBackPressed()
        {
            var modal = application?.MainPage?.Navigation.ModalStack;
            if (modal != null && modal.Count > 0)
            {
                var top = modal[modal.Count - 1];
                if (!top.SendBackButtonPressed())
                {
                    application.MainPage.Navigation.PopModalAsync();
                }
                return;
            }
            if (application?.MainPage?.SendBackButtonPressed() != true)
            {
                base.OnBackPressed();
            }
        }

        protected void LoadApplication(global::Xamarin.Forms.Application application)
        {
            this.application = application;
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportFontAttribute) });
            pageLifecycle = new PageLifecycle(application);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Android.App.Application.Context ??= this;
        }

        protected override void OnPause()
        {
            base.OnPause();
            isPaused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (isPaused)
            {
                isPaused = false;
                application?.SendResume();
            }
            pageLifecycle?.Update();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!isStarted)
            {
                isStarted = true;
                application?.SendStart();
            }
        }
    }
}
