// Stand-in for the app's REST API and blob storage (not the real backend): builds an MP4
// audiobook (.m4b) with the boxes the app's ChapterExtractor reads: ftyp, moov with mvhd (the
// duration) and udta/chpl (a Nero chapter list, version 1), and an empty mdat: nothing plays here.
using System.Buffers.Binary;
using System.Text;

namespace BookServer
{
    public static class Mp4Writer
    {
        private const uint TimeScale = 1000;

        public static byte[] Build(IReadOnlyList<AudioChapter> chapters)
        {
            var duration = (uint)chapters.Sum(x => x.Seconds) * TimeScale;
            var chapterList = new List<byte[]> { new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, (byte)chapters.Count } };
            long start = 0;
            foreach (var chapter in chapters)
            {
                var title = Encoding.UTF8.GetBytes(chapter.Title);
                title = title.Length > 255 ? title[..255] : title;
                // Starts are counted in units of 100 ns.
                chapterList.Add(UInt64((ulong)TimeSpan.FromSeconds(start).Ticks));
                chapterList.Add(new[] { (byte)title.Length });
                chapterList.Add(title);
                start += chapter.Seconds;
            }
            var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("M4B "), UInt32(0), Encoding.ASCII.GetBytes("M4B M4A mp42isom"));
            var moov = Box("moov", MovieHeader(duration), Box("udta", Box("chpl", chapterList.ToArray())));
            return Concat(ftyp, moov, Box("mdat"));
        }

        private static byte[] MovieHeader(uint duration)
        {
            // Version 0: dates, time scale, duration, rate 1.0, volume 1.0, reserved, the unity
            // matrix, pre-defined fields and the next track id.
            var matrix = Concat(UInt32(0x00010000), UInt32(0), UInt32(0), UInt32(0), UInt32(0x00010000), UInt32(0), UInt32(0), UInt32(0), UInt32(0x40000000));
            return Box("mvhd", UInt32(0), UInt32(0), UInt32(0), UInt32(TimeScale), UInt32(duration), UInt32(0x00010000),
                new byte[] { 1, 0 }, new byte[10], matrix, new byte[24], UInt32(1));
        }

        private static byte[] Box(string type, params byte[][] payload)
        {
            var content = Concat(payload);
            return Concat(UInt32((uint)content.Length + 8), Encoding.ASCII.GetBytes(type), content);
        }

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(x => x).ToArray();

        private static byte[] UInt32(uint value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            return bytes;
        }

        private static byte[] UInt64(ulong value)
        {
            var bytes = new byte[8];
            BinaryPrimitives.WriteUInt64BigEndian(bytes, value);
            return bytes;
        }
    }
}
