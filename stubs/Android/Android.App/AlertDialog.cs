// Stand-in for Android.App.AlertDialog (Mono.Android; not the real library): the builder shows the
// dialog through the UserDialogs stand-in, on the device screen.
using System;
using Android.Content;

namespace Android.App
{
    public class AlertDialog
    {
        public class Builder
        {
            private string message;
            private (string Text, EventHandler<DialogClickEventArgs> Handler) negative;
            private (string Text, EventHandler<DialogClickEventArgs> Handler) positive;
            private string title;

            /// <summary>
            /// The context is ignored here; Android's builder uses it for the dialog's theme.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negative = (text, handler);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = (text, handler);
                return this;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            /// <summary>
            /// Returns nothing here, unlike Android's Builder.Show, which returns the AlertDialog
            /// it shows.
            /// </summary>
            public async void Show()
            {
                var confirmed = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(message, title, positive.Text, negative.Text);
                (confirmed ? positive.Handler : negative.Handler)?.Invoke(this, new DialogClickEventArgs());
            }
        }
    }
}
