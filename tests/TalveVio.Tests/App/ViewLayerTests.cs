using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TalveVio.Mobile.Converters;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.ViewModels;
using TalveVio.Mobile.ViewModels.Popups;
using TalveVio.Mobile.Views.Popups;
using TalveVio.Mobile.Views.Templates;
using Xamarin.Forms;
using Xunit;

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The view layer's foundation in the running app: templates and popups load their XAML and
    /// bind the models they name, the converters do what their names say, and a message popup
    /// opens through navigation and closes with its command.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class ViewLayerTests
    {
        private static readonly BookInfo Book = new BookInfo
        {
            Id = "0c1b2e0e-5a0b-4d0c-9d43-2a8f6f2b1a11",
            Title = "A Template Book",
            Authors = new[] { new Person { Id = "p1", FirstName = "Ada", LastName = "Writer" } },
            Subjects = new[] { "kids" },
            PriceInfos = new[] { new PriceInfo { CurrencyType = "USD", Price = 2.5m, PriceDisplay = "$2.50" } },
            BookType = BookType.Ebook
        };

        private readonly AppFixture app;

        public ViewLayerTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void TemplatesAndPopupsBindTheModelsTheyName()
        {
            var storeItem = new BookStoreItemViewModel(Book, "USD");
            var shelfItem = new ShelfItemViewModel(new BookShelfItem { Id = Book.Id, Title = Book.Title, Authors = Book.Authors, Subjects = Book.Subjects });
            var author = new AuthorProfileItemViewModel(new AuthorProfile { Id = "a1", FirstName = "Ada", LastName = "Writer" });
            var section = new EBookNavigationItemViewModel(new EPubNavigationItem("Chapter One", "ch1.xhtml", null, null));
            var cases = new List<(Func<Element> View, object Model, string[] Texts)>
            {
                (() => new BookStoreItemTemplate(), storeItem, new[] { "A Template Book" }),
                (() => new BookStoreFilteredItemTemplate(), storeItem, new[] { "A Template Book" }),
                (() => new HomePageItemTemplate(), storeItem, new[] { "A Template Book" }),
                (() => new BookShelfItemTemplate(), shelfItem, new[] { "A Template Book", "Ada Writer" }),
                (() => new AuthorProfileThumbnailTemplate(), author, new[] { "Ada Writer" }),
                (() => new StoreAuthorProfileTemplate(), author, new[] { "Ada Writer" }),
                (() => new SectionsTreeViewTemplateContent(), section, new[] { "Chapter One" }),
                (() => new SectionsTreeViewTemplateHeaders(), section, new[] { "Chapter One" }),
            };
            foreach (var (view, model, texts) in cases)
            {
                var labels = app.OnUi(() =>
                {
                    var element = view();
                    element.BindingContext = model;
                    return Texts(element);
                });
                Assert.All(texts, x => Assert.Contains(x, labels));
            }

            foreach (var popup in new Func<Page>[] { () => new MessagePopupView(), () => new TimedPopupView() })
            {
                var labels = app.OnUi(() =>
                {
                    var page = popup();
                    var model = Assert.IsAssignableFrom<MessagePopupViewModel>(page.BindingContext);
                    model.TitleText = "A title";
                    model.MessageText = "A message";
                    return Texts(page);
                });
                Assert.Contains("A title", labels);
                Assert.Contains("A message", labels);
            }
        }

        [Fact]
        public void ConvertersConvertAsTheirNamesSay()
        {
            var culture = CultureInfo.InvariantCulture;
            Assert.Equal(false, new BoolInvertedConverter().Convert(true, typeof(bool), null, culture));
            Assert.Equal(true, new IsNullConverter().Convert(null, typeof(bool), null, culture));
            Assert.Equal(true, new IsNotNullConverter().Convert("x", typeof(bool), null, culture));
            Assert.Equal(false, new NullToHiddenConverter().Convert(null, typeof(bool), null, culture));
            Assert.Equal(false, new EmptyStringToCollapsedConverter().Convert(string.Empty, typeof(bool), null, culture));
            Assert.Equal(true, new EmptyStringToCollapsedConverter().Convert("text", typeof(bool), null, culture));
            Assert.Equal("first", new FirstErrorConverter().Convert(new[] { "first", "second" }, typeof(string), null, culture));
            Assert.Equal(7.5, new MultiplyConverter().Convert(2.5, typeof(double), "3", culture));
            Assert.Equal("2.50 USD", new PriceCurrencyConverter().Convert(Book.PriceInfos.First(), typeof(string), null, culture));
            Assert.Equal("typed", new TextChangedEventArgsConverter().Convert(new TextChangedEventArgs("", "typed"), typeof(string), null, culture));
            Assert.Equal(true, new AllTrueMultiConverter().Convert(new object[] { true, true }, typeof(bool), null, culture));
            Assert.Equal(false, new AllTrueMultiConverter().Convert(new object[] { true, false }, typeof(bool), null, culture));
            Assert.Equal("Short Stories", new SearchCategoriesToStringResourcesConverter().Convert("Short Stories", typeof(string), null, culture));
            Assert.Equal(Book, new ItemTappedEventArgsConverter().Convert(new Syncfusion.ListView.XForms.ItemTappedEventArgs(Book), typeof(object), null, culture));
        }

        [Fact]
        public void MessagePopupOpensThroughNavigationAndClosesWithItsCommand()
        {
            app.ShowHome();
            var home = app.ViewModel<HomeViewModel>();
            var closed = false;

            var shown = app.OnUi(() => home.ShowMessage("Stored for later.", () => closed = true, "Saved", "Fine"));

            app.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is MessagePopupView, "the message popup");
            var popup = app.OnUi(() => (MessagePopupViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext);
            Assert.Equal(("Saved", "Stored for later.", "Fine"), app.OnUi(() => (popup.TitleText, popup.MessageText, popup.OkButtonText)));
            Assert.False(shown.IsCompleted);

            app.Execute(popup.ClosePopupCommand);

            app.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && shown.IsCompleted, "the popup closes");
            Assert.True(closed);
        }

        private static List<string> Texts(Element element)
        {
            var texts = new List<string>();
            if (element is Label label && label.Text != null)
            {
                texts.Add(label.Text);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                texts.AddRange(Texts(child));
            }
            return texts;
        }
    }
}
