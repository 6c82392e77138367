/*
 * Turns an EPUB file or stream into the app's book model, or reads only the title, authors and
 * cover when just metadata is wanted. The file path entry point asks the shared cache first and
 * parses only on a miss or expiry, then stores the parsed book. A full parse loads the whole book
 * and turns local images into inline data URIs. It puts them into each reading-order document and
 * records where each document starts in a running character count. Navigation is converted
 * recursively, so its nesting is kept.
 */
using TalveVio.Mobile.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VersOne.Epub;
using VersOne.Epub.Options;
using TalveVio.Mobile.Utilities;

namespace TalveVio.Mobile.Services
{
    public class EpubLoaderService : IEpubLoaderService
    {
        /// <summary>
        /// Lifetime of each parsed book added to the cache, keyed by its path.
        /// </summary>
        private const int BookCacheDurationInDays = 30;
        private readonly ICacheService cacheService;

        public EpubLoaderService(ICacheService cacheService)
        {
            this.cacheService = cacheService;
        }

        public EPubBook LoadEBookFromFile(string filePath)
        {
            // The path alone is the cache key, so while the cache reports an entry unexpired it is
            // returned without touching the file, even if the file is gone.
            if (!cacheService.IsExpired(filePath)) {
                return cacheService.Get<EPubBook>(filePath);
            }

            // A missing file returns null and adds nothing to the cache. The using declaration
            // keeps the stream open until this block ends, after both parsing and caching.
            if (File.Exists(filePath)) {
                using Stream fileStream = File.OpenRead(filePath);
                var result = LoadEBookFromStream(fileStream);

                cacheService.Add<EPubBook>(
                    filePath,
                    result,
                    TimeSpan.FromDays(BookCacheDurationInDays));

                return result;
            }

            return null;
        }

        public EPubBook LoadEBookFromStream(Stream fileStream)
        {
            int characterCountStart = 0;

            // ReadBook loads all content at once, unlike the book reference opened for metadata
            // below.
            EpubBook epubBook = EpubReader.ReadBook(fileStream, null);

            string title = epubBook.Title;
            string author = epubBook.Author;
            List<string> authors = epubBook.AuthorList;
            byte[] coverImage = epubBook.CoverImage;
            var navigationItems = GetNavigationItems(epubBook.Navigation);

            var contentElements = new List<EpubContentElement>();
            Dictionary<string, string> images = new();
            var imageDictionary = epubBook.Content.Images.Local.ToDictionary(imageFile => imageFile.Key, imageFile => imageFile.Content);
            var styleSheets = epubBook.Content.Css.Local.ToDictionary(cssFile => cssFile.Key, cssFile => HtmlHelper.MinifyCss(cssFile.Content));
            Dictionary<string, byte[]> fonts = epubBook.Content.Fonts.Local.ToDictionary(fontFile => fontFile.Key, fontFile => fontFile.Content);

            var sections = new List<EbookSection>();

            foreach (var image in imageDictionary) {
                // The extension is the text after the last dot, so "images/cover.jpg" gives
                // "data:image/jpg;base64,...". A key with no dot uses the whole key.
                string imageExt = image.Key.Split('.').Last();
                string base64Image = Base64Helper.ImageDataToBase64(image.Value);
                string imageDataSource = "data:image/" + imageExt + ";base64," + base64Image;
                images.Add(image.Key, imageDataSource);
            }

            foreach (var item in epubBook.ReadingOrder) {
                // Lengths are measured on the text left after tags are stripped, so markup adds
                // nothing to positions.
                string content = HtmlHelper.StripHtmlTags(item.Content);
                int characterCountLength = content.Length;

                string body = HtmlHelper.GetHtmlBodyContent(HtmlHelper.ReplaceImages(content, images));
                contentElements.Add(new EpubContentElement {
                    HtmlContent = body,
                    FilePath = item.Key
                });
                
                sections.Add(new EbookSection()
                {
                     ContentId = item.Key,
                     CharacterCountStart = characterCountStart,
                     CharacterCountLength = characterCountLength,
                });
                // Sections are laid end to end: lengths 100 and 250 give starts 0 and 100, and the
                // loop ends at 350, which becomes BookCharacterCount.
                characterCountStart += characterCountLength;
            }

            return new EPubBook {
                Title = title,
                Author = author,
                Authors = authors,
                CoverImage = coverImage,
                NavigationItems = navigationItems,
                ContentElements = contentElements,
                Images = images,
                StyleSheets = styleSheets,
                Fonts = fonts,
                BookCharacterCount = characterCountStart,
                Sections = sections
            };
        }

        public EPubBookMeta LoadEBookMetaFromFile(string filePath)
        {
            if (File.Exists(filePath)) {
                using Stream fileStream = File.OpenRead(filePath);
                return LoadEBookMetaFromStream(fileStream);
            }

            return null;
        }

        public EPubBookMeta LoadEBookMetaFromStream(Stream stream)
        {
            // The book reference reads only what is asked for, here metadata and the cover. Result
            // blocks the calling thread, and the stream must stay open until ReadCover returns.
            EpubBookRef epubBookRef = EpubReader.OpenBookAsync(stream, null).Result;

            string title = epubBookRef.Title;
            string author = epubBookRef.Author;
            List<string> authors = epubBookRef.AuthorList;
            byte[] coverImage = epubBookRef.ReadCover();

            return new EPubBookMeta {
                Title = title,
                Author = author,
                Authors = authors,
                CoverImage = coverImage
            };
        }

        /// <summary>
        /// Recursive, so the result mirrors the nesting depth of the book's navigation. Header
        /// items carry no link, so only they are built without a file name and anchor.
        /// </summary>
        private List<EPubNavigationItem> GetNavigationItems(List<EpubNavigationItem> epubNavigationItems)
        {
            var epubNavigationItemCollection = new List<EPubNavigationItem>();

            foreach (EpubNavigationItem epubNavigationItem in epubNavigationItems) {
                // Children are converted before their parent, so each item is built with its
                // finished subtree.
                List<EPubNavigationItem> nestedItems = GetNavigationItems(epubNavigationItem.NestedItems);

                EPubNavigationItem epubNavigationItemResult;
                if (epubNavigationItem.Type == EpubNavigationItemType.HEADER) {
                    epubNavigationItemResult = new EPubNavigationItem(epubNavigationItem.Title, nestedItems);
                } else {
                    // Non-header items take their target file and anchor from Link. Items keep
                    // their source order.
                    epubNavigationItemResult = new EPubNavigationItem(epubNavigationItem.Title, epubNavigationItem.Link.ContentFileUrl, epubNavigationItem.Link.Anchor, nestedItems);
                }
                epubNavigationItemCollection.Add(epubNavigationItemResult);
            }

            return epubNavigationItemCollection;
        }
    }
}
