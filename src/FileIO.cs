/*
 * Loads a firmware image into MemorySegment arrays, chosen by file extension. A .bin file becomes
 * one segment at address 0. A .hex file is parsed as Intel HEX records. A .nex file is parsed the
 * same way after each line is run through CryptHexString, which applies PowerMod to sixteen
 * eight-digit groups. In both record parsers, data records that continue exactly where the
 * previous one ended go into one buffer, and any address jump closes it through AddSegment and
 * starts a new segment. An unknown extension logs an error and returns null, and a missing file
 * yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalraLor
{
    static class FileIO
    {
        // stałe do odszyfrowania pliku .NEX
        private const uint CRYPT_BASE = 1120146961;
        private const uint NUMBERS_NUMBER = 16;
        private const uint INPUT_HALF_BYTES_NUMBER = 8;
        private const uint OUTPUT_HALF_BYTES_NUMBER = 4;
        private const uint CRYPT_KEY = 6726989;

        // stałe do wczytywania pliku .HEX
        private const uint RECORD_TYPE_Data = 0x00;
        private const uint RECORD_TYPE_EndOfFile = 0x01;
        private const uint RECORD_TYPE_ExtendedSegmentAddress = 0x02;
        private const uint RECORD_TYPE_StartSegmentAddress = 0x03;
        private const uint RECORD_TYPE_ExtendedLinearAddress = 0x04;
        private const uint RECORD_TYPE_StartLinearAddress = 0x05;

        /// <summary>
        /// Computes k to the power p modulo n by right-to-left square-and-multiply over the binary
        /// digits of p, reading the last (least significant) digit first. Example with k=3, p=5,
        /// n=7 and binary 101: first digit 1 gives result 3 and square 2; next digit 0 leaves the
        /// result and makes square 4; last digit 1 gives 3*4 mod 7 = 5, matching 243 mod 7. Both
        /// factors stay below n, so each product fits in ulong.
        /// </summary>
        static uint PowerMod(uint k, uint p, uint n)
        {
            // konwersja podanej liczby w dziesietnym na binarna
            string pBin = Convert.ToString(p, 2);
            // zwrocenie binarnej liczby w postaci tablicy znakow
            char[] p_tab = pBin.ToCharArray();
            // k=k mod n, w przypadku gdy  k>n; aby zmniejszyc ilosc mnozen;
            k %= n;
            // (k^p) mod n
            ulong result = 1; // zmienna przechowujaca wynik potegowania
            ulong square = k; // zmienna przechowujaca wielokrotnosc liczby podnoszonej do potegi
            uint m = (uint)pBin.Length; // ilosc bitow w binarnej postaci wykladnika potegi
            for (; m > 0; m--)
            {
                if (p_tab[m - 1] == '1')
                {
                    result *= square; 	// mnozy wynik przez wielokrotnosc liczby podn do potegi,
                    result %= n; // reszta z dzielenia przez n;
                }
                square *= square; // mnozy wielokrotnosc liczby podnoszonej do potegi przez siebie samego,
                square %= n; // reszta z dzielenia przez n;
            }
            return (uint)result;
        }
        /// <summary>
        /// Transforms the array in place, reusing the same array as the result, and always
        /// processes NUMBERS_NUMBER entries, so the array must hold at least that many.
        /// </summary>
        private static uint[] CryptNumbers(uint[] numbers, uint n, uint e)
        {
            for (int i = 0; i < NUMBERS_NUMBER; i++)
            {
                numbers[i] = PowerMod(numbers[i], e, n);
            }
            return numbers;
        }
        /// <summary>
        /// Only lines of exactly 139 characters are transformed: 9 prefix characters, 128
        /// characters as sixteen 8-digit hex groups, and 2 trailing characters. Every other line,
        /// such as an 11-character end-of-file record, is returned unchanged. The 9-character
        /// prefix is kept, and each group becomes PowerMod(group, CRYPT_KEY, CRYPT_BASE) printed as
        /// 4 uppercase hex digits. The output is therefore 9 + 64 = 73 characters, and the last two
        /// input characters are dropped.
        /// </summary>
        private static string CryptHexString(string str)
        {
            if (str.Length != (1 + 2 + 4 + 2 + (INPUT_HALF_BYTES_NUMBER * NUMBERS_NUMBER) + 2))
            {
                return str;
            }

            char[] prefix = str.ToCharArray(0, (1 + 2 + 4 + 2));
            char[] encodedString = str.ToCharArray((1 + 2 + 4 + 2), (int)(INPUT_HALF_BYTES_NUMBER * NUMBERS_NUMBER));

            uint[] numbers = new uint[NUMBERS_NUMBER];
            for (uint i = 0; i < (INPUT_HALF_BYTES_NUMBER * NUMBERS_NUMBER); i += INPUT_HALF_BYTES_NUMBER)
            {
                char[] tmp = new char[INPUT_HALF_BYTES_NUMBER + 1];
                for (int j = 0; j < INPUT_HALF_BYTES_NUMBER; j++)
                {
                    tmp[j] = encodedString[i + j];
                }
                tmp[INPUT_HALF_BYTES_NUMBER] = '\0';
                // Group i/8 is parsed as unsigned hex; for example, characters 8 to 15 of the
                // encoded part become numbers[1].
                numbers[i / INPUT_HALF_BYTES_NUMBER] =
                    UInt32.Parse(new string(tmp), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            numbers = CryptNumbers(numbers, CRYPT_BASE, CRYPT_KEY);

            char[] encoded = new char[NUMBERS_NUMBER * OUTPUT_HALF_BYTES_NUMBER];
            for (uint i = 0; i < NUMBERS_NUMBER * OUTPUT_HALF_BYTES_NUMBER; i += OUTPUT_HALF_BYTES_NUMBER)
            {
                // X4 pads to at least four digits, so a small result such as 0xA is written as
                // 000A and keeps the fixed 4-character slot.
                string format = "X" + OUTPUT_HALF_BYTES_NUMBER;
                string numbers_to_conv_to_char = numbers[i / OUTPUT_HALF_BYTES_NUMBER].ToString(format);
                char[] chars = numbers_to_conv_to_char.ToCharArray();
                for (int j = 0; j < OUTPUT_HALF_BYTES_NUMBER; j++)
                {
                    encoded[i + j] = chars[j];
                }
            }

            str = new string(prefix) + new string(encoded);
            return str;
        }
        /// <summary>
        /// The extension check ignores case, so .HEX and .hex are handled alike; an unsupported
        /// extension returns null rather than an empty array.
        /// </summary>
        public static MemorySegment[] Load(string path)
        {
            Trace.Debug("Wczytywanie pliku: " + path);
            if (path.EndsWith(".nex", StringComparison.OrdinalIgnoreCase))
            {
                return LoadNex(path);
            }
            else if (path.EndsWith(".hex", StringComparison.OrdinalIgnoreCase))
            {
                return LoadHex(path);
            }
            else if (path.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
            {
                return LoadBin(path);
            }
            Trace.Error("Błąd wczytywania pliku. Złe rozszerzenie pliku");
            return null;
        }
        /// <summary>
        /// Reads the whole file as one segment starting at address 0; a missing file gives an empty
        /// array without a log entry.
        /// </summary>
        private static MemorySegment[] LoadBin(string path)
        {
            List<MemorySegment> list = new List<MemorySegment>();

            if (File.Exists(path))
            {
                byte[] buffer = File.ReadAllBytes(path);
                MemorySegment ms = new MemorySegment(0, (uint)buffer.Length, "");
                ms.bytes = buffer;
                list.Add(ms);
            }

            return list.ToArray();
        }
        /// <summary>
        /// Each line is parsed as an Intel HEX record. Characters 1 to 2 hold the byte count, 3 to
        /// 6 the 16-bit offset, 7 to 8 the type, and the data starts at 9 with two hex digits per
        /// byte. The trailing checksum field is not read. Types 03 and 05 fall through without
        /// effect, and parsing stops at the first type 01 record or the end of the file.
        /// </summary>
        private static MemorySegment[] LoadHex(string path)
        {
            List<MemorySegment> list = new List<MemorySegment>();

            MemoryStream buffer = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(buffer);

            string line = "";
            int i;

            uint normalAddress = 0;

            uint recordLength;
            uint recordOffset;
            uint recordType;

            uint startAddress = 0;

            uint recordEndAddress = 0;

            if (File.Exists(path))
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        recordLength = Convert.ToUInt32(line.Substring(1, 2), 16);
                        recordOffset = Convert.ToUInt32(line.Substring(3, 4), 16);
                        recordType = Convert.ToUInt32(line.Substring(7, 2), 16);

                        if (recordType == RECORD_TYPE_Data)
                        {
                            // A data record that does not start where the previous one ended
                            // closes the current segment. For example, a record at 0x00 with 16
                            // bytes ends at 0x10, and a record at 0x10 continues the segment. A
                            // record at 0x40 saves the 16 bytes at startAddress and starts a new
                            // segment at 0x40. Because recordEndAddress starts at 0, a first
                            // record at address 0 needs no break. A first record elsewhere flushes
                            // an empty buffer, which AddSegment ignores.
                            if (recordOffset + normalAddress != recordEndAddress)
                            {
                                writer.Flush();
                                AddSegment(list, buffer.ToArray(), startAddress);
                                // Truncating the stream and rewinding both it and the writer
                                // empties the buffer; without the reset, the old bytes would be
                                // prefixed to the next segment.
                                buffer.SetLength(0);
                                buffer.Position = 0;
                                writer.Seek(0, SeekOrigin.Begin);
                                startAddress = recordOffset + normalAddress;
                            }

                            for (i = 0; i < recordLength; i++)
                            {
                                writer.Write(
                                    Convert.ToByte(line.Substring((i * 2) + 9, 2), 16)
                                    );
                            }
                            recordEndAddress = recordOffset + normalAddress + recordLength;
                        }
                        else if (recordType == RECORD_TYPE_EndOfFile)
                        {
                            break;
                        }
                        else if (recordType == RECORD_TYPE_ExtendedSegmentAddress &&
                                 recordOffset == 0x0000 &&
                                 recordLength == 0x0002)
                        {
                            // Type 02 sets the base to the 16-bit value times 16, so data 1000
                            // gives base 0x10000. The base is accepted only when the record has
                            // offset 0 and length 2.
                            normalAddress = (Convert.ToUInt32(line.Substring(9, 4), 16)) << 4;
                        }
                        else if (recordType == RECORD_TYPE_ExtendedLinearAddress &&
                                 recordOffset == 0x0000 &&
                                 recordLength == 0x0002)
                        {
                            // Type 04 sets the upper 16 address bits, so data 0800 gives base
                            // 0x08000000, and a following data record at offset 0x0100 lands at
                            // 0x08000100.
                            normalAddress = (Convert.ToUInt32(line.Substring(9, 4), 16)) << 16;
                        }
                    }
                    sr.Close();
                    writer.Flush();
                    // The last open segment is saved here, whether the loop ended on an
                    // end-of-file record or at the end of the file.
                    AddSegment(list, buffer.ToArray(), startAddress);
                }
            }
            else
            {
                Trace.Error("Plik " + path + " nie istnieje");
            }

            return list.ToArray();
        }
        /// <summary>
        /// Uses the same record logic as LoadHex, applied to each line after CryptHexString. Data
        /// lines come out at 73 characters, and the byte count in the kept prefix decides how many
        /// data bytes are read. Unlike LoadHex, a missing file returns an empty array without
        /// logging.
        /// </summary>
        private static MemorySegment[] LoadNex(string path)
        {
            List<MemorySegment> list = new List<MemorySegment>();

            MemoryStream buffer = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(buffer);

            string line = "";
            int i;

            uint normalAddress = 0;

            uint recordLength;
            uint recordOffset;
            uint recordType;

            uint startAddress = 0;

            uint recordEndAddress = 0;

            if (File.Exists(path))
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // odszyfrowanie zaszyfrowanego pliku .NEX
                        line = CryptHexString(line);

                        recordLength = Convert.ToUInt32(line.Substring(1, 2), 16);
                        recordOffset = Convert.ToUInt32(line.Substring(3, 4), 16);
                        recordType = Convert.ToUInt32(line.Substring(7, 2), 16);

                        if (recordType == RECORD_TYPE_Data)
                        {
                            if (recordOffset + normalAddress != recordEndAddress)
                            {
                                writer.Flush();
                                AddSegment(list, buffer.ToArray(), startAddress);
                                buffer.SetLength(0);
                                buffer.Position = 0;
                                writer.Seek(0, SeekOrigin.Begin);
                                startAddress = recordOffset + normalAddress;
                            }

                            for (i = 0; i < recordLength; i++)
                            {
                                writer.Write(
                                    Convert.ToByte(line.Substring((i * 2) + 9, 2), 16)
                                    );
                            }
                            recordEndAddress = recordOffset + normalAddress + recordLength;
                        }
                        else if (recordType == RECORD_TYPE_EndOfFile)
                        {
                            break;
                        }
                        else if (recordType == RECORD_TYPE_ExtendedSegmentAddress &&
                                 recordOffset == 0x0000 &&
                                 recordLength == 0x0002)
                        {
                            normalAddress = (Convert.ToUInt32(line.Substring(9, 4), 16)) << 4;
                        }
                        else if (recordType == RECORD_TYPE_ExtendedLinearAddress &&
                                 recordOffset == 0x0000 &&
                                 recordLength == 0x0002)
                        {
                            normalAddress = (Convert.ToUInt32(line.Substring(9, 4), 16)) << 16;
                        }
                    }
                    sr.Close();
                    writer.Flush();
                    AddSegment(list, buffer.ToArray(), startAddress);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Skips empty buffers, which occur on the first address jump and for files without data
        /// records. Otherwise the segment gets the given start address and length, and the byte
        /// array is used directly as its content.
        /// </summary>
        private static void AddSegment(List<MemorySegment> array, byte[] bytes, uint startAddress)
        {
            // the buffer is flushed at every address jump, also before the first data record
            if (bytes.Length == 0)
                return;

            MemorySegment msegment = new MemorySegment(startAddress, (uint)bytes.Length, "");
            msegment.bytes = bytes;
            array.Add(msegment);
        }
    }
}
