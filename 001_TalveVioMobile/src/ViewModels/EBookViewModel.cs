/*
 * Holds the state of an opened EPUB book for binding: authors, title, download flag, content
 * sections, navigation tree, images and character counts. The two lookups link reader content to
 * the table of contents. FindNavItemByPath searches the navigation tree by file name only, and
 * GetContentByFileName matches a content section by its full path. Neither collection is filled by
 * this class, so NavigationItems and ContentSections must be assigned before either lookup runs.
 */
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Services;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Syncfusion.SfTreeView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace TalveVio.Mobile.ViewModels
{
    /// <summary>
    /// Plain container of a section's HTML, its content id and two character counts, with no logic
    /// of its own.
    /// </summary>
    public class EbookSection
    {
        public int CharacterCount { get; set; }
        public string ContentId { get; set; }
        public string HtmlContent { get; set; }
        public int StartCharacterCount { get; set; }
    }

    /// <summary>
    /// Fields with backing storage are set through SetProperty, while NavigationItems, SectionList
    /// and Images are auto-properties, so replacing those three raises nothing from this class's
    /// setters.
    /// </summary>
    public class EBookViewModel : BindableViewModel
    {
        private ObservableCollection<string> authors = new ObservableCollection<string>();
        private List<EpubContentElement> contentSections;
        private string filePath;
        private bool hasToC;
        private bool isDownloaded;
        private string title;
        private int totalCharacterCount;

        public ObservableCollection<string> Authors
        {
            get => authors;
            set => SetProperty(ref authors, value);
        }

        public List<EpubContentElement> ContentSections
        {
            get => contentSections;
            set => SetProperty(ref contentSections, value);
        }

        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public bool HasToC
        {
            get => hasToC;
            set => SetProperty(ref hasToC, value);
        }

        public bool IsDownloaded
        {
            get => isDownloaded;
            set => SetProperty(ref isDownloaded, value);
        }

        public ObservableCollection<EBookNavigationItemViewModel> NavigationItems { get; set; }
        public List<EbookSection> SectionList { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public int TotalCharacterCount
        {
            get => totalCharacterCount;
            set => SetProperty(ref totalCharacterCount, value);
        }

        public Dictionary<string, string> Images { get; set; }

        /// <summary>
        /// Walks NavigationItems depth-first, testing each item before its children, and returns
        /// the first match. Items at every level match on the last path segment only,
        /// case-insensitively, so "Text/ch1.xhtml" finds an item with path "OEBPS/Text/CH1.xhtml".
        /// NavigationItems must be set before calling.
        /// </summary>
        public EBookNavigationItemViewModel FindNavItemByPath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }

            foreach (EBookNavigationItemViewModel item in NavigationItems)
            {
                // ToLower uses the current culture. Items with a blank FilePath never match, but
                // their children are still searched.
                if (!string.IsNullOrWhiteSpace(item.FilePath) && item.FilePath.Split('/').Last().ToLower().Equals(filePath.Split('/').Last().ToLower()))
                {
                    return item;
                }

                if (item.NestedItems != null && item.NestedItems.Any())
                {
                    // Nested levels go through FindNavItem, which compares the last segment too.
                    EBookNavigationItemViewModel foundNavItem = FindNavItem(item.NestedItems, filePath);

                    if (foundNavItem != null)
                    {
                        return foundNavItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the navigation lookup, this compares the whole path, ignoring case only. So
        /// "Text/ch1.xhtml" does not find a section stored as "OEBPS/Text/ch1.xhtml". It returns
        /// null when nothing matches.
        /// </summary>
        public EpubContentElement GetContentByFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            // ContentSections must already be set, and each element's FilePath is read for the
            // comparison.
            return ContentSections.FirstOrDefault(item => item.FilePath.Equals(fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Recursive depth-first search comparing last path segments after ToLower. Returns null for
        /// an empty list or a blank path.
        /// </summary>
        private static EBookNavigationItemViewModel FindNavItem(IEnumerable<EBookNavigationItemViewModel> navitems, string filePath)
        {
            // A null list ends this branch of the search the same way an empty one does, letting
            // the caller go on to the next sibling.
            if (navitems == null || !navitems.Any())
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }

            foreach (EBookNavigationItemViewModel item in navitems)
            {
                if (!string.IsNullOrWhiteSpace(item.FilePath) && item.FilePath.Split('/').Last().ToLower().Equals(filePath.Split('/').Last().ToLower()))
                {
                    return item;
                }

                if (item.NestedItems != null && item.NestedItems.Any())
                {
                    EBookNavigationItemViewModel foundNavItem = FindNavItem(item.NestedItems, filePath);

                    if (foundNavItem != null)
                    {
                        return foundNavItem;
                    }
                }
            }

            return null;
        }
    }
}
