/*
 * Run scans the top-level boxes for moov, reads the movie duration from mvhd, takes chapters from
 * chpl or from a chapter track, and fills in any missing end times. All readers share one stream
 * and set its Position themselves, so the stream must be readable and seekable and one extractor
 * must not run twice at once. Boxes is lazy and resets the position before each step, so callers
 * may read between the items it yields. A missing box is a default Box whose Type is null, and
 * every lookup passes that value on instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalveVio.Mobile.Utilities.MP4
{
    /// <summary>
    /// Reads the chapters of an MP4 audiobook (.m4b, .m4a): the Nero chapter list (moov/udta/chpl)
    /// when there is one, else the QuickTime chapter track that an audio track names in its
    /// tref/chap box. Only the boxes it needs are read, so the audio data is never loaded.
    /// </summary>
    public class ChapterExtractor
    {
        /// <summary>
        /// Run moves this stream's position freely and never restores it.
        /// </summary>
        private readonly Stream stream;

        public ChapterExtractor(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// This stays empty until Run finishes without throwing, and each Run replaces it
        /// completely.
        /// </summary>
        public IEnumerable<ChapterInfo> Chapters { get; private set; } = Enumerable.Empty<ChapterInfo>();

        public void Run()
        {
            var moov = Boxes(0, stream.Length).FirstOrDefault(b => b.Type == "moov");
            if (moov.Type == null)
            {
                throw new InvalidDataException("The file has no moov box, so it is not an MP4 file.");
            }

            var duration = ReadDuration(Child(moov, "mvhd"));
            var udta = Child(moov, "udta");
            var chpl = udta.Type == null ? default : Child(udta, "chpl");
            var chapters = chpl.Type != null ? ReadNeroChapters(chpl) : ReadTrackChapters(moov);

            // An end time of zero means the chapter has none, and Nero entries never carry one.
            // Such a chapter ends where the next one starts, and the last one ends at the movie
            // duration. Example: starts at 0, 90 and 200 s with a 300 s movie give ends at 90, 200
            // and 300 s.
            for (int i = 0; i < chapters.Count; i++)
            {
                if (chapters[i].EndTime == TimeSpan.Zero)
                {
                    chapters[i].EndTime = i + 1 < chapters.Count ? chapters[i + 1].StartTime : duration;
                }
            }
            Chapters = chapters;
        }

        private List<ChapterInfo> ReadNeroChapters(Box chpl)
        {
            // The payload starts with a version byte and 3 flag bytes, plus 4 more bytes when the
            // version is not 0. A single count byte follows, so at most 255 chapters are read.
            stream.Position = chpl.Start;
            var version = ReadByte();
            Skip(version == 0 ? 3 : 7);
            var count = ReadByte();
            var chapters = new List<ChapterInfo>();
            for (int i = 0; i < count; i++)
            {
                // Start times are counted in units of 100 ns.
                var start = TimeSpan.FromTicks((long)ReadUInt64());
                // Each entry gives its title length in one byte, so a title holds at most 255
                // bytes of UTF-8.
                var title = Encoding.UTF8.GetString(ReadBytes(ReadByte()));
                chapters.Add(new ChapterInfo { Title = title, StartTime = start });
            }
            return chapters;
        }

        private List<ChapterInfo> ReadTrackChapters(Box moov)
        {
            // Only the direct children of moov are taken as tracks.
            var tracks = Boxes(moov.Start, moov.End).Where(b => b.Type == "trak").ToList();
            var chapterTrackIds = new HashSet<uint>();
            foreach (var trak in tracks)
            {
                var tref = Child(trak, "tref");
                if (tref.Type != null)
                {
                    // A chap payload is a list of 4-byte track ids. Reading stops once fewer than
                    // 4 bytes remain.
                    foreach (var chap in Boxes(tref.Start, tref.End).Where(b => b.Type == "chap"))
                    {
                        stream.Position = chap.Start;
                        while (stream.Position + 4 <= chap.End)
                        {
                            chapterTrackIds.Add(ReadUInt32());
                        }
                    }
                }
            }

            // The chapter track is the first track whose tkhd id is referenced by any chap box. If
            // no track matches, an empty list is returned.
            var chapterTrack = tracks.FirstOrDefault(t => chapterTrackIds.Contains(ReadFieldAfterDates(Child(t, "tkhd"))));
            var chapters = new List<ChapterInfo>();
            if (chapterTrack.Type == null)
            {
                return chapters;
            }

            var mdia = Child(chapterTrack, "mdia");
            // The mdhd timescale is the number of time units per second used by this track's
            // sample durations.
            var timescale = ReadFieldAfterDates(Child(mdia, "mdhd"));
            var stbl = Child(Child(mdia, "minf"), "stbl");
            var durations = ReadSampleDurations(Child(stbl, "stts"));
            // The size list is padded to the number of durations, so every timed sample has a size
            // entry.
            var sizes = ReadSampleSizes(Child(stbl, "stsz"), durations.Count);
            var offsets = ReadSampleOffsets(stbl, sizes);

            long time = 0;
            // The loop stops at the shorter of the duration list and the offset list, so samples
            // without a located offset are dropped.
            for (int i = 0; i < durations.Count && i < offsets.Count; i++)
            {
                stream.Position = offsets[i];
                // A text sample holds a 2-byte big-endian length followed by the text. Samples
                // under 2 bytes give an empty title. The length is capped at the sample size minus
                // 2, so a size of 12 with a stated length of 20 reads only 10 bytes.
                var length = sizes[i] >= 2 ? ReadUInt16() : 0;
                var text = ReadBytes(Math.Min(length, Math.Max(sizes[i] - 2, 0)));
                // Text starting with the UTF-16 byte order mark FE FF is decoded as big-endian
                // UTF-16 without the mark. Anything else is decoded as UTF-8.
                var title = text.Length >= 2 && text[0] == 0xFE && text[1] == 0xFF
                    ? Encoding.BigEndianUnicode.GetString(text, 2, text.Length - 2)
                    : Encoding.UTF8.GetString(text);
                chapters.Add(new ChapterInfo
                {
                    Title = title,
                    StartTime = TimeSpan.FromSeconds((double)time / timescale),
                    EndTime = TimeSpan.FromSeconds((double)(time + durations[i]) / timescale)
                });
                time += durations[i];
            }
            return chapters;
        }

        private List<long> ReadSampleDurations(Box stts)
        {
            // The 4 version and flag bytes are skipped. Each (count, delta) pair is then expanded
            // into one duration per sample, so (3, 1000) and (1, 500) give 1000, 1000, 1000, 500.
            stream.Position = stts.Start + 4;
            var durations = new List<long>();
            var entries = ReadUInt32();
            for (int i = 0; i < entries; i++)
            {
                var count = ReadUInt32();
                var delta = ReadUInt32();
                durations.AddRange(Enumerable.Repeat((long)delta, (int)count));
            }
            return durations;
        }

        private List<int> ReadSampleSizes(Box stsz, int sampleCount)
        {
            stream.Position = stsz.Start + 4;
            // When size is not 0, it applies to every sample. When size is 0, count per-sample
            // sizes follow. The list has max(count, sampleCount) entries, and entries past count
            // take size. Example: size 0, count 2 and sampleCount 3 read two sizes and add a 0.
            var size = (int)ReadUInt32();
            var count = (int)ReadUInt32();
            return Enumerable.Range(0, Math.Max(count, sampleCount)).Select(i => size != 0 || i >= count ? size : (int)ReadUInt32()).ToList();
        }

        private List<long> ReadSampleOffsets(Box stbl, List<int> sizes)
        {
            var sampleCount = sizes.Count;
            var chunkBox = Child(stbl, "stco");
            var wide = chunkBox.Type == null;
            // Chunk offsets come from stco as 32-bit values, or from co64 as 64-bit values when
            // there is no stco.
            chunkBox = wide ? Child(stbl, "co64") : chunkBox;
            stream.Position = chunkBox.Start + 4;
            var chunkOffsets = Enumerable.Range(0, (int)ReadUInt32()).Select(_ => wide ? (long)ReadUInt64() : ReadUInt32()).ToList();

            var stsc = Child(stbl, "stsc");
            stream.Position = stsc.Start + 4;
            // Each stsc run gives a 1-based first chunk and a number of samples per chunk. A run
            // holds until the next run's first chunk.
            var runs = Enumerable.Range(0, (int)ReadUInt32()).Select(_ => (FirstChunk: (int)ReadUInt32(), Samples: (int)ReadUInt32(), Description: ReadUInt32())).ToList();

            var offsets = new List<long>();
            // Chunks are numbered from 1. Samples in a chunk lie back to back, so each offset is
            // the chunk offset plus the sizes of earlier samples in that chunk. Example: a chunk
            // at 5000 with sizes 12 and 20 gives offsets 5000 and 5012.
            for (int chunk = 1; chunk <= chunkOffsets.Count && offsets.Count < sampleCount; chunk++)
            {
                // The last run with a first chunk at or below this chunk applies, which relies on
                // the runs being in ascending order. With no matching run, the chunk contributes
                // no samples.
                var samplesInChunk = runs.LastOrDefault(r => r.FirstChunk <= chunk).Samples;
                var offset = chunkOffsets[chunk - 1];
                for (int s = 0; s < samplesInChunk && offsets.Count < sampleCount; s++)
                {
                    offsets.Add(offset);
                    // offsets.Count - 1 is the index of the sample just added, so its size moves
                    // the offset to the next sample.
                    offset += sizes[offsets.Count - 1];
                }
            }
            return offsets;
        }

        private TimeSpan ReadDuration(Box mvhd)
        {
            var timescale = ReadFieldAfterDates(mvhd);
            stream.Position = mvhd.Start;
            // In version 1 the timescale is followed by 8-byte dates and an 8-byte duration at
            // payload offset 24. In version 0 the dates are 4 bytes and the 4-byte duration sits
            // at offset 16. Example: a timescale of 600 and a duration of 1,080,000 give 1800 s. A
            // timescale of 0 gives zero instead of dividing.
            var duration = ReadByte() == 1 ? ReadFieldAt(mvhd.Start + 24, true) : ReadFieldAt(mvhd.Start + 16, false);
            return timescale == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds((double)duration / timescale);
        }

        /// <summary>
        /// The field after the creation and modification dates of mvhd, mdhd and tkhd: the
        /// timescale, or the track id. The dates are 4 bytes long in version 0, 8 in version 1.
        /// </summary>
        private uint ReadFieldAfterDates(Box header)
        {
            stream.Position = header.Start;
            // The field offset is 12 (4 version and flag bytes plus two 4-byte dates) or 20 (4
            // plus two 8-byte dates).
            return (uint)ReadFieldAt(header.Start + (ReadByte() == 1 ? 20 : 12), false);
        }

        private ulong ReadFieldAt(long position, bool wide)
        {
            stream.Position = position;
            return wide ? ReadUInt64() : ReadUInt32();
        }

        private Box Child(Box parent, string type)
        {
            // Only direct children are searched. A missing parent yields the missing value again,
            // so lookups can be chained.
            return parent.Type == null ? default : Boxes(parent.Start, parent.End).FirstOrDefault(b => b.Type == type);
        }

        /// <summary>
        /// The boxes between two offsets, each with the range of its payload.
        /// </summary>
        private IEnumerable<Box> Boxes(long start, long end)
        {
            var position = start;
            // Each box header is a 4-byte big-endian size and a 4-byte type. A size of 1 means a
            // 64-bit size follows, making the header 16 bytes. A size of 0 means the box runs to
            // the end of the range. A size smaller than its header ends the walk, which also stops
            // a zero-length loop.
            while (position + 8 <= end)
            {
                stream.Position = position;
                long size = ReadUInt32();
                var type = Encoding.ASCII.GetString(ReadBytes(4));
                var header = 8;
                if (size == 1)
                {
                    size = (long)ReadUInt64();
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < header)
                {
                    yield break;
                }
                // The yielded range is the payload, with its end clipped to the range. Example: a
                // box at offset 100 with a 64-bit size of 5000 covers 116 to 5100.
                yield return new Box(type, position + header, Math.Min(position + size, end));
                position += size;
            }
        }

        private byte ReadByte()
        {
            // Stream.ReadByte returns -1 at the end of the stream. That is turned into an
            // exception, so a truncated file never yields a 255 byte.
            var value = stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }
            return (byte)value;
        }

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                // Stream.Read may return fewer bytes than asked for, so reading loops until the
                // buffer is full. A return of 0 means the stream has ended.
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// MP4 stores integers big-endian. The operands are evaluated left to right, so the first
        /// byte read becomes the high byte.
        /// </summary>
        private ushort ReadUInt16() => (ushort)((ReadByte() << 8) | ReadByte());

        private uint ReadUInt32() => ((uint)ReadUInt16() << 16) | ReadUInt16();

        private ulong ReadUInt64() => ((ulong)ReadUInt32() << 32) | ReadUInt32();

        /// <summary>
        /// This only moves the position. Running past the end shows up at the next read.
        /// </summary>
        private void Skip(int count) => stream.Position += count;

        /// <summary>
        /// Start is the first payload byte after the header and End is the exclusive end.
        /// default(Box) has a null Type and stands for a box that was not found.
        /// </summary>
        private struct Box
        {
            public Box(string type, long start, long end)
            {
                Type = type;
                Start = start;
                End = end;
            }

            public string Type { get; }

            public long Start { get; }

            public long End { get; }
        }
    }
}
