using System.IO;
using Xunit;

namespace RalraLor.Tests
{
    public class FileIOTests
    {
        private static string Write(string name, string text)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void Hex_SplitsSegmentsWhereTheAddressJumps_AndAppliesExtendedAddresses()
        {
            string path = Write("segmenty.hex",
                ":0400000001020304F2\n" +     // 0x0000
                ":0400040005060708DE\n" +     // 0x0004, continues the first segment
                ":020100000A0BE8\n" +         // 0x0100, a jump
                ":020000040001F9\n" +         // extended linear address 0x0001xxxx
                ":010000000CF3\n" +           // 0x10000
                ":020000021000EC\n" +         // extended segment address 0x1000 << 4
                ":010010000DE2\n" +           // 0x10010
                ":00000001FF\n");

            MemorySegment[] segments = FileIO.Load(path);

            Assert.Equal(4, segments.Length);
            Assert.Equal(0u, segments[0].info.addr);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, segments[0].bytes);
            Assert.Equal(0x100u, segments[1].info.addr);
            Assert.Equal(new byte[] { 0x0A, 0x0B }, segments[1].bytes);
            Assert.Equal(0x10000u, segments[2].info.addr);
            Assert.Equal(0x10010u, segments[3].info.addr);
            Assert.Equal(1u, segments[3].info.length);
        }

        [Fact]
        public void Hex_StartingAboveZero_HasNoEmptySegment()
        {
            string path = Write("od_adresu.hex", ":020000040001F9\n:020010000102EB\n:00000001FF\n");

            MemorySegment[] segments = FileIO.Load(path);

            Assert.Single(segments);
            Assert.Equal(0x10010u, segments[0].info.addr);
        }

        [Fact]
        public void Bin_IsOneSegmentAtZero_AndOtherExtensionsAreRefused()
        {
            string path = Path.Combine(Path.GetTempPath(), "obraz.bin");
            File.WriteAllBytes(path, new byte[] { 9, 8, 7 });

            MemorySegment[] segments = FileIO.Load(path);

            Assert.Single(segments);
            Assert.Equal(0u, segments[0].info.addr);
            Assert.Equal(new byte[] { 9, 8, 7 }, segments[0].bytes);
            Assert.Null(FileIO.Load(Write("obraz.txt", "")));
        }
    }
}
