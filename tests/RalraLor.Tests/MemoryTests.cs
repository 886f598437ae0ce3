/*
 * Checks three parts of the memory model: address and segment bounds of an area, transfer times
 * rounded up to whole code-memory pages, and segment checksums that pad bytes past the end as
 * erased 0xFF.
 */
using Xunit;

namespace RalraLor.Tests
{
    public class MemoryTests
    {
        [Fact]
        public void Bounds_CoverTheWholeRangeInsideTheArea()
        {
            MemoryInfo area = new MemoryInfo(0x100, 0x100, "RAM");

            // The area spans 0x100 to 0x1FF, so 0x100 bytes from its start fit exactly, while
            // starting one byte later overruns by one.
            Assert.True(area.IsAddressInBounds(0x100, 0x100));
            Assert.False(area.IsAddressInBounds(0x101, 0x100));
            Assert.True(area.IsAddressInBounds(0x1FF, 0));
            Assert.False(area.IsAddressInBounds(0x200, 1));
            Assert.False(area.IsAddressInBounds(0xFF));
            // A segment at 0x180 with length 0x80 ends exactly at 0x200; length 0x81 passes it.
            Assert.True(area.IsSegmentInBounds(new MemorySegment(0x180, 0x80, "")));
            Assert.False(area.IsSegmentInBounds(new MemorySegment(0x180, 0x81, "")));
        }

        [Fact]
        public void Times_RoundUpToWholePages()
        {
            // mainboard code memory: 256 B pages, 4500 us to write or erase a page, 2 us to read a byte
            CodeMemoryInfo code = new CodeMemoryInfo(DevType.mainboard, 0, 0x1E000, "CODE");

            // 300 bytes need 2 pages, so 9000 us gives 9, while 256 bytes fill 1 page, so 4500 us
            // gives 4.
            Assert.Equal(9, code.GetWriteTime(300));
            Assert.Equal(4, code.GetWriteTime(256));
            Assert.Equal(9, code.GetEraseTime(257));
            Assert.Equal(9, code.GetMoveTime(512));
            Assert.Equal(10, code.GetReadTime(5000));
        }

        [Fact]
        public void SegmentChecksum_CountsBytesPastTheEndAsErased()
        {
            MemorySegment segment = new MemorySegment(0, 4, "");
            segment.bytes = new byte[] { 1, 2, 3, 4 };

            // Reading 4 bytes from offset 2 finds only 3 and 4, so the two missing bytes count as
            // 0xFF.
            Assert.Equal(Command.GetCrc(new byte[] { 3, 4, 0xFF, 0xFF }), segment.GetChecksum(2, 4));
            Assert.Equal(Command.GetCrc(segment.bytes), segment.GetChecksum());
        }
    }
}
