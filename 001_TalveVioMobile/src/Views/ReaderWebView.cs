using TalveVio.Mobile.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xam.Plugin.WebView.Abstractions;
using Xamarin.Forms;

namespace TalveVio.Mobile.Views
{
    /// <summary>
    /// The web view the readers show a book in, through the page layout.html. Calls to the page's
    /// functions wait in a queue until the page has loaded and then go out in order; the page's
    /// calls back come out as this view's events, on the main thread.
    /// </summary>
    public class ReaderWebView : FormsWebView
    {
        private readonly Queue<string> queuedCalls = new Queue<string>();
        private bool isPageLoaded;
        private bool isSending;

        public ReaderWebView()
        {
            OnContentLoaded += (sender, e) => RunOnMainThread(() =>
            {
                isPageLoaded = true;
                _ = SendQueuedCallsAsync();
            });

            // The callbacks the page's script calls with one string argument.
            AddLocalCallback("nextChapterRequest", data => RunOnMainThread(() => OnNextChapterRequest?.Invoke(this, EventArgs.Empty)));
            AddLocalCallback("prevChapterRequest", data => RunOnMainThread(() => OnPrevChapterRequest?.Invoke(this, EventArgs.Empty)));
            AddLocalCallback("openQuickPanelRequest", data => RunOnMainThread(() => OnOpenQuickPanelRequest?.Invoke(this, EventArgs.Empty)));
            AddLocalCallback("pageChange", data => Raise<PageChange>(data, value => OnPageChange?.Invoke(this, value)));
            AddLocalCallback("chapterRequest", data => Raise<ChapterRequest>(data, value => OnChapterRequest?.Invoke(this, value)));
            AddLocalCallback("openUrl", data => Raise<OpenUrl>(data, value => OnOpenUrl?.Invoke(this, value)));
            AddLocalCallback("jsDebug", data => RunOnMainThread(() => OnJSDebug?.Invoke(this, new JSDebug(data))));
        }

        /// <summary>
        /// A link in the book to another of its sections.
        /// </summary>
        public event EventHandler<ChapterRequest> OnChapterRequest;

        public event EventHandler<JSDebug> OnJSDebug;

        /// <summary>
        /// The reader turned past the last page of the section.
        /// </summary>
        public event EventHandler OnNextChapterRequest;

        /// <summary>
        /// The reader tapped the page to show or hide the header and footer.
        /// </summary>
        public event EventHandler OnOpenQuickPanelRequest;

        /// <summary>
        /// A link in the book to a web page.
        /// </summary>
        public event EventHandler<OpenUrl> OnOpenUrl;

        public event EventHandler<PageChange> OnPageChange;

        /// <summary>
        /// The reader turned back past the first page of the section.
        /// </summary>
        public event EventHandler OnPrevChapterRequest;

        /// <summary>
        /// Calls the page's function with the values of args' public properties, in the order they
        /// are declared (an anonymous object or a JsFunctionCallParameters), as JSON; null calls it
        /// with none. For example ("resize", new { width = 360, height = 640 }) sends
        /// "resize(360,640);".
        /// </summary>
        public void AddJsFunctionCallToQueue(string function, object args)
        {
            var values = args == null
                ? Enumerable.Empty<object>()
                : args.GetType().GetRuntimeProperties()
                    .Where(property => property.GetMethod != null && property.GetMethod.IsPublic && !property.GetMethod.IsStatic && property.GetIndexParameters().Length == 0)
                    .OrderBy(property => property.MetadataToken)
                    .Select(property => property.GetValue(args));

            queuedCalls.Enqueue(function + "(" + string.Join(",", values.Select(value => JsonConvert.SerializeObject(value))) + ");");

            if (isPageLoaded)
            {
                _ = SendQueuedCallsAsync();
            }
        }

        private static void RunOnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
                return;
            }

            action();
        }

        private void Raise<T>(string data, Action<T> raise) where T : class
        {
            T value;
            try
            {
                value = JsonConvert.DeserializeObject<T>(data ?? string.Empty);
            }
            catch (JsonException exception)
            {
                RunOnMainThread(() => OnJSDebug?.Invoke(this, new JSDebug($"Unreadable {typeof(T).Name} from the page: {exception.Message}")));
                return;
            }

            if (value != null)
            {
                RunOnMainThread(() => raise(value));
            }
        }

        /// <summary>
        /// One sender at a time, so the calls reach the page in the order they were queued.
        /// </summary>
        private async Task SendQueuedCallsAsync()
        {
            if (isSending)
            {
                return;
            }

            isSending = true;
            try
            {
                while (queuedCalls.Count > 0)
                {
                    var script = queuedCalls.Dequeue();
                    try
                    {
                        await InjectJavascriptAsync(script);
                    }
                    catch (Exception exception)
                    {
                        OnJSDebug?.Invoke(this, new JSDebug($"Failed to run {script.Split('(')[0]}: {exception.Message}"));
                    }
                }
            }
            finally
            {
                isSending = false;
            }
        }
    }
}
