/*
 * Describes the device's memory areas and holds their contents. MemoryInfo keeps an area's start
 * address, length and per-page timing values, and answers bounds checks and write, read and erase
 * time estimates from them. The code, RAM and data subclasses load those values from DeviceXML
 * under their own page key. MemorySegment pairs such a description with a byte buffer of the same
 * length and folds it into an 8-bit checksum through Command.crc_ibutton_update.
 */
namespace RalraLor
{
    /// <summary>
    /// The base MemoryInfo is used here, so page size and timings stay 0; only the address, length
    /// and name carry meaning for a segment.
    /// </summary>
    public class MemorySegment
    {
        public MemoryInfo info;
        public byte[] bytes;
        public MemorySegment(uint address, uint length, string name)
        {
            info = new MemoryInfo(address, length, name);
            bytes = new byte[length];
        }

        public byte GetChecksum()
        {
            return GetChecksum(0, (uint)bytes.Length);
        }
        /// <summary>
        /// Folds length bytes starting at start into a running value that begins at 0, one
        /// Command.crc_ibutton_update call per byte. Positions past the end of bytes are fed as
        /// 255, so the result always covers exactly length steps: with a 4-byte buffer,
        /// GetChecksum(2, 4) folds bytes[2], bytes[3], 255, 255.
        /// </summary>
        public byte GetChecksum(uint start, uint length)
        {
            byte ret = 0;

            for (uint i = 0; i < length; i++)
            {
                if (start + i >= bytes.Length)    // Zabezpieczenie, gdy wyjdzie poza rozmiar pamięci
                {
                    ret = Command.crc_ibutton_update(ret, 255);
                    continue;
                }
                ret = Command.crc_ibutton_update(ret, bytes[start + i]);
            }

            Trace.Debug("GetChecksum: " + ret);

            return ret;
        }

        public override string ToString()
        {
            return "Blok pamięci " + info.name + " adres:0x" + info.addr.ToString("X8") + " długość:" + info.length + " B";
        }
    }

    /// <summary>
    /// Klasa opisująca obszar pamięci i oferująca szereg funkcji i parametrów pomocnicznych.
    /// Pola tej klasy są RO.
    /// </summary>
    public class MemoryInfo
    {
        // RO
        public string name { get { return itsName; } protected set { itsName = value; } }
        /// <summary>
        /// Setters are protected: outside code only reads these values, while the constructor and
        /// the subclasses fill them in.
        /// </summary>
        public uint addr { get { return itsAddressOfBeginning; } protected set { itsAddressOfBeginning = value; } }
        public uint length { get { return itsLength; } protected set { itsLength = value; } }
        public int page_size { get { return itsPageSize; } protected set { itsPageSize = value; } }
        public int page_write_time { get { return itsPageWriteTime; } protected set { itsPageWriteTime = value; } }
        public int byte_read_time { get { return itsByteReadTime; } protected set { itsByteReadTime = value; } }

        // Prywatne RW
        private uint itsAddressOfBeginning;
        private uint itsLength;
        private int itsPageSize;
        private int itsPageWriteTime;
        private int itsByteReadTime;
        private string itsName;

        /// <summary>
        /// Page size and timings start at 0; the Code, Ram and Data subclasses load real values
        /// from DeviceXML.
        /// </summary>
        public MemoryInfo(uint addr_, uint len_, string name_)
        {
            name = name_;
            addr = addr_;
            length = len_;
            page_size = 0;
            page_write_time = 0;
            byte_read_time = 0;
        }

        /// <summary>
        /// Rounds the byte count up to whole pages, multiplies by page_write_time and divides by
        /// 1000, truncating. Example: page_size 128 and 300 bytes give 2 pages plus 1 for the
        /// 44-byte remainder, so 3; with page_write_time 4500 the result is 13500 / 1000 = 13.
        /// Needs a nonzero page_size, which the base constructor leaves at 0.
        /// </summary>
        public int GetWriteTime(int number_of_bytes_to_write)
        {
            long num = number_of_bytes_to_write / page_size;
            if (number_of_bytes_to_write % page_size != 0)
                num++;
            long scale = 1000;
            return (int)(num * page_write_time / scale);

        }

        /// <summary>
        /// The cast to long comes before the multiply, so bytes times byte_read_time cannot
        /// overflow int before the division by 1000. Example: 2000 bytes at 3 per byte gives 6000 /
        /// 1000 = 6.
        /// </summary>
        public int GetReadTime(int number_of_bytes_to_read)
        {
            long scale = 1000;
            return (int)((long)number_of_bytes_to_read * byte_read_time / scale);
        }

