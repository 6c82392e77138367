// Stand-in for Xam.Plugin.WebView (not the real library). There is no browser engine here: the
// view shows nothing and runs no script. Once it is on a page with a Source it counts as loaded
// (OnContentLoaded). Scripts given to InjectJavascriptAsync are recorded in InjectedScripts, in
// order, for the device stand-in and tests to read; the page's calls back into C# are made with
// SimulateLocalCallback, which runs the action registered under that name by AddLocalCallback.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xam.Plugin.WebView.Abstractions.Enumerations;
using Xamarin.Forms;

namespace Xam.Plugin.WebView.Abstractions
{
    public class FormsWebView : View
    {
        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(WebViewContentType), typeof(FormsWebView), WebViewContentType.Internet);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(FormsWebView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((FormsWebView)bindable).LoadContent());

        private readonly Dictionary<string, Action<string>> localCallbacks = new Dictionary<string, Action<string>>();
        private readonly List<string> injectedScripts = new List<string>();

        public event EventHandler OnContentLoaded;

        /// <summary>
        /// How Source is read: a URL, a file bundled with the app (e.g. "layout.html") or HTML.
        /// </summary>
        public WebViewContentType ContentType
        {
            get => (WebViewContentType)GetValue(ContentTypeProperty);
            set => SetValue(ContentTypeProperty, value);
        }

        public IReadOnlyList<string> InjectedScripts => this.injectedScripts;

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Registers the action the page calls by name.
        /// </summary>
        public void AddLocalCallback(string functionName, Action<string> action)
        {
            this.localCallbacks[functionName] = action;
        }

        /// <summary>
        /// Records the script; no script runs here, so the result is always null.
        /// </summary>
        public Task<string> InjectJavascriptAsync(string js)
        {
            this.injectedScripts.Add(js);
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// Does what the page calling a registered callback does; false if none has that name.
        /// </summary>
        public bool SimulateLocalCallback(string functionName, string data)
        {
            if (!this.localCallbacks.TryGetValue(functionName, out var action))
            {
                return false;
            }

            action(data);
            return true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            LoadContent();
        }

        private void LoadContent()
        {
            if (Parent != null && !string.IsNullOrEmpty(Source))
            {
                OnContentLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
