using System.Collections.Generic;
using TalveVio.Device;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TalveVio.Tests.Device
{
    /// <summary>
    /// The device stand-in's touches reach a page as a finger does: type sets an entry's text
    /// (TextChanged fires), tap runs a button's command, pick selects a list item, and what the
    /// page shows is on the screen text.
    /// </summary>
    public class TouchScreenTests
    {
        [Fact]
        public void TypeTapAndPickReachThePage()
        {
            Forms.Init(Forms.Context, null);
            var previous = UiThread.Run(() => Application.Current);
            try
            {
                var changes = new List<string>();
                string saved = null;
                var entry = new Entry { Placeholder = "Name" };
                entry.TextChanged += (sender, e) => changes.Add(e.NewTextValue);
                var list = new CollectionView { ItemsSource = new[] { "Moby Dick", "Emma" }, SelectionMode = SelectionMode.Single };
                var page = new ContentPage
                {
                    Title = "Form",
                    Content = new StackLayout
                    {
                        Children =
                        {
                            entry,
                            new Button { Text = "Save", Command = new Command(() => saved = entry.Text) },
                            new Label { Text = "hidden", IsVisible = false },
                            list
                        }
                    }
                };
                UiThread.Run(() => new Application { MainPage = page });
                var reader = new ScreenReader(new OtherApps());
                var touch = new TouchScreen(reader, new OtherApps());

                Assert.Null(UiThread.Run(() => touch.Type("Name Ada")));
                Assert.Null(UiThread.Run(() => touch.Tap("Save")));
                Assert.Null(UiThread.Run(() => touch.Pick("2")));
                Assert.NotNull(UiThread.Run(() => touch.Tap("Nothing")));

                Assert.Equal(new[] { "A", "Ad", "Ada" }, changes);
                Assert.Equal("Ada", saved);
                Assert.Equal("Emma", list.SelectedItem);
                Assert.Equal("== Form ==\nName: Ada\n[Save]\n1. Moby Dick\n2. Emma\n", UiThread.Run(reader.Read).Text);
            }
            finally
            {
                UiThread.Run(() => Application.Current = previous);
            }
        }
    }
}
