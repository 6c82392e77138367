/*
 * Builds a list of AudioBookChapter values for an audiobook, either by running ChapterExtractor
 * over an MP4 stream or by deserialising a JSON array. The file-path entry point first checks the
 * shared cache under the path plus an "-extracted_chapters" suffix. It opens the file only when
 * that entry has expired, and caches newly extracted results for 30 days. Errors raised while
 * copying extracted chapters are reported through the crash reporting service instead of being
 * thrown to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities.MP4;
using Newtonsoft.Json;

namespace TalveVio.Mobile.Services
{
    internal class AudioBookLoaderService : IAudioBookLoaderService
    {
        private readonly ICacheService cacheService;
        private readonly ICrashReportingService crashReportingService;

        public AudioBookLoaderService(ICrashReportingService crashReportingService, ICacheService cacheService)
        {
            this.crashReportingService = crashReportingService;
            this.cacheService = cacheService;
        }

        public async Task<IEnumerable<AudioBookChapter>> GetAudioBookChaptersFromFileAsync(string filePath)
        {
            // An unexpired cached result, even an empty list, skips all file access.
            if (cacheService.IsExpired($"{filePath}-extracted_chapters") == false)
            {
                return cacheService.Get<IEnumerable<AudioBookChapter>>($"{filePath}-extracted_chapters");
            }

            // Stays null when the file does not exist, so callers get null rather than an empty
            // list in that case.
            IEnumerable<AudioBookChapter> audioBookChapters = null;
            if (File.Exists(filePath))
            {
                using var stream = File.OpenRead(filePath);
                audioBookChapters = await GetAudioBookChaptersFromStreamAsync(stream);

                // The stream path always returns a list, so an empty one is cached as well.
                if (audioBookChapters != null)
                {
                    cacheService.Add($"{filePath}-extracted_chapters", audioBookChapters, System.TimeSpan.FromDays(30));
                }
            }

            return audioBookChapters;
        }

        public IEnumerable<AudioBookChapter> GetAudioBookChaptersFromJSONString(string chaptersJSON)
        {
            var audioBookChapters = new List<AudioBookChapter>();
            // Null or empty input yields an empty list, not null.
            if (string.IsNullOrEmpty(chaptersJSON) == false)
            {
                audioBookChapters = JsonConvert.DeserializeObject<List<AudioBookChapter>>(chaptersJSON);
            }

            return audioBookChapters;
        }

        public async Task<IEnumerable<AudioBookChapter>> GetAudioBookChaptersFromStreamAsync(Stream stream)
        {
            return await GetAudioBookChaptersAsync(stream);
        }

        private async Task<IEnumerable<AudioBookChapter>> GetAudioBookChaptersAsync(Stream stream)
        {
            var audioBookChapters = new List<AudioBookChapter>();
            var chapterExtractor = new ChapterExtractor(stream);
            // Run sits outside the try, so only failures while copying chapters are caught and
            // reported, and any chapters added before a failure are still returned.
            chapterExtractor.Run();
            try
            {
                foreach (var chapter in chapterExtractor.Chapters)
                {
                    audioBookChapters.Add(new AudioBookChapter()
                    {
                        Title = chapter.Title,
                        StartTime = chapter.StartTime,
                        EndTime = chapter.EndTime
                    });
                }
            }
            catch (System.Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex, new Dictionary<string, string>()
                {
                    { "View", nameof(AudioBookLoaderService) },
                    { "Description", "Extracting chapters from mp4 file failed" }
                });
            }

            return audioBookChapters;
        }
    }
}