        /// <summary>
        /// Tests the segment's whole range, first to last byte, against this area.
        /// </summary>
        public bool IsSegmentInBounds(MemorySegment segment_to_check)
        {
            return IsAddressInBounds(segment_to_check.info.addr, segment_to_check.info.length);
        }

        /// <summary>
        /// True for addresses from addr up to addr + length - 1; a zero-length area contains no
        /// address.
        /// </summary>
        public bool IsAddressInBounds(uint address_to_check)
        {
            if (addr <= address_to_check && addr + length > address_to_check)
                return true;
            return false;
        }

        /// <summary>
        /// The length is cut by one so the test compares the last byte, not the one after it.
        /// Example: area 0x100 with length 0x10 covers 0x100..0x10F; checking 0x108 with length 8
        /// tests 0x10F &lt; 0x110 and passes, length 9 tests 0x110 and fails. A length of 0 is
        /// checked like a length of 1.
        /// </summary>
        public bool IsAddressInBounds(uint address_to_check, uint length_to_check)
        {
            if (length_to_check > 0)
                length_to_check--;

            if (addr <= address_to_check && addr + length > address_to_check + length_to_check)
                return true;
            return false;

        }
    }

    /// <summary>
    /// Code area: besides the shared values it loads a page erase time and can estimate erase and
    /// move times.
    /// </summary>
    public class CodeMemoryInfo : MemoryInfo
    {
        // RO
        public int page_erase_time { get { return itsPageEraseTime; } private set { itsPageEraseTime = value; } }

        // RW
        private int itsPageEraseTime;


        /// <summary>
        /// Every value is looked up in DeviceXML by device type under the "DeviceCodePage" key; the
        /// erase time has a lookup of its own.
        /// </summary>
        public CodeMemoryInfo(DevType type_, uint addr_, uint len_, string name_) : base(addr_, len_, name_)
        {
            string deviceMemoryType = "DeviceCodePage";
            page_size = DeviceXML.GetPageSize(type_, deviceMemoryType);
            page_write_time = DeviceXML.GetPageWriteTime(type_, deviceMemoryType);
            byte_read_time = DeviceXML.GetByteWriteTime(type_, deviceMemoryType);
            page_erase_time = DeviceXML.GetCodePageEraseTime(type_);
        }

        /// <summary>
        /// Same page rounding as GetWriteTime, scaled by page_erase_time: 129 bytes on 128-byte
        /// pages count as 2 pages.
        /// </summary>
        public int GetEraseTime(int number_of_bytes_to_erase)
        {
            long num = number_of_bytes_to_erase / page_size;
            if (number_of_bytes_to_erase % page_size != 0)
                num++;
            long scale = 1000;
            return (int)(num * page_erase_time / scale);
        }

        /// <summary>
        /// Moving is estimated as writing the same number of bytes.
        /// </summary>
        public int GetMoveTime(int number_of_bytes_to_move)
        {
            return GetWriteTime(number_of_bytes_to_move);
        }
    }


    /// <summary>
    /// Dodatkowe parametry obszaru pamięci RAM
    /// </summary>
    public class RamMemoryInfo : MemoryInfo
    {
        /// <summary>
        /// Loads page size and timings for this device type under the "DeviceRamPage" key; no erase
        /// time is kept for RAM.
        /// </summary>
        public RamMemoryInfo(DevType type_, uint addr_, uint len_, string name_) : base(addr_, len_, name_)
        {
            string deviceMemoryType = "DeviceRamPage";
            page_size = DeviceXML.GetPageSize(type_, deviceMemoryType);
            page_write_time = DeviceXML.GetPageWriteTime(type_, deviceMemoryType);
            byte_read_time = DeviceXML.GetByteWriteTime(type_, deviceMemoryType);
        }
    }

    /// <summary>
    /// Dodatkowe parametry obszaru pamięci danych
    /// </summary>
    public class DataMemoryInfo : MemoryInfo
    {
        /// <summary>
        /// Loads page size and timings under the "DeviceDataPage" key; like RAM, no erase time is
        /// kept.
        /// </summary>
        public DataMemoryInfo(DevType type_, uint addr_, uint len_, string name_) : base(addr_, len_, name_)
        {
            string deviceMemoryType = "DeviceDataPage";
            page_size = DeviceXML.GetPageSize(type_, deviceMemoryType);
            page_write_time = DeviceXML.GetPageWriteTime(type_, deviceMemoryType);
            byte_read_time = DeviceXML.GetByteWriteTime(type_, deviceMemoryType);
        }
    }


}
