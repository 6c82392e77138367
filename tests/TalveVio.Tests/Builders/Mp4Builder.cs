/*
 * Assembles MP4 files byte by byte from nested boxes: Box prefixes each payload with its size and
 * type, and the helpers encode numbers big-endian. WriteNeroChapters puts a chpl list under
 * moov/udta; WriteChapterTrack stores titles as mdat samples described by a text track that the
 * audio track references.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TalveVio.Tests.Builders
{
    /// <summary>
    /// Writes MP4 files with chapters, either as a Nero chapter list or as a QuickTime chapter
    /// track. The audio is not real; only the boxes the chapter reader looks at are written.
    /// </summary>
    internal static class Mp4Builder
    {
        public static void WriteNeroChapters(string path, int durationMs, params (string Title, int StartMs)[] chapters)
        {
            // The header's last byte is the chapter count; each entry is a start in 100-nanosecond
            // units (1500 ms gives 15,000,000), a one-byte UTF-8 length and the title.
            var chpl = Box("chpl", new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, (byte)chapters.Length },
                Concat(chapters.Select(c => Concat(UInt64((ulong)c.StartMs * 10_000), new[] { (byte)Encoding.UTF8.GetByteCount(c.Title) }, Encoding.UTF8.GetBytes(c.Title))).ToArray()));
            File.WriteAllBytes(path, Concat(Ftyp(), Box("moov", Mvhd(durationMs), Box("udta", chpl)), Box("mdat", new byte[16])));
        }

        public static void WriteChapterTrack(string path, int durationMs, params (string Title, int LengthMs)[] chapters)
        {
            // Each sample is a two-byte byte length followed by the UTF-8 title.
            var samples = chapters.Select(c => Concat(UInt16((ushort)Encoding.UTF8.GetByteCount(c.Title)), Encoding.UTF8.GetBytes(c.Title))).ToArray();
            var ftyp = Ftyp();
            // mdat follows ftyp directly, so samples begin after ftyp's 24 bytes and mdat's 8-byte
            // header, at offset 32; moov therefore comes last.
            var firstSampleOffset = (uint)ftyp.Length + 8;
            // Each sample lasts LengthMs ticks at the mdhd timescale of 1000; stsc and stco put
            // all samples in one chunk.
            var stbl = Box("stbl",
                Box("stts", UInt32(0), UInt32((uint)chapters.Length), Concat(chapters.Select(c => Concat(UInt32(1), UInt32((uint)c.LengthMs))).ToArray())),
                Box("stsz", UInt32(0), UInt32(0), UInt32((uint)chapters.Length), Concat(samples.Select(s => UInt32((uint)s.Length)).ToArray())),
                Box("stsc", UInt32(0), UInt32(1), UInt32(1), UInt32((uint)chapters.Length), UInt32(1)),
                Box("stco", UInt32(0), UInt32(1), UInt32(firstSampleOffset)));
            // Track 1 names track 2 as its chapter track through tref/chap.
            var audio = Box("trak", Tkhd(1), Box("tref", Box("chap", UInt32(2))));
            var text = Box("trak", Tkhd(2), Box("mdia", Box("mdhd", UInt32(0), UInt32(0), UInt32(0), UInt32(1000), UInt32((uint)durationMs)), Box("minf", stbl)));
            File.WriteAllBytes(path, Concat(ftyp, Box("mdat", Concat(samples)), Box("moov", Mvhd(durationMs), audio, text)));
        }

        private static byte[] Ftyp() => Box("ftyp", Encoding.ASCII.GetBytes("M4B "), UInt32(0), Encoding.ASCII.GetBytes("M4B isom"));

        private static byte[] Mvhd(int durationMs) => Box("mvhd", UInt32(0), UInt32(0), UInt32(0), UInt32(1000), UInt32((uint)durationMs), new byte[80]);

        private static byte[] Tkhd(uint trackId) => Box("tkhd", UInt32(0), UInt32(0), UInt32(0), UInt32(trackId), new byte[68]);

        private static byte[] Box(string type, params byte[][] payload)
        {
            var content = Concat(payload);
            // The size includes the 8 header bytes, so an empty payload gives size 8.
            return Concat(UInt32((uint)content.Length + 8), Encoding.ASCII.GetBytes(type), content);
        }

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        private static byte[] UInt16(ushort value) => new[] { (byte)(value >> 8), (byte)value };

        private static byte[] UInt32(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();

        private static byte[] UInt64(ulong value) => BitConverter.GetBytes(value).Reverse().ToArray();
    }
}
