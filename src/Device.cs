/*
 * Models one device on a bus and drives its memory over a command channel: reading, erasing,
 * writing, moving RAM into code memory, linking to a port and updating firmware. The Device
 * constructor builds one DeviceInfo and hands that same object to DeviceUtils, DeviceActions and
 * DeviceCombo. DeviceCombo runs multi-step jobs by calling DeviceActions, whose methods each send
 * a single command through Command, wait a computed time and unpack the reply. Most steps retry a
 * fixed number of times and compare a one-byte CRC read from the device with one computed locally.
 * DeviceActions memory commands need a nonzero port, which LinkIfNeeded obtains on first use;
 * firmware update stages data in RAM and then moves it into code memory.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace RalraLor
{
    /// <summary>
    /// klasa zarządzająca pojedynczym urządzeniem z magistrali.
    /// Każda instancja tej klasy jest odrębnym urządzeniem
    /// </summary>
    class Device
    {
        /* Stałe opisujące różne timey potrzebne w komunikacji z urządzeniem */

        private const int TIMEOUT_READ = 100;
        /// <summary>
        /// Pause taken after a caught exception before the next attempt. The retry loops in Device
        /// also use it before giving up, so a total failure still costs one more pause.
        /// </summary>
        private const int TIMEOUT_AFTER_EXCEPTION = 100;
        private const int TIMEOUT_MEMCHK_SHORT = 100;

        //tryby retransmisji w funkcjach do komunikacji z urządzeniami
        private const int RETRANSMISSIONS_MAX = 5;

        //następna para wyznacza procent dodawanego czasu - ograniczenia magistrali USB itp. przeciążenia & background operations
        private const int MULTIPLIER = 13;
        /// <summary>
        /// MULTIPLIER and DIVIDER together scale a byte count into a reply timeout of 1.3 units per
        /// byte. Integer division truncates, so 100 bytes give 130 and 7 bytes give 9.
        /// </summary>
        private const int DIVIDER = 10;

        /* poniżej statyczne informacje o urządzeniu */
        public DeviceInfo about;
        /// <summary>
        /// utils, actions and combos all hold the same DeviceInfo object as about. When GetInfo
        /// later refreshes it through UpdateInfo, every component sees the new memory layout and
        /// version at once.
        /// </summary>
        public DeviceUtils utils;
        public DeviceActions actions;
        public DeviceCombo combos;

        /* Kolejka, w której przechowujemy wszystkie pliki firmware,
         * które należy wgrać do zalinkowanego urządzenia po kolei */
        Queue<FirmwareFile> firmwareQueue;
        
        /// <summary>
        /// jedyny publiczny konstruktor urządzenia;
        /// wypełnia wszywstkie podkomponenty i kopiuje przydatne informacje do zmiennych publicznych
        /// </summary>
        /// <param name="parentId">ID magistrali, do której dołączone jest urządzenie</param>
        /// <param name="info">referencja do struktury ze wszystkimi informacjami o urządzeniu</param>
        public Device(int parentId, Defs.cmd_info_t info)
        {
            // about must exist first, because DeviceUtils, DeviceActions and DeviceCombo each take
            // it. DeviceCombo also takes this Device, because Update reads the firmware queue and
            // the device info through it.
            about = new DeviceInfo(parentId, info);
            utils = new DeviceUtils(about);
            actions = new DeviceActions(about, utils);
            combos = new DeviceCombo(about, utils, actions, this);
            firmwareQueue = new Queue<FirmwareFile>();

            // The message is built with ToString, so the name and mcu lookups and the version
            // formatting already run during construction.
            Trace.Info("Dodaję urządzenie: " + this.ToString());
        }

        /// <summary>
        /// zwraca wszystkie informacje o ustrojstwie w jednej przydatnie wyglądającej linii
        /// </summary>
        /// <returns>informacje o USSOJSTIE</returns>
        public override string ToString()
        {
            // The ID is printed as eight upper-case hex digits. NUL characters in the version
            // become '?', because UpdateInfo copies six raw characters, which may include NULs.
            return about.name + " (mcu:" + about.mcu + ", id:" + about.ID.ToString("X8") + ", v:" + about.version_main.Replace('\0', '?') + ")";   
        }

        /*****
         * PUBLIC
         * *****/

        /// <summary>
        /// Assigns new firmware file to be programmed to the device.
        /// </summary>
        /// <param name="file">Loaded and properly validated firmware <code>FirmwareFile</code> object.</param>
        public void SetUpgradeQueue(FirmwareFile file)
        {
            // Clearing first means the queue never holds more than one file. Passing null leaves
            // it empty, so a later Update processes no files and reports success straight away.
            firmwareQueue.Clear();
            if(file != null)
                firmwareQueue.Enqueue(file);
        }


        /// <summary>
        /// Returns the live queue, not a copy. Update only enumerates it and never dequeues, so a
        /// file stays queued after an update until SetUpgradeQueue is called again.
        /// </summary>
        public Queue<FirmwareFile> GetUpgradeQueue()
        {
            return firmwareQueue;
        }

        /// <summary>
        /// Funkcja zwracająca pamięć do górnej warstwy aplikacji na podstawie żądania otrzymanego z dzieciątka.
        /// </summary>
        /// <remarks>Nie używać w warstwach wyżej, bo zostaną złamane założenia o wewnętrznej strukturze klasy Device</remarks>
        /// <param name="address">Adres pamięci, z którego chcemy odczytać pamięć</param>
        /// <param name="length">rozmiar danych do odczytu</param>
        /// <returns>Bufor z wynikiem odczytu</returns>
        private bool MemGet(ushort updatePort, uint address, uint length, out byte[] bytes)
        {
            // A single MemGet command carries at most max_memget_size bytes, and cmdMemGet splits
            // larger reads before calling here. Going over the limit throws rather than returning
            // false.
            if (length > about.max_memget_size)
            {
                throw new Exception("Nie mogę pobrać więcej jak " + about.max_memget_size + " danych w jednej komendzie.");
            }

            // Collects only the payload bytes that follow the reply header. The loop breaks on the
            // first success, so the stream holds the payload of exactly one reply.
            System.IO.MemoryStream memory_stream = new System.IO.MemoryStream();            
            
            // Up to RETRANSMISSIONS_MAX attempts. After the last one fails, the user may ask for
            // more attempts, and each further failure asks again.
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    // About 1.3 ms per byte. For example, 200 bytes gives 260 ms.
                    int time_for_data_len = (int)((MULTIPLIER*length) / DIVIDER);

                    // Request and reply are paired by order: the request goes out, then
                    // Command.Read waits up to the computed timeout for CMD_MEM_SET replies, and
                    // the first entry is taken. If the list is empty, the indexing throws and the
                    // attempt counts as failed.
                    Command.MemGet(updatePort, address, length);
                    List<byte[]> bytes_rxed = Command.Read(time_for_data_len, Defs.Cmds.CMD_MEM_SET);
                    byte[] byte_stream = bytes_rxed[0];

                    // The reply array is pinned so that its address stays fixed while
                    // Marshal.PtrToStructure reads the header fields from that raw address. The
                    // handle is freed as soon as the struct has been built.
                    GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                    Defs.cmd_mem_set_t mem_set_head = (Defs.cmd_mem_set_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_mem_set_t));
                    data_pinned_handle.Free();

                    // The payload starts right after the header. The header size comes from
                    // Marshal.SizeOf of cmd_mem_set_t, so that struct's layout decides where the
                    // payload begins.
                    for (int j = Marshal.SizeOf(mem_set_head); j < byte_stream.Length; j++)
                    {
                        memory_stream.WriteByte(byte_stream[j]);
                    }

                }
                catch (Exception ex)
                {
                    Trace.Warning("Problem podczas czytania pamięci urządzenia: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    // Only the final attempt asks the user; earlier failures just wait and loop.
                    if (i == RETRANSMISSIONS_MAX)
                    {
                        // A modal Yes/No dialog that blocks the calling thread until answered. Yes
                        // is the default button.
                        DialogResult res = System.Windows.Forms.MessageBox.Show(
                            "Napotkano problemy przy odczycie pamięci.\n" + 
                            "Może to wynikać z zerwania połączenia lub błędu odpytywanego urządzenia.\n\n" +
                            "Czy chcesz ponowić odczyt?",
                            "Błąd odczytu pamięci",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1
                            );

                        if (res == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Decrementing i cancels the loop increment, so the next pass runs
                            // again as the final attempt. A further failure then brings up the
                            // dialog again, with no upper bound.
                            i--;
                            continue;
                        }
                        else
                        {
                            // On No, the out array is null and false is returned; callers check
                            // the flag before touching the bytes.
                            bytes = null;
                            Trace.Error("Nie udało się odczytać pamięci urządzenia. (adres: " + address + " długość " + length + ")");
                            return false;
                        }
                    }
                    continue;
                }
                // Reached only after an attempt that did not throw, and it ends the retry loop.
                break;
            }

            // The payload length is whatever the reply carried past its header. This method does
            // not compare it with the requested length.
            bytes = memory_stream.ToArray();
            return true;

        }

        /// <summary>
        /// Funkcja odpowiedzialna za zapisywanie pamięci w chyba każdym nieskonfigurowanym urządzeniu.
        /// </summary>
        /// <remarks>Nie używać w warstwach wyżej, bo zostaną złamane założenia o wewnętrznej strukturze klasy Device</remarks>
        /// <param name="bytesToSend">Dane do zapisania</param>
        /// <returns>Informacja, czy udało się zapisać pamięć</returns>
        private bool MemSetAndChk(ushort updatePort, byte[] bytesToSend,  uint address)
        {
            // The expected CRC is computed once from the outgoing data and compared with every
            // checksum reply, including the replies after a rewrite.
            byte algSum = Command.GetCrc(bytesToSend);

            // The outer loop performs the write itself, at most RETRANSMISSIONS_MAX times.
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    Command.MemSet(updatePort, address, bytesToSend);
                    // Waits the write time of the target memory for this length before asking for
                    // a checksum, so the check does not run while the device is still writing.
                    // GetMemoryWriteTime throws for an address outside every known memory, and the
                    // outer catch handles that.
                    Command.Wait(utils.GetMemoryWriteTime(address, (uint)bytesToSend.Length));
                        
                    // With RETRANSMISSIONS_MAX at 5, 5/2+1 gives 3 checksum requests per write. A
                    // check that throws only repeats the check. A wrong checksum breaks out, so
                    // the outer loop writes the data again.
                    for (int j = 1; j <= RETRANSMISSIONS_MAX / 2 + 1; j++)
                    {
                        try
                        {
                            Command.MemChk(updatePort, address, (uint)bytesToSend.Length);
                            // The reply timeout is the target memory's read time for the written
                            // length.
                            int time_for_data_len = utils.GetMemoryReadTime(address, (uint)bytesToSend.Length);
                            
                            List<byte[]> bytes_rxed = Command.Read(time_for_data_len, Defs.Cmds.CMD_MEM_CHK);
                            byte[] byte_stream = bytes_rxed[0];

                            GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                            Defs.cmd_mem_chk_t mem_chk = (Defs.cmd_mem_chk_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_mem_chk_t));
                            data_pinned_handle.Free();

                            // A mismatch means the stored bytes differ from the data sent, so
                            // asking again would not help; breaking out leads to a fresh write.
                            if (mem_chk.checksum != algSum)
                            {
                                Trace.Debug("Błąd checksumy. Oczekiwano: 0x" + algSum.ToString("X2") + " przyszło: 0x" + mem_chk.checksum.ToString("X2"));
                                break;
                            }

                            // A matching checksum returns straight out of both loops.
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Trace.Debug("Wyjątek przy sprawdzaniu checksumy:" + ex.Message);
                            Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                            continue;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Only the write, the wait or the write-time lookup can land here, because
                    // check errors are caught by the inner loop. A failure on the last attempt
                    // returns false without writing again.
                    Trace.Debug("Wyjątek przy zapisywaniu do pamięci: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    if (i == RETRANSMISSIONS_MAX) 
                        return false;
                    continue;
                }
            }
            // Reached when every write ended with a checksum mismatch or with checks that all
            // threw: the memory was never verified.
            return false;
        }

        /// <summary>
        /// Asks the device for the checksum of a whole segment and compares it with the segment's
        /// own GetChecksum. A mismatch or an exception both lead to another request, up to
        /// RETRANSMISSIONS_MAX times. Nothing is rewritten here.
        /// </summary>
        public bool ChkSegment(ushort updatePort, MemorySegment segment)
        {

            // Stays false unless a matching checksum arrives. If every attempt mismatches, the
            // loop ends and false is returned.
            bool success = false;
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    Command.MemChk(updatePort, segment.info.addr, segment.info.length);

                    // Same 1.3 scaling as MemGet; for example, a 1000-byte segment waits up to
                    // 1300.
                    int time_for_data_len = (int)((MULTIPLIER * segment.info.length) / DIVIDER);

                    List<byte[]> bytes_rxed = Command.Read(time_for_data_len, Defs.Cmds.CMD_MEM_CHK);
                    byte[] byte_stream = bytes_rxed[0];

                    GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                    Defs.cmd_mem_chk_t mem_chk = (Defs.cmd_mem_chk_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_mem_chk_t));
                    data_pinned_handle.Free();

                    // A mismatch is only logged, and the loop asks the device again on the next
                    // pass.
                    if (mem_chk.checksum != segment.GetChecksum())
                    {
                        Trace.Debug("Błąd checksumy; odebrano:" + mem_chk.checksum + "; oczekiwano:" + segment.GetChecksum());
                        Trace.Debug("Segment zapisany z błędem.");
                    }
                    else
                    {
                        Trace.Debug("Segment poprawnie zapisany.");
                        Trace.Debug("Zapisano od adresu: " + segment.info.addr.ToString("X8") + " " + segment.info.length + " bajtów");
                        success = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Trace.Error("Błąd przy sprawdzaniu sumy kontrolnej: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    // An exception on the final attempt returns false directly.
                    if (i == RETRANSMISSIONS_MAX)
                    {
                        return false;
                    }
                    continue;
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the device's one-byte checksum for a range, or throws after RETRANSMISSIONS_MAX
        /// failed attempts, so callers see total failure as an exception. Unlike the other readers
        /// in Device, it uses the length itself as the reply timeout, so 512 bytes wait up to 512.
        /// </summary>
        private byte GetChecksum(ushort updatePort, uint address, uint length)
        {
            // Assigned only inside the try block. The return after the try/catch is reached only
            // when the try completed, so the value is always set there.
            byte checksumFromDevice;
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    Command.MemChk(updatePort, address, length);

                    List<byte[]> bytes_rxed = Command.Read((int)length, Defs.Cmds.CMD_MEM_CHK);
                    byte[] byte_stream = bytes_rxed[0];

                    GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                    Defs.cmd_mem_chk_t mem_chk = (Defs.cmd_mem_chk_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_mem_chk_t));
                    data_pinned_handle.Free();
                                        
                    checksumFromDevice = mem_chk.checksum;
                }
                catch (Exception ex)
                {
                    Trace.Error("Brak sumy kontrolnej: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    // On the last failure, break leaves the loop for the final throw instead of
                    // looping again.
                    if (i == RETRANSMISSIONS_MAX)
                        break;
                    continue;
                }
                return checksumFromDevice;
            }
            // One extra wait comes before the throw, on top of the wait already taken in the
            // catch.
            Command.Wait(TIMEOUT_AFTER_EXCEPTION);
            throw new Exception("Błąd przy sprawdzaniu sumy kontrolnej.");
        }

        /// <summary>
        /// Funkcja czyszcąca pamięć kodu urządzenia. 
        /// </summary>
        /// <remarks>Nie używać w warstwach wyżej, bo zostaną złamane założenia o wewnętrznej strukturze klasy Device</remarks>
        /// <param name="updatePort">Port, na którym zalinkowane jest urządzenie</param>
        /// <param name="length">Rozmiar kasowanego obszary pamięci</param>
        /// <returns>Informacja o tym, czy nie wystąpiły jakieś błędy</returns>
        public bool cmdEraseCode(ushort updatePort, uint address, uint length)
        {
            // Each pass erases, waits, then verifies the erase. A verified pass breaks out; a
            // failed one retries, up to RETRANSMISSIONS_MAX times.
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    Command.EraseCode(updatePort, address, length);
                    // The erase wait comes from the code memory descriptor for this length.
                    Command.Wait(about.mem_code.GetEraseTime((int)length));

                    // GetChecksum throws when it fails; the catch below counts that as a failed
                    // pass and erases again.
                    byte checksumFromDevice = GetChecksum(updatePort, address, length);
                    byte proper_csum = 0;

                    // Erased memory should read as all 0xFF, so the expected CRC is built by
                    // feeding length bytes of 0xFF through crc_ibutton_update, starting from 0. A
                    // length of 0 leaves it at 0. The loop runs once per byte, so large ranges
                    // cost proportional CPU time.
                    for (uint j = 0; j < length; j++)
                    {
                        proper_csum = Command.crc_ibutton_update(proper_csum, 0xFF);
                    }

                    if (checksumFromDevice != proper_csum)
                    {
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        // Throwing sends a bad erase through the same catch path as a transport
                        // error. That path waits again, so this case pauses twice.
                        throw new Exception("Zła suma kontrolna");
                    }

                    Trace.Debug("Pamięć wykasowana poprawnie (0xFF)");
                }
                catch (Exception ex)
                {
                    Trace.Debug("Błąd podczas czyszczenia pamięci kodu: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    if (i == RETRANSMISSIONS_MAX)
                    {
                        Trace.Debug("Pamięć kodu nie została wykasowana.");
                        return false;
                    }
                    continue;
                }
                // Reached only after a verified erase, which is the only way to get to the final
                // return true.
                break;
            }
            return true;
        }

        /// <summary>
        /// Reads any length by splitting it into max_memget_size pieces, reading each with MemGet
        /// and joining the payloads in order. The whole range must first fit inside a single known
        /// memory, as checked by IsAddressCorrect.
        /// </summary>
        public bool cmdMemGet(ushort updatePort, uint address, uint length, out byte[] memory)
        {
            Trace.Debug("GetMemory: " + updatePort + " " + address + " " + length);
            if (!utils.IsAddressCorrect(address, length))
            {
                Trace.Debug("Adres poza dopuszczalnym zakresem");
                memory = null;
                return false;
            }

            System.IO.MemoryStream tmp_memory_stream = new System.IO.MemoryStream();
            uint actual_size_to_read = 0;

            // i is a long, so the offset plus the step is computed without uint wrap. For example,
            // length 600 with a maximum of 248 reads 248, 248 and 104 bytes at offsets 0, 248 and
            // 496. max_memget_size is a property and is evaluated again on every pass, since it
            // depends on the current port.
            for (long i = 0; i < length; i += about.max_memget_size)
            {
                // The comparison is strict, so when exactly one full piece remains, the else
                // branch takes length - i, which equals the full piece size anyway.
                if ((i + about.max_memget_size) < length)
                    actual_size_to_read = (uint)about.max_memget_size;
                else
                    actual_size_to_read = (uint)(length - i);

                byte[] received_data = null;
                bool is_success = MemGet(updatePort, (address + (uint)i), actual_size_to_read, out received_data);

                // One failed piece aborts the whole read: memory is set to null and nothing read
                // so far is returned.
                if (!is_success)
                {
                    Trace.Debug("Nie udało się odczytać pamięci urządzenia.");
                    memory = null;
                    return false;
                }
                tmp_memory_stream.Write(received_data, 0, received_data.Length);
            }
            memory = tmp_memory_stream.ToArray();
            return true;
        }

        /// <summary>
        /// Writes a buffer of any size. If the start address lies in code memory it erases first,
        /// then writes max_memset_size pieces through MemSetAndChk. Finally it compares the device
        /// checksum over the whole range with a local CRC of the buffer.
        /// </summary>
        public bool cmdMemSet(ushort updatePort, uint address, byte[] memory)
        {
            Trace.Debug("Zapełnianie pamięci: adres: " + address + "; długość: " + memory.Length);

            // FindMemoryType returns the first memory that contains the start address. Only a code
            // memory start triggers the erase; RAM and data targets are written directly.
            if(utils.FindMemoryType(address) as CodeMemoryInfo != null)
            {
                bool success = false;
                Trace.Debug("Kasuję pamięć kodu.");
                success = cmdEraseCode(updatePort, address, (uint)memory.Length);
                if (!success)
                {
                    Trace.Debug("Kasowanie pamięci kodu nie powiodło się.");
                    return false;
                }
            }

            uint actual_size_to_write = 0;
            // Switches the high progress level to a determinate bar for the piece loop.
            Waiter.UseMarquee(false, Waiter.Level.High);
            // i advances by max_memset_size at the end of the body, not in the loop header. The
            // last piece is shorter: 300 bytes with a maximum of 142 gives pieces of 142, 142 and
            // 16.
            for (uint i = 0; i < memory.Length; )
            {
                if ((i + about.max_memset_size) < memory.Length)
                    actual_size_to_write = (uint)about.max_memset_size;
                else
                    actual_size_to_write = ((uint)memory.Length - i);

                /* wycinamy odpowiedni fragment tablicy z aktualizacją i zapisujemy w buforze na wysyłkę */
                System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                // The MemoryStream yields a standalone array holding exactly actual_size_to_write
                // bytes from offset i.
                buffer.Write(memory, (int)i, (int)actual_size_to_write);
                byte[] dataToSend = buffer.ToArray();

                /* wysyłamy bufor z poleceniem zapisu w nowym miejscu */
                bool success = MemSetAndChk(updatePort, dataToSend, address + i);
                // A failed piece resets the high-level progress to 0 and abandons the remaining
                // pieces. Pieces already written are not touched.
                if (!success)
                {
                    Waiter.SetProgress(0, Waiter.Level.High);
                    return false;
                }
                // Progress is reported as this piece's start offset against the total length.
                Waiter.SetProgress((int)i, (int)memory.Length, Waiter.Level.High);
                i = i + (uint)about.max_memset_size;
            }

            /* ewenutalnie sprawdzamy poprawność wszystkiego */
            if (GetChecksum(updatePort, address, (uint)memory.Length) != Command.GetCrc(memory))
            {
                // Every piece was already checked on its own; this compares the whole range once
                // more. GetChecksum throws, rather than returning, if the device never answers.
                Trace.Debug("Błąd w wypełnieniu pamięci.");
                return false;
            }

            Trace.Debug("Pamięć zapisana poprawnie.");
            
            return true;
        }

        /** komendy sterujące urządzeniem - linkowanie, uśpienie itd */
        
        public bool cmdMemMoveRamToCode(ushort updatePort, MemorySegment segment, uint segmentOffset, uint num_of_bytes_to_move)
        {
            // Stays false unless a move is verified. Exhausting the retries, or an exception on
            // the last try, returns false.
            bool success = false;

            /* Całość operacji wstawienia RAMu do segmentu obudowujemy w retransmisję własną - to ma zapewnić instrukcja MOV Rdir -> Rextd,
             * która wyczyści pierwszą stronę ROMu i odznaczy ją jako nieprawidłową - jeżeli takie zjawisko będzie miało miejsce nie należy
             * powtarzać suchego MOVa ani Copy, gdyż segment będzie uszkodzony; Jedynym wyjściem jest ponowne wykasowanie i przesłanie segmentu.
             */
            for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
            {
                try
                {
                    // Copies num_of_bytes_to_move bytes from the start of RAM to the code address
                    // segmentOffset bytes into the segment. The data must already be staged at the
                    // RAM start, where SetRam places it.
                    Command.MemMove(updatePort,                                                 /* RAM to Code */
                                                about.mem_ram.addr, 
                                                segment.info.addr + segmentOffset, 
                                                num_of_bytes_to_move);
                    // Waits the code memory's move time for this byte count before checking the
                    // result.
                    Command.Wait(about.mem_code.GetMoveTime((int)num_of_bytes_to_move));

                    /* egzekwujemy poprawność zapisu z pamięci komputera jako, iż CRC może być obliczany różnie - jest to
                     * przydatne, gdyż urządzenie czasami się pomyli */
                    byte proper_chk = segment.GetChecksum(segmentOffset, num_of_bytes_to_move);
                    // The expected value comes from the segment bytes held locally. GetChecksum
                    // may throw, and the catch below counts that as a failed attempt.
                    byte recv_chk = GetChecksum(updatePort, segment.info.addr + segmentOffset, num_of_bytes_to_move);
                    if (proper_chk != recv_chk)
                    {
                        Trace.Debug("Błąd w wypełnieniu pamięci CODE.");
                        // A mismatch repeats the move on the next pass, without a wait.
                        continue;
                    }
                    else
                    {
                        Trace.Debug("Pamięć CODE zapisana poprawnie.");
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Trace.Error("Błąd przy kopiowaniu do pamięci CODE: " + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                    if (i == RETRANSMISSIONS_MAX)
                        break;
                    continue;
                }
                // Reached after a verified move and leaves the loop with success set to true.
                break;
            }

            return success;
        }

        /// <summary>
        /// Linkuje/unlinkuje ustrojstwo na zadany protokół.
        /// Poprzednik Protocol.Link;
        /// </summary>
        /// <param name="port">nowy port dla sterowania urządzeniem</param>
        /// <returns>informację czy wystąpił jakiś błąd</returns>
        public bool cmdLink(ushort port)
        {
            // Delay between the link command and the info request on the new port.
            int LINK_TIME_BEFORE_INFO = 200;
            bool success = false;

            // Port 0 means unlink and is handed to cmdUnlink.
            if (port != 0)
            {
                for (int i = 1; i <= RETRANSMISSIONS_MAX; i++)
                {
                    try
                    {
                        /* połącz z urządzeniem; */
                        Command.Link(about.ID, port);
                        Command.Wait(LINK_TIME_BEFORE_INFO);            /* czas w ms do rozpoczęcia odpowiedzi przez nowe urządzenie na porcie port */
                        // Info is requested on the new port, so a reply there shows the device
                        // accepted the link.
                        Command.Info(port);

                        /* zaczekajmy z zapytaniami do intentity CMD_INFO */
                        List<byte[]> bytes_rxed = Command.Read(130, Defs.Cmds.CMD_INFO); /* przyjmujemy, że info nie zabierze więcej niż 130 ms */
                        byte[] byte_stream = bytes_rxed[0];

                        /* skopiuj odebrane niezmienne właściwości urządzenia do struktury publicznej;*/
                        GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                        Defs.cmd_info_t cmd_info = (Defs.cmd_info_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_info_t));
                        data_pinned_handle.Free();

                        // Only a reply carrying this device's ID counts. A reply from another
                        // device leaves success false, and the loop links again without a pause.
                        if (cmd_info.id == about.ID)
                        {
                            success = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.Error("Błąd przy linkowaniu urządzenia: " + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        // Every failure waits, including the last one. After RETRANSMISSIONS_MAX
                        // attempts, success stays false.
                        continue;
                    }
                }
            }
            else  /* unlink */
            {
                return cmdUnlink();
            }
            return success;
        }

        /// <summary>
        /// odłącza urządzenie dopytujące się na tym protokole od urządzenia - koniec z dopytywaniem się odpowiedzi.
        /// Poprzednik Protocol.Unlink();
        /// </summary>
        /// <returns>informację czy wystąpił jakiś błąd</returns>
        public bool cmdUnlink()
        {
            // Pause between repeated unlink commands.
            int TIMEOUT_UNLINK_QUICK = 200;
            bool success = false;
            try
            {
                /* bez retransmisji i timeoutu - chcemy wysłać to kilka razy i iść dalej - nie obchodzi nas to aż tak bardzo */
                for (int i = 0; i < RETRANSMISSIONS_MAX; i++)
                {
                    // Linking to port 0 expresses the unlink. It is sent RETRANSMISSIONS_MAX times
                    // and no reply is read, so success only means none of the sends threw.
                    Command.Link(about.ID, 0x0000);
                    Command.Wait(TIMEOUT_UNLINK_QUICK);
                }
                success = true;            
            }
            catch (Exception ex)
            {
                Trace.Error("Błąd przy linkowaniu urządzenia: " + ex.Message);
                Command.Wait(TIMEOUT_AFTER_EXCEPTION);
            }
            return success;
        }

        /** komendy bardziej skomplikowane */

        public bool SetRam(ushort updatePort, MemorySegment segment, uint offsetInSegment, uint ramLength)
        {
            // By default the whole RAM swap length is taken from the segment.
            uint actualRamLength = ramLength; //Domyślnie cała długość
            uint trailingBytesNumber = 0;

            // When fewer than ramLength bytes remain after offsetInSegment, only the remainder is
            // copied and the rest is padding. Example: segment length 1000, offset 800 and
            // ramLength 512 give 200 data bytes and 312 padding bytes. offsetInSegment must not
            // exceed the segment length, or the uint subtraction wraps.
            if (ramLength > segment.info.length - offsetInSegment)
            {
                //ile bajtów jeszcze mogę zmieścić w danej sekwencji
                actualRamLength = segment.info.length - offsetInSegment;
                trailingBytesNumber = ramLength - actualRamLength;
            }
            Trace.Debug("=========== SetRam() =================");

            Trace.Debug("offset:" + offsetInSegment.ToString() + "; (valid+trailing)/RAM_swap_size: (" + actualRamLength.ToString() + "+" + trailingBytesNumber.ToString() + ")/" + ramLength.ToString());
            System.IO.MemoryStream dataToMEMSet = new System.IO.MemoryStream();
            dataToMEMSet.Write(segment.bytes, (int)offsetInSegment, (int)actualRamLength);
            for (uint i = 0; i < trailingBytesNumber; i++)
            {
                // Padding uses 0xFF, the same value cmdEraseCode expects from erased code memory.
                dataToMEMSet.WriteByte(0xFF);
            }

            byte[] data = dataToMEMSet.ToArray();

            // The staged block goes to the start of RAM through cmdMemSet, which skips the erase
            // because RAM is not code memory. cmdMemMoveRamToCode reads from that same RAM
            // address.
            return cmdMemSet(updatePort, about.mem_ram.addr, data);

        }

        /// <summary>
        /// Builds multi-step jobs out of single DeviceActions calls: chunked reads, verified moves,
        /// clustered verified writes and the firmware update. Each job links on demand first and
        /// checks its result against a locally computed CRC.
        /// </summary>
        public class DeviceCombo
        {
            DeviceInfo about;
            /// <summary>
            /// Gives Update access to the firmware queue and the device info.
            /// </summary>
            private Device device;    //algorytmy *-Update() tego potrzebują
            DeviceUtils utils;
            DeviceActions actions;

            public DeviceCombo(DeviceInfo about_, DeviceUtils utils_, DeviceActions actions_, Device device_)
            {
                about = about_;
                utils = utils_;
                actions = actions_;
                device = device_;
            }

            /// <summary>
            /// Used twice: as the number of whole RAM-swap attempts in SetMemoryUsingRAMSwap, and
            /// as the number of move-and-check attempts in MoveMemory.
            /// </summary>
            private const uint MOVE_MEMORY_WITH_SWAP_RETRIES = 3;   //ile razy ponawiamy próby mv+chk całego bloku danych
            private const uint MOVE_MEMORY_RETRIES = 3;   //ile razy ponawiamy próby mv+chk pojedynczego segmentu (jednego z bloku)

            /// <summary>
            /// Upper bound on write-and-check passes for each cluster in SetMemory.
            /// </summary>
            private const uint SET_MEMORY_RETRIES = 8;  //ile razy ponawiamy próby zapisu pojedynczego klastra
            /// <summary>
            /// From this pass on, a failed cluster check restarts the connection before the next
            /// pass.
            /// </summary>
            private const uint SET_MEMORY_RETRIES_WITH_NO_RECONNECTION = 3; //po ilu próbach zapisu klastra restartujemy połączenie
            /// <summary>
            /// Byte count at which SetMemory closes a cluster and checks its CRC. It is also the
            /// block size above which SetMemoryUsingRAMSwap shows high-level step text.
            /// </summary>
            private const uint SET_MEMORY_CHK_AFTER = 4096; //co ile bajtów wykonujemy kontrolę crc i robimy ewentualnie retransmisje

            private const string actions_head_string = "Combo: ";

            /// <summary>
            /// Reads a range in max_memget_size pieces through actions.MemGet, reporting progress
            /// and honouring user cancel. It then accepts the joined bytes only if the device's
            /// checksum over the whole range matches their local CRC.
            /// </summary>
            public DeviceActionResult GetMemory(uint address, uint length, out byte[] memory)
            {
                string action_string = String.Format("GetMemory; {0}B@0x{1:X}; ", length, address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                memory = null;

                if (!utils.IsAddressCorrect(address, length))
                {
                    Trace.Error(action_string + "Urządzenie nie udostępnia takiego zakresu pamięci");
                    return new DeviceActionResult(false);
                }

                if (!actions.LinkIfNeeded().success)
                {
                    Trace.Error(action_string);
                    return new DeviceActionResult(false);
                }

                Waiter.SetProgress(0, Waiter.Level.Low);

                System.IO.MemoryStream memory_stream = new System.IO.MemoryStream();
                uint actual_size_to_read = 0;

                // Same chunking as cmdMemGet. actions.MemGet additionally rejects replies whose
                // address or length differ from the request.
                for (long i = 0; i < length; i += about.max_memget_size)
                {
                    if ((i + about.max_memget_size) < length)
                        actual_size_to_read = (uint)about.max_memget_size;
                    else
                        actual_size_to_read = (uint)(length - i);

                    byte[] memory_interim = null;
                    if (!actions.MemGet((uint)(address + i), actual_size_to_read, out memory_interim).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }

                    memory_stream.Write(memory_interim, 0, memory_interim.Length);

                    // The total counts a shorter last chunk too, e.g. length 600 with max 248 gives 3.
                    Waiter.SetText(String.Format("Blok {0} z {1}", i / about.max_memget_size + 1, (length + about.max_memget_size - 1) / about.max_memget_size), Waiter.Level.Low);

                    // SetProgress returning true is treated as a user cancel: the read stops with
                    // failure and memory stays null.
                    if (Waiter.SetProgress((int)i, (int)length, Waiter.Level.Low))
                    {
                        Trace.Warning("Operacja odczytu pamięci została przerwana przez użytkownika");
                        return new DeviceActionResult(false);
                    }
                }

                byte checksum;
                // The pieces carry no checksum of their own, so one device checksum over the
                // collected length is compared with a local CRC.
                if (!actions.GetChecksum(address, (uint)memory_stream.Length, out checksum).success)
                {
                    Trace.Error(action_string);
                    return new DeviceActionResult(false);
                }

                if (checksum != utils.CalculateChecksum(memory_stream.ToArray()))
                {
                    Trace.Error(action_string + "Błąd CRC całego bloku(pomimo udanych etapów cząstkowych)");
                    return new DeviceActionResult(false);
                }

                // memory is assigned only after the checksum matches; every earlier failure path
                // leaves it null.
                memory = memory_stream.ToArray();

                Trace.Debug(action_string + "OK");
                return new DeviceActionResult(true);
            }

            /// <summary>
            /// Moves length bytes on the device and checks the destination checksum against
            /// expected_crc_ from the caller, making up to MOVE_MEMORY_WITH_SWAP_RETRIES attempts.
            /// A failed move or a failed checksum read aborts at once; only a mismatch is retried.
            /// </summary>
            public DeviceActionResult MoveMemory(uint dst_address_, uint src_address_, uint length_, byte expected_crc_)
            {
                string action_string = String.Format("MemMove; {0}B@0x{1:X} -> 0x{2:X}; ", length_, src_address_, dst_address_);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!utils.IsAddressCorrect(dst_address_, length_))
                {
                    Trace.Error(action_string + "Urządzenie nie udostępnia takiego zakresu pamięci docelowej");
                    return new DeviceActionResult(false);
                }

                if (!utils.IsAddressCorrect(src_address_, length_))
                {
                    Trace.Error(action_string + "Urządzenie nie udostępnia takiego zakresu pamięci źródłowej");
                    return new DeviceActionResult(false);
                }

                if (!actions.LinkIfNeeded().success)
                {
                    Trace.Error(action_string);
                    return new DeviceActionResult(false);
                }

                //w tym momencie mamy dosyć dużo czasu pojedyńczej komendy, żeby móc używać puga
                Waiter.UseMarquee(true, Waiter.Level.High);

                for (int i = 0; i < MOVE_MEMORY_WITH_SWAP_RETRIES; ++i)
                {

                    // actions.MemMove already retries transport errors internally, so a false
                    // result here ends the job without another pass.
                    if (!actions.MemMove(dst_address_, src_address_, length_).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }

                    byte actual_checksum;
                    if (!actions.GetChecksum(dst_address_, length_, out actual_checksum).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }

                    // The comparison uses the caller's CRC, not one read from the source range, so
                    // the caller decides what the destination must hold, such as a padded RAM
                    // block.
                    if (actual_checksum == expected_crc_)
                    {
                        Trace.Debug(action_string + "OK");
                        return new DeviceActionResult(true);
                    }
                    else
                        Trace.Warning(action_string + "Błąd przesuwania pamięci, próba " + (i + 1));

                }

                Trace.Error(action_string);
                return new DeviceActionResult(false);

            }

            /// <summary>
            /// Writes memory at address in verified clusters. Slices of max_memset_size are sent
            /// with MemSet and grouped into clusters of at least SET_MEMORY_CHK_AFTER bytes. After
            /// each cluster, its device checksum is compared with a local CRC, and the cluster is
            /// rewritten up to SET_MEMORY_RETRIES times. isFirmwareUpdate picks the progress level
            /// and removes the extra per-slice delay.
            /// </summary>
            public DeviceActionResult SetMemory(uint address, byte[] memory, bool isFirmwareUpdate)
            {
                string action_string = String.Format("SetMemory; {0}B@0x{1:X}; ", memory.Length, address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!utils.IsAddressCorrect(address, (uint)memory.Length))
                {
                    Trace.Error(action_string + "Urządzenie nie udostępnia takiego zakresu pamięci");
                    return new DeviceActionResult(false);
                }

                if (!actions.LinkIfNeeded().success)
                {
                    Trace.Error(action_string);
                    return new DeviceActionResult(false);
                }

                // Code memory is erased over the full length once, before any slice is sent.
                if (utils.FindMemoryType(address) as CodeMemoryInfo != null)
                {
                    Trace.Debug(action_string + "Niezbędne wykasowanie pamięci");
                    if (!actions.EraseCode(address, (uint)memory.Length).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }
                }

                if (isFirmwareUpdate)
                {
                    Waiter.UseMarquee(false, Waiter.Level.High);
                    Waiter.SetProgress(0, Waiter.Level.High);
                }
                else
                {
                    Waiter.UseMarquee(false, Waiter.Level.Low);
                    Waiter.SetProgress(0, Waiter.Level.Low);
                }

                /***** dzielimy pamięć na kawałki odpowiedniej wielkości *****/
                List<byte[]> cuts = new List<byte[]>();

                // Slicing example: 10000 bytes with a max_memset_size of 142 give 70 slices of 142
                // bytes and a last slice of 60, 71 in all.
                uint actual_size_to_write = 0;
                for (uint i = 0; i < memory.Length; )
                {
                    if ((i + about.max_memset_size) < memory.Length)  /* if size enough for another, smaller part */
                        actual_size_to_write = (uint)about.max_memset_size;
                    else
                        actual_size_to_write = ((uint)memory.Length - i);  /* read only the rest */

                    System.IO.MemoryStream slice_stream = new System.IO.MemoryStream();
                    slice_stream.Write(memory, (int)i, (int)actual_size_to_write);
                    cuts.Add(slice_stream.ToArray());

                    i += (uint)about.max_memset_size;
                }

                /***** grupujemy kawałki w duże kłaczki do sprawdzania sum_kontrolnych *****/
                List<byte[]> one_cluster = new List<byte[]>();
                // Clustering example: 142-byte slices pass 4096 after 29 slices (4118 bytes), so
                // 10000 bytes form clusters of 4118, 4118 and 1764 bytes.
                List<List<byte[]>> clustered = new List<List<byte[]>>();
                uint size_collected = 0;
                // Records whether the latest slice closed a cluster, so an exactly filled final
                // cluster is not followed by an empty one.
                bool was_last_pushed = false;
                foreach (byte[] cut in cuts)
                {
                    one_cluster.Add(cut);
                    size_collected += (uint)cut.Length;
                    was_last_pushed = false;
                    if (size_collected >= SET_MEMORY_CHK_AFTER)
                    {
                        clustered.Add(one_cluster);
                        one_cluster = new List<byte[]>();
                        size_collected = 0;
                        was_last_pushed = true;
                    }
                }
                // An empty memory array produces no slices and therefore one empty cluster.
                if (was_last_pushed == false)
                    clustered.Add(one_cluster);

                /***** zapisywanie do ramu *****/
                uint cluster_offset = 0;
                foreach (List<byte[]> one_big_cluster in clustered)
                {
                    System.IO.MemoryStream joined_slices = new System.IO.MemoryStream();
                    uint local_retry_counter = 0;
                    byte actual_checksum;
                    byte expected_checksum;

                    // Each pass rebuilds joined_slices from scratch, so the local CRC covers only
                    // the data sent in this pass.
                    do
                    {
                        joined_slices = new System.IO.MemoryStream();
                        local_retry_counter++;

                        uint size_of_joined_slices = 0;
                        uint size_of_last_slice = 0;
                        uint slice_in_cluster = 0;
                        foreach (byte[] buf_to_send in one_big_cluster)
                        {
                            if (!isFirmwareUpdate)
                            {
                                // Every cluster except the last holds only full slices, so
                                // cluster_offset divided by max_memset_size gives the index of the
                                // cluster's first slice; for example, 4118 / 142 = 29.
                                Waiter.SetText(String.Format("Blok {0} z {1}", cluster_offset / about.max_memset_size + slice_in_cluster + 1, cuts.Count), Waiter.Level.Low);
                                if (Waiter.SetProgress((int)(cluster_offset / about.max_memset_size + slice_in_cluster), cuts.Count, Waiter.Level.Low))
                                {
                                    Trace.Warning("Operacja wgrywania pamięci została przerwana przez użytkownika");
                                    return new DeviceActionResult(false);
                                }
                            }

                            slice_in_cluster++;

                            /* wysyłanie darmozjada */
                            if (!actions.MemSet(address + cluster_offset + size_of_joined_slices, buf_to_send).success)
                            {
                                // actions.MemSet retries transport errors itself, so a false
                                // result ends the whole write without a cluster retry.
                                Trace.Error(action_string);
                                return new DeviceActionResult(false);
                            }

                            size_of_last_slice = (uint)buf_to_send.Length;
                            size_of_joined_slices += size_of_last_slice;
                            joined_slices.Write(buf_to_send, 0, buf_to_send.Length);
                            // After each slice, waits the PC-side transfer time, for example 1 +
                            // 142/50 = 3 for 142 bytes, plus 200 more outside firmware update.
                            Command.Wait(utils.GetInterfaceTransferTimeFromPC(size_of_last_slice) + (isFirmwareUpdate ? 0 : 200));
                        }

                        // One more transfer-time wait for the last slice before asking for the
                        // cluster checksum.
                        Command.Wait(utils.GetInterfaceTransferTimeFromPC(size_of_last_slice));

                        // The range is the cluster's start and its real length, which may be short
                        // for the last cluster.
                        if (!actions.GetChecksum(address + cluster_offset, size_of_joined_slices, out actual_checksum).success)
                        {
                            Trace.Error(action_string);
                            return new DeviceActionResult(false);
                        }

                        expected_checksum = utils.CalculateChecksum(joined_slices.ToArray());
                        if (actual_checksum != expected_checksum)
                        {
                            Trace.Warning(action_string + String.Format("Nie udało się ustawić pamięci zgodnie z oczekiwaną sumą kontrolną ({0})", expected_checksum));
                            // From the third failed pass on, the connection is restarted before
                            // the next pass; earlier passes simply rewrite the cluster.
                            if (local_retry_counter >= SET_MEMORY_RETRIES_WITH_NO_RECONNECTION)
                            {
                                Command.RestartConnection();
                            }
                        }
                    }
                    while (actual_checksum != expected_checksum && local_retry_counter < SET_MEMORY_RETRIES);

                    // The loop also ends once SET_MEMORY_RETRIES passes are used up, so this test
                    // separates success from giving up.
                    if (actual_checksum != expected_checksum)
                    {
                        Trace.Error(action_string + "Nie udało się poprawnie ustawić klastra danych, pomimo retransmisji");
                        return new DeviceActionResult(false);
                    }

                    if (isFirmwareUpdate)
                    {
                        Trace.Debug(action_string + String.Format("Klaster {0}B@0x{1:X} ma poprawne CRC", joined_slices.Length, address + cluster_offset));
                        // cluster_offset advances by the cluster's real length, which keeps the
                        // next cluster's slice addresses contiguous.
                        cluster_offset += (uint)joined_slices.Length;
                        Waiter.SetProgress((int)cluster_offset, memory.Length, Waiter.Level.High);
                    }
                    else
                    {
                        cluster_offset += (uint)joined_slices.Length;
                    }
                }

                // With a single cluster, the loop has already checked the whole range, so the
                // extra whole-range check runs only for two or more clusters.
                if (clustered.Count > 1)
                {
                    byte actual_checksum;
                    if (!actions.GetChecksum(address, (uint)memory.Length, out actual_checksum).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }
                    if (actual_checksum != utils.CalculateChecksum(memory))
                    {
                        Trace.Error(action_string + "Błąd CRC całego bloku (pomimo udanych etapów cząstkowych)");
                        return new DeviceActionResult(false);
                    }
                }

                if (isFirmwareUpdate)
                {
                    Waiter.SetProgress(100, Waiter.Level.High);
                }
                else
                {
                    Waiter.SetProgress(100, Waiter.Level.Low);
                }


                Trace.Debug(action_string + "OK");
                return new DeviceActionResult(true);
            }

            /// <summary>
            /// Programs each queued firmware file into code memory. For each file it keeps the
            /// segments inside code memory, links, erases every kept segment, writes each one
            /// through RAM and checks its checksum, then refreshes the device info. Any failure
            /// returns at once, leaving later segments and files unprocessed.
            /// </summary>
            public DeviceActionResult Update()
            {
                Waiter.ShowUpTo(Waiter.Level.Middle);
                Waiter.UseMarquee(true, Waiter.Level.Middle);
                string status_string = String.Format("Aktualizacja: {0} (plików: {1})",
                    device.about.name,
                    device.GetUpgradeQueue().Count
                    );
                Trace.Info(status_string);

                foreach (FirmwareFile file in device.GetUpgradeQueue())
                {
                    // FileIO.Load builds segment objects from the file and fills them with data.
                    MemorySegment[] segments = FileIO.Load(file.path); //tworzone sa obiekty segmentow i zapełniane danymi

                    List<MemorySegment> foundSegments = new List<MemorySegment>();
                    foreach (MemorySegment segment in segments)
                    {
                        // Segments outside the code memory bounds are dropped silently; a file
                        // with none left fails the whole update.
                        if (device.about.mem_code.IsSegmentInBounds(segment))  /* szukamy takich które nam pasują */
                        {
                            foundSegments.Add(segment);
                        }
                    }
                    segments = foundSegments.ToArray();

                    if (0 == segments.Length)
                    {
                        Trace.Error("W wybranym pliku nie ma bloków kodu pasujących do wybranego urządzenia!");
                        return new DeviceActionResult(false);
                    }

                    Trace.Debug(String.Format("Plik {0}, poprawne bloki kodu: {1}", file.path, segments.Length));

                    //autoprepare
                    if (!actions.LinkIfNeeded().success)
                    {
                        Trace.Error("Błąd linkowania urządzenia");
                        return new DeviceActionResult(false);
                    }

                    // Uses the PrintString overload that sends on port 0.
                    actions.PrintString(Defs.MessageType.Info, "Aktualizacja: " + device.about.name);

                    {
                        string message = "Kasowanie potrzebnych obszarów pamięci...";
                        Trace.Debug(message);
                        Waiter.SetText(message, Waiter.Level.Middle);
                        uint k = 0;
                        // Every segment is erased before any is written, so a later write failure
                        // leaves the remaining segments erased.
                        foreach (MemorySegment segment in segments)
                        {
                            if (!actions.EraseCode(segment.info.addr, segment.info.length).success)
                            {
                                Trace.Error("Błąd kasowania segmentu " + (k + 1));
                                return new DeviceActionResult(false);
                            }
                            ++k;
                        }
                        Trace.Info(String.Format("Wykasowanych obszarów pamięci: {0}", k));
                    }


                    Trace.Info("Wgrywanie nowego oprogramowania...");
                    Waiter.ShowUpTo(Waiter.Level.Middle);
                    Waiter.UseMarquee(true, Waiter.Level.High);
                    Waiter.UseMarquee(false, Waiter.Level.Middle);
                    Waiter.SetProgress(0, Waiter.Level.Middle);
                    uint total_size = 0;

                    Stopwatch timer = new Stopwatch();
                    timer.Reset();
                    timer.Start();

                    int segment_number = 0;
                    int segments_count = segments.Length;
                    foreach (MemorySegment segment in segments)
                    {
                        Trace.Debug(String.Format("Wgrywanie segmentu {0} z {1}", segment_number + 1, segments_count));

                        uint effective_address = segment.info.addr;

                        /*
                         * jeżeli sekwencja jest dłuższa niż jedna strona ROMu, wgrywamy najpierw sekwencję bez pierwszej
                         * strony, a na końcu samą pierwszą stronę.
                         */
                        if (segment.bytes.Length > about.mem_code.page_size)
                        {
                            // Example: with a page size of 512 and a 2048-byte segment, bytes
                            // 512..2047 are written first at addr + 512. Bytes 0..511 follow at
                            // addr, in a call with is_last_page set.
                            Trace.Info("Przesuwanie bloku kodu bez pierwszej strony");
                            effective_address = effective_address + (uint)about.mem_code.page_size;
                            System.IO.MemoryStream stream = new System.IO.MemoryStream();
                            stream.Write(segment.bytes, about.mem_code.page_size, segment.bytes.Length - about.mem_code.page_size);

                            // first_page_after_mode true adds one counted pass, so the first-page
                            // write that follows shows up in the same progress bar.
                            if (!SetMemoryUsingRAMSwap(effective_address, stream.ToArray(), true, false, segment_number, segments_count).success)
                            {
                                Trace.Error("Błąd przesuwania bloku " + (segment_number + 1));
                                return new DeviceActionResult(false);
                            }

                            Trace.Info("Przesuwanie pierwszej strony bloku kodu");
                            // effective_address is set back to the segment start, so the checksum
                            // below covers the whole segment, first page included.
                            effective_address = segment.info.addr;
                            stream = new System.IO.MemoryStream();
                            stream.Write(segment.bytes, 0, about.mem_code.page_size);

                            if (!SetMemoryUsingRAMSwap(effective_address, stream.ToArray(), true, true, segment_number, segments_count).success)
                            {
                                Trace.Error("Błąd przesuwania pierwszej strony bloku");
                                return new DeviceActionResult(false);
                            }
                        }
                        else
                        {
                            // A segment of one page or less is written in a single call with
                            // neither flag set.
                            if (!SetMemoryUsingRAMSwap(effective_address, segment.bytes, false, false, segment_number, segments_count).success)
                            {
                                Trace.Error("Błąd przesuwania bloku");
                                return new DeviceActionResult(false);
                            }
                        }

                        /* sprawdzamy poprawność wszystkiego */
                        byte actual_checksum;

                        Trace.Info("Odczyt sumy kontrolnej całego bloku kodu");
                        // The checksum covers segment.bytes.Length bytes from effective_address.
                        // On success, total_size then adds segment.info.length.
                        if (!actions.GetChecksum(effective_address, (uint)segment.bytes.Length, out actual_checksum).success)
                        {
                            Trace.Error("Błąd odczytu sumy kontrolnej");
                            return new DeviceActionResult(false);
                        }

                        // A mismatch fails the update, as the programmed segment differs from the file.
                        if ((actual_checksum == utils.CalculateChecksum(segment.bytes)))
                        {
                            total_size += segment.info.length;
                            Trace.Info("Wgrany poprawnie blok " + (segment_number + 1));
                        }
                        else
                        {
                            Trace.Error("Błędna suma kontrolna bloku " + (segment_number + 1));
                            return new DeviceActionResult(false);
                        }

                        ++segment_number;
                    }
                    timer.Stop();

                    Trace.Info("Zakończono wgrywanie nowego oprogramowania do urządzenia: " + device.about.name);
                    // Rate in bytes per second: 65536 bytes in 8000 ms gives 8192 B/s.
                    // ElapsedMilliseconds counts whole milliseconds.
                    Trace.Debug("Czas: " + timer.Elapsed + "; Ilość danych: " + total_size + "; Szybkość aktualizacji: " + ((1000 * total_size) / timer.ElapsedMilliseconds) + "B/s");

                    //autounprepare
                    {
                        Trace.Info("Odświeżanie informacji o urządzeniu: " + device.about.name + "...");
                        // GetInfo refreshes the shared DeviceInfo through UpdateInfo, so the
                        // version_main printed next is the new one. A failed GetInfo only skips
                        // the message; the update still counts as successful.
                        if (actions.GetInfo().success)
                        {
                            Trace.Info("Aktualna wersja oprogramowania urządzenia: " + about.version_main);
                        }
                    }
                }

                // Reached once every queued file has been processed; with an empty queue it is
                // reached straight away.
                actions.PrintString(Defs.MessageType.Info, "Aktualizacja zakończyła się powodzeniem");
                Trace.Debug(status_string + " - OK");
                return new DeviceActionResult(true);
            }

            /// <summary>
            /// Writes data into code memory at dst_addr_ by staging blocks in RAM with SetMemory
            /// and moving each block into place with MoveMemory, then checks the whole range. The
            /// full sequence is repeated up to MOVE_MEMORY_WITH_SWAP_RETRIES times on a checksum
            /// mismatch. The two flags only change progress: is_last_page uses MoveProgress, and
            /// first_page_after_mode counts one extra pass.
            /// </summary>
            private DeviceActionResult SetMemoryUsingRAMSwap(uint dst_addr_, byte[] data_to_set_, bool first_page_after_mode, bool is_last_page, int segment_number, int segments_count)
            {
                string action_string = String.Format("MemorySetUsingRAMSwap; {0}B -> 0x{1:X}; ", data_to_set_.Length, dst_addr_);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!utils.IsAddressCorrect(dst_addr_, (uint)data_to_set_.Length))
                {
                    Trace.Error(action_string + "Urządzenie nie udostępnia takiego zakresu pamięci docelowej");
                    return new DeviceActionResult(false);
                }

                for (int i = 0; i < MOVE_MEMORY_WITH_SWAP_RETRIES; ++i)
                {
                    uint local_counter = 0;
                    // Block size is the RAM length rounded down to whole code pages; for example,
                    // RAM of 1100 bytes with 256-byte pages gives 1024.
                    uint actual_size_to_move = device.about.mem_ram.length / (uint)device.about.mem_code.page_size * (uint)device.about.mem_code.page_size;
                    // The total to move is the data length rounded up to whole pages; for example,
                    // 2000 bytes with 256-byte pages give 1792 + 256 = 2048.
                    uint expected_size_to_move = (uint)data_to_set_.Length / (uint)device.about.mem_code.page_size * (uint)device.about.mem_code.page_size;
                    if (data_to_set_.Length % device.about.mem_code.page_size != 0)
                    {
                        expected_size_to_move += (uint)device.about.mem_code.page_size;
                    }

                    uint real_size_to_move = 0;

                    /* zapisanie ilości cykli do wykonania funkcji */
                    int order_counter = 0;
                    int num_of_orders = 0;

                    // This first loop only counts blocks for the progress text. With the numbers
                    // above it takes 1024, then 2048 - 1024 = 1024, giving two blocks. The
                    // counters are then reset for the real loop.
                    if (!is_last_page)
                    {
                        while (local_counter < data_to_set_.Length)
                        {
                            if (local_counter + actual_size_to_move < expected_size_to_move)
                            {
                                real_size_to_move = actual_size_to_move;
                            }
                            else
                            {
                                real_size_to_move = expected_size_to_move - local_counter;
                            }
                            local_counter = local_counter + real_size_to_move;
                            num_of_orders++;
                        }

                        real_size_to_move = 0;
                        local_counter = 0;
                    }

                    // The extra count stands for the first-page write that Update makes after this
                    // call returns.
                    if (first_page_after_mode)
                        num_of_orders++;

                    // The real loop; local_counter is the offset both into data_to_set_ and past
                    // dst_addr_.
                    while (local_counter < data_to_set_.Length)
                    {
                        if (is_last_page)
                        {
                            if (segments_count > 1)
                                Waiter.SetText(String.Format("Wgrywanie segmentu {0} z {1} - ostatni blok", segment_number + 1, segments_count), Waiter.Level.Middle);
                            else
                                Waiter.SetText("Wgrywanie ostatniego bloku", Waiter.Level.Middle);

                            Waiter.MoveProgress(Waiter.Level.Middle);
                        }
                        else
                        {
                            if (segments_count > 1)
                                Waiter.SetText(String.Format("Wgrywanie segmentu {0} z {1} - blok {2} z {3}", segment_number + 1, segments_count, order_counter + 1, num_of_orders), Waiter.Level.Middle);
                            else
                                Waiter.SetText(String.Format("Wgrywanie bloku {0} z {1}", order_counter + 1, num_of_orders), Waiter.Level.Middle);

                            // Overall progress over all segments: this block's index plus
                            // segment_number times num_of_orders, out of segments_count times
                            // num_of_orders. Each segment is treated as having this segment's
                            // block count.
                            Waiter.SetProgress((int)(num_of_orders * segment_number + order_counter), (int)(segments_count * num_of_orders), Waiter.Level.Middle);
                            ++order_counter;
                        }


                        // The last block is cut to reach the page-rounded total, so it may run
                        // past the end of the data.
                        if (local_counter + actual_size_to_move < expected_size_to_move)
                        {
                            real_size_to_move = actual_size_to_move;
                        }
                        else
                        {
                            real_size_to_move = expected_size_to_move - local_counter;
                        }

                        string step_text = "Kopiowanie " + real_size_to_move + "B do pamięci RAM";
                        // The high-level step text is shown only for blocks larger than
                        // SET_MEMORY_CHK_AFTER bytes.
                        if (real_size_to_move > SET_MEMORY_CHK_AFTER)
                        {
                            Waiter.SetText(step_text, Waiter.Level.High);
                            Waiter.ShowUpTo(Waiter.Level.High);
                        }
                        else
                            Waiter.ShowUpTo(Waiter.Level.Middle);

                        Trace.Debug(action_string + step_text);
                        System.IO.MemoryStream file_dst_preconditioned = new System.IO.MemoryStream();
                        // Padding example: with 2000 bytes, the block at offset 1024 takes the
                        // remaining 976 data bytes and 48 bytes of 0xFF to fill 1024.
                        if (local_counter + real_size_to_move > data_to_set_.Length)
                        {
                            int counter = (int)data_to_set_.Length - (int)local_counter;
                            int diff = (int)real_size_to_move - counter;

                            file_dst_preconditioned.Write(data_to_set_, (int)local_counter, counter);
                            for (int i1 = 0; i1 < diff; i1++)
                            {
                                file_dst_preconditioned.WriteByte(0xFF);
                            }
                        }
                        else
                        {
                            file_dst_preconditioned.Write(data_to_set_, (int)local_counter, (int)real_size_to_move);
                        }

                        // Stages the block at the start of RAM. Passing true selects the high
                        // progress level and skips the extra per-slice delay; RAM is not code
                        // memory, so no erase happens.
                        if (!SetMemory(about.mem_ram.addr, file_dst_preconditioned.ToArray(), true).success)
                        {
                            Trace.Error(action_string);
                            return new DeviceActionResult(false);
                        }

                        step_text = "Przenoszenie " + real_size_to_move + "B z pamięci RAM do pamięci kodu";
                        Waiter.SetText(step_text, Waiter.Level.High);
                        Trace.Debug(action_string + step_text);

                        // The destination advances by local_counter. The expected CRC is that of
                        // the padded block as staged, because the padding is moved into code
                        // memory as well.
                        if (!MoveMemory(dst_addr_ + local_counter, about.mem_ram.addr, real_size_to_move, utils.CalculateChecksum(file_dst_preconditioned.ToArray())).success)
                        {
                            Trace.Error(action_string);
                            return new DeviceActionResult(false);
                        }

                        local_counter = local_counter + real_size_to_move;
                    }


                    //weryfikacja zapisu partii danych
                    byte actual_checksum;
                    // The final check covers only the real data length, not the padding written
                    // after it.
                    if (!actions.GetChecksum(dst_addr_, (uint)data_to_set_.Length, out actual_checksum).success)
                    {
                        Trace.Error(action_string);
                        return new DeviceActionResult(false);
                    }

                    if (actual_checksum == utils.CalculateChecksum(data_to_set_))
                    {
                        Trace.Debug(action_string + "OK");
                        return new DeviceActionResult(true);
                    }
                    else
                    {
                        // On a mismatch, the whole sequence repeats from the first block.
                        Trace.Warning(action_string + "Suma kontrolna inna niż oczekiwana przy próbie " + (i + 1));
                    }

                }

                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

        }

        /// <summary>
        /// Single device commands, each with its own range checks, timing and retry loop. The
        /// public overloads use the port stored by Link; port 0 means not linked, and the memory
        /// commands refuse to run on it.
        /// </summary>
        public class DeviceActions
        {
            private const int TIMEOUT_AFTER_EXCEPTION = 100;

            private const int RETRANSMISSIONS_MAX = 5;
            //sumowane - żeby można było brać poprawkę na różną szybkość komputerów, koszty backgroundu windy itp
            private const int LINK_TIME_BEFORE_INFO = 200;
            /// <summary>
            /// Reply timeout for CMD_INFO during Link.
            /// </summary>
            private const int LINK_TIMEOUT_FOR_INFO = 300;
            
            private const int LINK_RETRIES = 5;
            private const int UNLINK_DELAY = 200;
            private const int UNLINK_ATTEMPTS = 5;
            /// <summary>
            /// Per-command retry limits. Some loops stop early on particular failures, as EraseCode
            /// does on exceptions.
            /// </summary>
            private const int ERASE_CODE_RETRIES = 5;
            private const int GET_CHECKSUM_RETRIES = 5;
            private const int MEM_SET_RETRIES = 5;
            private const int MEM_GET_RETRIES = 5;
            private const int MEM_MOVE_RETRIES = 5;
            /// <summary>
            /// DoReset sends JmpMain this many times, with RESET_DELAY between sends.
            /// </summary>
            private const int RESET_ATTEMPTS = 5;
            private const int RESET_DELAY = 100;
            private const int BLOCK_BUS_ATTEMPTS = 5;
            private const int BLOCK_BUS_DELAY = 100;

            private const int PRINT_DELAY = 100;

            /// <summary>
            /// 0 until Link succeeds. Unlink and DoReset set it back to 0, so the next LinkIfNeeded
            /// links again on a fresh port.
            /// </summary>
            public ushort port
            {
                get
                {
                    return itsPort;
                }
                private set
                {
                    itsPort = value;
                }
            }
            /// <summary>
            /// Each call increments the shared static counter and returns the new value, so
            /// successive links by any device get different port numbers.
            /// </summary>
            private ushort getFreePort()
            {
                global_port++;
                return global_port;
            }

            private ushort itsPort;
            private DeviceInfo about;
            private DeviceUtils utils;

            /// <summary>
            /// Static, so it is shared by every DeviceActions instance; the first port handed out
            /// is one above this start value.
            /// </summary>
            private static volatile ushort global_port = 0x4000;

            private string actions_head_string = "Action: ";

            public DeviceActions(DeviceInfo about_, DeviceUtils utils_)
            {
                about = about_;
                utils = utils_;
            }

            /// <summary>
            /// Links on a fresh port only when port is 0. A nonzero port is accepted without
            /// contacting the device.
            /// </summary>
            public DeviceActionResult LinkIfNeeded()
            {
                string action_string = String.Format("LinkIfNeeded; ID{0}", about.ID);
                action_string = actions_head_string + action_string;
                if(port == 0)
                {
                    return Link(getFreePort());
                }
                else
                {
                    Trace.Debug(action_string + "Linkowanie nie jest konieczne - urzadzenie zalinkowane na porcie " + port);
                    return new DeviceActionResult(true);
                }
            }

            /// <summary>
            /// These public overloads pass the stored port to the private versions. The memory
            /// versions refuse to run when that port is 0.
            /// </summary>
            public DeviceActionResult GetInfo()
            {
                return GetInfo(port);
            }

            public DeviceActionResult EraseCode(uint address, uint length)
            {
                return EraseCode(port, address, length);
            }

            public DeviceActionResult GetChecksum(uint address, uint length, out byte checksum)
            {
                return GetChecksum(port, address, length, out checksum);
            }

            public DeviceActionResult MemSet(uint address, byte[] memory)
            {
                return MemSet(port, address, memory);
            }

            public DeviceActionResult MemGet(uint address, uint length, out byte[] memory)
            {
                return MemGet(port, address, length, out memory);
            }

            public DeviceActionResult MemMove(uint dst_address, uint src_address, uint length)
            {
                return MemMove(port, dst_address, src_address, length);
            }

            /// <summary>
            /// Sends the reset on port 0 and leaves this instance unlinked.
            /// </summary>
            public DeviceActionResult DoResetAll()
            {
                return DoReset(0);
            }

            /// <summary>
            /// This overload sends the message on port 0.
            /// </summary>
            public DeviceActionResult PrintString(Defs.MessageType type, string string_to_print)
            {
                return PrintString(0, type, string_to_print);
            }




            /// <summary>
            /// Sends the link command, waits, requests info on the new port and accepts only a
            /// reply carrying this device's ID; on success it stores the port. Port 0 is handed to
            /// Unlink.
            /// </summary>
            private DeviceActionResult Link(ushort updatePort)
            {
                string action_string = String.Format("Link; ID{0}@port{1}; ", about.ID, updatePort);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (updatePort != 0)
                {
                    for (int i = 0; i < LINK_RETRIES; i++)
                    {
                        try
                        {
                            /* połącz z urządzeniem; */
                            Command.Link(about.ID, updatePort);
                            Command.Wait(LINK_TIME_BEFORE_INFO);            /* czas w ms do rozpoczęcia odpowiedzi przez nowe urządzenie na porcie port */
                            Command.Info(updatePort);

                            // Reads the first CMD_INFO reply and unpacks it. A timeout or other
                            // exception is caught below and costs one attempt.
                            Defs.cmd_info_t cmd_info = doWaitFor_CMD_INFO(LINK_TIMEOUT_FOR_INFO);

                            // A reply with a different ID neither throws nor waits; the loop
                            // simply links again.
                            if (cmd_info.id == about.ID)
                            {
                                this.port = updatePort;
                                Trace.Debug(action_string);
                                return new DeviceActionResult(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Debug(action_string + ex.Message);
                            Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                            continue;
                        }
                    }
                    // After LINK_RETRIES attempts, port is left unchanged.
                    Trace.Error(action_string);
                    return new DeviceActionResult(false);
                }
                else  /* unlink */
                {
                    return Unlink();
                }
            }

            public DeviceActionResult Unlink()
            {
                string action_string = String.Format("UNLink; ID{0}; ", about.ID);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                try
                {
                    /* bez retransmisji i timeoutu - chcemy wysłać to kilka razy i iść dalej - nie obchodzi nas to aż tak bardzo */
                    for (int i = 0; i < UNLINK_ATTEMPTS; i++)
                    {
                        Command.Link(about.ID, 0x0000);
                        Command.Wait(UNLINK_DELAY);
                    }

                    Trace.Debug(action_string);
                    // port is cleared only after all UNLINK_ATTEMPTS sends complete. An exception
                    // leaves port unchanged and returns failure.
                    port = 0;
                    return new DeviceActionResult(true);
                }
                catch (Exception ex)
                {
                    Trace.Debug(action_string + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

            /// <summary>
            /// Links again, requests CMD_INFO on updatePort and, when the reply carries this
            /// device's ID, refreshes the shared DeviceInfo through UpdateInfo, keeping the known
            /// parent ID. A reply from another device is skipped and uses up one attempt.
            /// </summary>
            private DeviceActionResult GetInfo(ushort updatePort)
            {
                for (int i = 0; i < LINK_RETRIES; i++)
                {
                    try
                    {
                        Command.Link(about.ID, port);
                        // Fixed pause between the link command and the info request.
                        Command.Wait(100);

                        Command.Info(updatePort);

                        /* zaczekajmy z zapytaniami do intentity CMD_INFO */
                        List<byte[]> bytes_rxed = Command.Read(500, Defs.Cmds.CMD_INFO); /* przyjmujemy, że info nie zabierze więcej niż 500 ms */

                        /* skopiuj odebrane niezmienne właściwości urządzenia do struktury publicznej;*/
                        GCHandle data_pinned_handle = GCHandle.Alloc(bytes_rxed[0], GCHandleType.Pinned);
                        Defs.cmd_info_t cmd_info = (Defs.cmd_info_t)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(Defs.cmd_info_t));
                        data_pinned_handle.Free();

                        if(cmd_info.id != about.ID)
                        {
                            Trace.Debug(String.Format("Otrzymano odpowiedź od innego niż oczekiwano urządzenia. ({0:X} zamiast {1:X}); zignorowano", cmd_info.id, about.ID));
                            continue;
                        }

                        // UpdateInfo rebuilds the memory descriptors and the version from the
                        // reply. DeviceInfo is shared, so DeviceUtils and DeviceCombo see the new
                        // values right away.
                        about.UpdateInfo((int)about.ID_of_parent, cmd_info);
                        return new DeviceActionResult(true);
                    }
                    catch (Exception ex)
                    {
                        Trace.Error("Błąd przy zbieraniu informacji o urządzeniu: " + ex.Message);
                        if (i == RETRANSMISSIONS_MAX)
                            break;
                        continue;
                    }

                }
                return new DeviceActionResult(false);
            }

            /// <summary>
            /// Erases a code memory range and confirms that it reads as all 0xFF by comparing the
            /// device checksum with a locally computed one. It refuses unlinked devices, ranges
            /// outside a single memory, and any memory other than code.
            /// </summary>
            private DeviceActionResult EraseCode(ushort updatePort, uint address, uint length)
            {
                string action_string = String.Format("EraseCode; port{0}; {1}B@0x{2:X}; ", updatePort, length, address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!isDeviceLinkedUniquely(action_string))
                {
                        return new DeviceActionResult(false);
                }
                if (!isAddressAndLengthInDeviceRange(address, length, action_string))
                {
                        return new DeviceActionResult(false);
                }

                /* poprawna operacja może dotyczyć TYLKO pamięci kodu!!! */
                if (utils.FindMemoryType(address) as CodeMemoryInfo == null)
                {
                    // Only code memory can be erased; RAM and data addresses stop here with
                    // failure.
                    Trace.Error(action_string + "Wybrana pamięć nie jest pamięcią kodu");
                    return new DeviceActionResult(false);
                }

                for (int i = 1; i <= ERASE_CODE_RETRIES; i++)
                {
                    try
                    {
                        Command.EraseCode(updatePort, address, length);
                        Command.Wait(about.mem_code.GetEraseTime((int)length));

                        byte actual_checksum;
                        // GetChecksum has its own retries. If it fails, this loop ends without
                        // another erase.
                        if(!GetChecksum(updatePort, address, length, out actual_checksum).success)
                            break;
                        byte expected_checksum = 0;

                        // The expected value is length bytes of 0xFF fed through
                        // crc_ibutton_update from 0, the same as in cmdEraseCode.
                        for (uint j = 0; j < length; j++)
                        {
                            expected_checksum = Command.crc_ibutton_update(expected_checksum, 0xFF);
                        }

                        // Only a wrong checksum repeats the erase, up to ERASE_CODE_RETRIES times.
                        if (actual_checksum != expected_checksum)
                        {
                            Trace.Debug(action_string + " Zła suma kontrolna kasowanej pamięci (próba " + i + "/" + ERASE_CODE_RETRIES + ")");
                        }
                        else
                        {
                            Trace.Debug(action_string);
                            return new DeviceActionResult(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.Debug(action_string + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        // An exception stops the retries immediately and leads to failure.
                        break;
                    }
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

            private DeviceActionResult GetChecksum(ushort updatePort, uint address, uint length, out byte checksum)
            {
                string action_string = String.Format("GetChecksum; port{0}; {1}B@0x{2:X}; ", updatePort, length, address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);
                // The out value is set before any check, so every return path assigns it. Callers
                // must look at success, not at the value.
                checksum = 0x45;

                if (!isDeviceLinkedUniquely(action_string))
                {
                    return new DeviceActionResult(false);
                }
                if (!isAddressAndLengthInDeviceRange(address, length, action_string))
                {
                    return new DeviceActionResult(false);
                }

                for (int i = 0; i < GET_CHECKSUM_RETRIES; i++)
                {
                    try
                    {
                        Command.MemChk(updatePort, address, length);

                        // Timeout is the memory's read time for length plus the transfer time of 5
                        // bytes, which is 1 + 5/50 = 1.
                        int timeToReceiveSum = utils.FindMemoryType(address).GetReadTime((int)length);
                        timeToReceiveSum += utils.GetInterfaceTransferTimeToPC(5);
                        Defs.cmd_mem_chk_t checksumData = doWaitFor_CMD_MEM_CHK(timeToReceiveSum);

                        // A reply whose address or length differs from the request is not used and
                        // costs one attempt.
                        if (checksumData.addr != address || checksumData.len != length)
                        {
                            Trace.Debug(action_string + "Odpowiedź na memchk ma nieoczekiwane parametry; zignorowano");
                            continue;
                        }

                        checksum = checksumData.checksum;
                        Trace.Debug(action_string + "chk:" + checksum);
                        return new DeviceActionResult(true);
                    }
                    catch (Exception ex)
                    {
                        Trace.Debug(action_string + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        continue;
                    }
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

            /// <summary>
            /// Sends one write of at most max_memset_size bytes and waits the target's write time.
            /// No checksum is read here, so callers such as SetMemory verify afterwards.
            /// </summary>
            private DeviceActionResult MemSet(ushort updatePort, uint address, byte[] memory)
            {
                string action_string = String.Format("MemSet; port{0}; {1}B@0x{2:X}; ", updatePort, memory.Length, address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!isDeviceLinkedUniquely(action_string))
                {
                    return new DeviceActionResult(false);
                }
                if (!isAddressAndLengthInDeviceRange(address, (uint)memory.Length, action_string))
                {
                    return new DeviceActionResult(false);
                }

                // Larger buffers must be split by the caller, as SetMemory does.
                if (about.max_memset_size < memory.Length)
                {
                    Trace.Error(action_string + "Dane zbyt długie dla bufora urządzenia (" + about.max_memset_size + "B)");
                    return new DeviceActionResult(false);
                }

                // Only an exception from the send or the wait counts as failure; the first clean
                // send returns success.
                for (int i = 0; i < MEM_SET_RETRIES; i++)
                {
                    try
                    {
                        Command.MemSet(updatePort, address, memory);
                        Command.Wait(utils.GetMemoryWriteTime(address, (uint)memory.Length));

                        Trace.Debug(action_string);
                        return new DeviceActionResult(true);
                    }
                    catch (Exception ex)
                    {
                        Trace.Debug(action_string + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        continue;
                    }
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);

            }

            private DeviceActionResult MemGet(ushort updatePort, uint address, uint length, out byte[] memory)
            {
                string action_string = String.Format("MemGet; port {0}; {1}B@0x{2:X}; ", updatePort, length, address);
                action_string = actions_head_string + action_string;

                System.IO.MemoryStream buffer_to_return = new System.IO.MemoryStream();
                // On failure, memory holds a one-byte array, not null; success says whether its
                // contents are meaningful.
                byte[] data_rxed = new byte[1];
                memory = data_rxed;

                if (!isDeviceLinkedUniquely(action_string))
                {
                    return new DeviceActionResult(false);
                }
                if (!isAddressAndLengthInDeviceRange(address, length, action_string))
                {
                    return new DeviceActionResult(false);
                }

                if (about.max_memget_size < length)
                {
                    Trace.Error(action_string + "Dane zbyt długie dla bufora urządzenia (" + about.max_memget_size + "B)");
                    return new DeviceActionResult(false);
                }

                for (int i = 1; i <= MEM_GET_RETRIES; i++)
                {
                    try
                    {
                        Trace.Debug(action_string);
                        Command.MemGet(updatePort, address, length);

                        int timeToReceiveMem = utils.FindMemoryType(address).GetReadTime((int)length);
                        // Timeout is the memory read time plus the PC transfer time; for example,
                        // 248 bytes add 1 + 248/50 = 5.
                        timeToReceiveMem += utils.GetInterfaceTransferTimeToPC(length);
                        Defs.cmd_mem_set_t mem_read_data = doWaitFor_CMD_MEM_SET(timeToReceiveMem, out data_rxed);

                        if(mem_read_data.addr != address || mem_read_data.len != length)
                        {

                        Trace.Debug(action_string + "Odpowiedź na memget ma nieoczekiwane parametry; zignorowano");
                        continue;
                        }

                        // The header size comes from Marshal.SizeOf of cmd_mem_set_t; the rest of
                        // the first reply is the payload.
                        for (int j = Marshal.SizeOf(mem_read_data); j < data_rxed.Length; j++)
                        {
                            buffer_to_return.WriteByte(data_rxed[j]);
                        }
                        memory = buffer_to_return.ToArray();
                        return new DeviceActionResult(true);
                    }
                    catch (Exception ex)
                    {
                        Trace.Debug(action_string + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        continue;
                    }
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

            private DeviceActionResult MemMove(ushort updatePort, uint dst_address, uint src_address, uint length)
            {
                string action_string = String.Format("MemMove; port{0}; {1}B@0x{2:X}=>0x{3:X}; ", updatePort, length, src_address, dst_address);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                if (!isDeviceLinkedUniquely(action_string))
                {
                    return new DeviceActionResult(false);
                }

                if (!isAddressAndLengthInDeviceRange(src_address, length, action_string + "src; "))
                {
                    return new DeviceActionResult(false);
                }
                if (!isAddressAndLengthInDeviceRange(dst_address, length, action_string + "dst; "))
                {
                    return new DeviceActionResult(false);
                }

                // Rejects overlapping ranges. The comparison includes the end address, so a
                // destination that starts exactly at src + length is also refused.
                if ((dst_address >= src_address && dst_address <= (src_address + length)) || (src_address >= dst_address && src_address <= (dst_address + length)))
                {
                    Trace.Error(action_string + "Obszar źródłowy i docelowy nakładają się na siebie");
                    return new DeviceActionResult(false);
                }

                for (int i = 0; i < MEM_MOVE_RETRIES; i++)
                {
                    try
                    {
                        // Command.MemMove takes the source address before the destination.
                        Command.MemMove(updatePort, src_address, dst_address, length);
						
                        /* czasy dla RAMu i CODE */
                        int wait_time;
                        // The wait adds the destination's write time and the source's read time
                        // for the length.
                        wait_time = utils.GetMemoryWriteTime(dst_address, length);
                        wait_time += utils.GetMemoryReadTime(src_address, length);
                        Command.Wait(wait_time);

                        Trace.Debug(action_string);
                        return new DeviceActionResult(true);
                    }
                    catch (Exception ex)
                    {
                        Trace.Debug(action_string + ex.Message);
                        Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                        continue;
                    }
                }
                Trace.Error(action_string);
                return new DeviceActionResult(false);
            }

            /// <summary>
            /// Sends JmpMain RESET_ATTEMPTS times, logging but otherwise ignoring exceptions, then
            /// marks this instance unlinked. It always reports success.
            /// </summary>
            private DeviceActionResult DoReset(ushort updatePort)
            {
                string action_string = String.Format("DoReset; port{0}; ", updatePort);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                try
                {
                    for (int i = 0; i < RESET_ATTEMPTS; ++i)
                    {
                        Command.JmpMain(updatePort);
                        Command.Wait(RESET_DELAY);
                    }
                }
                catch (Exception ex)
                {
                    Trace.Debug(action_string + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                }
                this.port = 0;
                Trace.Debug(action_string);
                return new DeviceActionResult(true);
            }

            /// <summary>
            /// Links if needed, then sends the block or unblock command BLOCK_BUS_ATTEMPTS times on
            /// the current port. Send errors are logged, and success is still returned.
            /// </summary>
            public DeviceActionResult BlockBus(int busId, bool block)
            {

                if (!LinkIfNeeded().success)
                {
                    Trace.Error("BlockBus;");
                    return new DeviceActionResult(false);
                }

                string action_string = String.Format("BlockBus; port{0}; ", port);
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);

                try
                {
                    for (int i = 0; i < BLOCK_BUS_ATTEMPTS; ++i)
                    {
                        Command.BlockBus(port, busId, block);
                        Command.Wait(BLOCK_BUS_DELAY);
                    }
                }
                catch (Exception ex)
                {
                    Trace.Debug(action_string + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                }

                Trace.Debug(action_string);
                return new DeviceActionResult(true);
            }

            /// <summary>
            /// Sends the message once and waits PRINT_DELAY. It returns success even if the send
            /// threw.
            /// </summary>
            public DeviceActionResult PrintString(ushort updatePort, Defs.MessageType type, string string_to_print)
            {
                string action_string = String.Format("PrintString; port{0}; tekst:{1}; typ:{2}", updatePort, string_to_print, type.ToString());
                action_string = actions_head_string + action_string;

                Trace.Debug(action_string);
                try
                {
                    Command.Message(updatePort, type, string_to_print);
                    Command.Wait(PRINT_DELAY);
                }
                catch (Exception ex)
                {
                    Trace.Debug(action_string + ex.Message);
                    Command.Wait(TIMEOUT_AFTER_EXCEPTION);
                }
                Trace.Debug(action_string);
                return new DeviceActionResult(true);
            }




            /***** generyczne funkcje oczekiwania na dane *****/
            private T doWaitFor<T>(Defs.Cmds cmd_marker, int timeout_in_ms)
            {
                // Read waits up to timeout_in_ms for replies with cmd_marker; only the first reply
                // is unpacked, and any others are ignored.
                List<byte[]> bytes_rxed = Command.Read(timeout_in_ms, cmd_marker);
                byte[] byte_stream = bytes_rxed[0];

                // Pinning keeps the array from moving while PtrToStructure reads from its raw
                // address; the pin is released right after.
                GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                T reply = (T)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(T));
                data_pinned_handle.Free();

                return reply;
            }

            /// <summary>
            /// Same as doWaitFor, but also returns the raw first reply, so the caller can take the
            /// payload that follows the header.
            /// </summary>
            private T doWaitForWithBytes<T>(Defs.Cmds cmd_marker, int timeout_in_ms, out byte[] data_rxed)
            {
                List<byte[]> bytes_rxed = Command.Read(timeout_in_ms, cmd_marker);
                byte[] byte_stream = bytes_rxed[0];

                GCHandle data_pinned_handle = GCHandle.Alloc(byte_stream, GCHandleType.Pinned);
                T reply = (T)Marshal.PtrToStructure(data_pinned_handle.AddrOfPinnedObject(), typeof(T));
                data_pinned_handle.Free();

                data_rxed = byte_stream;
                return reply;
            }
            private Defs.cmd_info_t doWaitFor_CMD_INFO(int time_in_ms)
            {
                return doWaitFor<Defs.cmd_info_t>(Defs.Cmds.CMD_INFO, time_in_ms);
            }
            private Defs.cmd_mem_chk_t doWaitFor_CMD_MEM_CHK(int time_in_ms)
            {
                return doWaitFor<Defs.cmd_mem_chk_t>(Defs.Cmds.CMD_MEM_CHK, time_in_ms);
            }
            private Defs.cmd_mem_set_t doWaitFor_CMD_MEM_SET(int time_in_ms, out byte[] bytes_rxed)
            {
                return doWaitForWithBytes<Defs.cmd_mem_set_t>(Defs.Cmds.CMD_MEM_SET, time_in_ms, out bytes_rxed);
            }

            /***** prywatne funkcje sprawdzające pamięć *****/
            private bool isAddressAndLengthInDeviceRange(uint address, uint length, string action_string)
            {
                // The start address picks the memory, checking code, then data, then RAM. The
                // whole length must then fit inside that one memory.
                MemoryInfo memory = utils.FindMemoryType(address);

                if (memory == null)
                {
                    Trace.Error(action_string + "Niedozwolony adres pamięci");
                    return false;
                }

                if (!memory.IsAddressInBounds(address, length))
                {
                    Trace.Error(action_string + "Dane nie mieszczą się w wybranej pamięci");
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Only port 0 is rejected; a nonzero port is not checked with the device.
            /// </summary>
            private bool isDeviceLinkedUniquely(string action_string)
            {
                if (port == 0)
                {
                    Trace.Error(action_string + "Urządzenie zalinkkowane na porcie 0");
                    return false;
                }

                return true;
            }

        }

        /// <summary>
        /// Represents result of one device single action.
        /// </summary>
        public class DeviceActionResult
        {
            /// <summary>
            /// Both fields are set by the constructors and are read-only from outside.
            /// </summary>
            private DeviceActionResultType itsReturnCode;
            private bool itsSuccess;

            public bool success
            {
                get
                {
                    return itsSuccess;
                }
                private set
                {
                    itsSuccess = value;
                }
            }

            public DeviceActionResultType code
            {
                get
                {
                    return itsReturnCode;
                }
                private set
                {
                    itsReturnCode = value;
                }
            }

            /// <summary>
            /// With no arguments the result means success.
            /// </summary>
            public DeviceActionResult()
            {
                this.success = true;
                this.code = DeviceActionResultType.ACT_RES_SUCCESS;
            }
            public DeviceActionResult(bool action_successfull)
            {
                if (action_successfull)
                {
                    this.success = true;
                    this.code = DeviceActionResultType.ACT_RES_SUCCESS;
                }
                else
                {
                    this.success = false;
                    this.code = DeviceActionResultType.ACT_RES_FAILURE;
                }
            }

            /// <summary>
            /// Negative codes mean failure; zero and positive codes mean success. So
            /// ACT_RES_FAILURE and ACT_RES_EXCEPTION both set success to false.
            /// </summary>
            public DeviceActionResult(DeviceActionResultType return_code)
            {
                this.code = return_code;
                if ((int)this.code < 0)
                {
                    this.success = false;
                }
                else
                {
                    this.success = true;
                }
            }
        }

        /// <summary>
        /// zbiór informacji o urządzeniu;
        /// opakowuje strukturę zdefiniowaną w implementacji (stąd opakowana - nie zwracamy tego od razu)
        /// </summary>
        public class DeviceInfo
        {
            /// <summary>
            /// Memory descriptors are replaced as a whole by each UpdateInfo call.
            /// </summary>
            private RamMemoryInfo itsMemoryRAM;
            private CodeMemoryInfo itsMemoryCODE;
            private DataMemoryInfo itsMemoryDATA;
            /// <summary>
            /// Stored as int and exposed as uint through casts, which keep the same 32 bits in both
            /// directions.
            /// </summary>
            private int itsID;            /* automatycznie przydzielane ID - unikatowe i nie zmienne */
            private int itsParentID;            /* ID magistrali, do której podłączone jest urządzenie */
            private byte itsVersionBL;
            private string itsVersionMain;
            private DevType itsType;
            private int itsMaxCmdSize;
            
            /// <summary>
            /// Dokonuje wstępnej inicjalizacji niezbędnych parametrów na podstawie otrzymanego CMD_INFO
            /// </summary>
            /// <param name="parentId">identyfikator magistrali, do której podłączone jest urządzenie</param>
            /// <param name="info">Odpowiedź na CMD_INFO</param>
            public DeviceInfo(int parentId, Defs.cmd_info_t info)
            {
                UpdateInfo(parentId, info);
            }

            /// <summary>
            /// Overwrites every field from a CMD_INFO reply and builds new descriptors for code,
            /// RAM and data. It is called by the constructor and again by GetInfo.
            /// </summary>
            public unsafe void UpdateInfo(int parentId, Defs.cmd_info_t info)
            {
                ID_of_parent = (uint)parentId;
                ID = info.id;
                type = (DevType)info.type;
                version_BL = info.bl_version;
                max_cmd_size = info.max_data_len;

                mem_code = new CodeMemoryInfo(this.type, info.memory.code.addr, info.memory.code.len, "CODE");
                mem_ram = new RamMemoryInfo(this.type, info.memory.ram.addr, info.memory.ram.len, "RAM");
                mem_data = new DataMemoryInfo(this.type, info.memory.data.addr, info.memory.data.len, "DATA");

                /*
                 * przypisz wersję, jeżeli zaczyna się od "V " - przypisanie
                 * ma sens tylko wtedy, gdy info.version jest prawidłowe
                 */
                string version_text = "";
                // A version counts as valid only if it starts with 'V' and a space. Then its first
                // six characters are copied as they are, NULs included; otherwise the text is
                // "ERR!".
                if(info.version[0] == 'V' && info.version[1] == ' ')
                {
                for (int i = 0; i < 6; i++)
                {
                    char new_letter = ((char)info.version[i]);
                    version_text = version_text + new_letter;
                }
                }
                else
                {
                    version_text = "ERR!";
                }
                
                version_main = version_text;
            }

            public CodeMemoryInfo mem_code
            {
                get { return itsMemoryCODE; }
                private set { itsMemoryCODE = value; }
            }
            public RamMemoryInfo mem_ram
            {
                get { return itsMemoryRAM; }
                private set { itsMemoryRAM = value; }
            }
            public DataMemoryInfo mem_data
            {
                get { return itsMemoryDATA; }
                private set { itsMemoryDATA = value; }
            }
            public uint ID
            {
                get { return (uint)itsID; }
                private set { itsID = (int)value; }
            }
            public uint ID_of_parent
            {
                get { return (uint)itsParentID; }
                private set { itsParentID = (int)value; }
            }

            public byte version_BL
            {
                get { return itsVersionBL; }
                private set { itsVersionBL = value; }
            }
            public string version_main
            {
                get { return itsVersionMain; }
                private set { itsVersionMain = value; }
            }
            public DevType type
            {
                get { return itsType; }
                private set { itsType = value; }
            }
            public int max_cmd_size
            {
                get { return itsMaxCmdSize; }
                private set { itsMaxCmdSize = value; }
            }

            // z XML
            public string name { get { return DeviceXML.GetName(type); } }
            public string mcu { get { return DeviceXML.GetMcu(type); } }
            /// <summary>
            /// The largest write payload: the smaller of max_cmd_size and half the port's frame
            /// size from the PC, minus 8. Example: max_cmd_size 256 and a frame of 300 give a chunk
            /// of 150, so the result is 150 - 8 = 142. With no port, the chunk counts as 0.
            /// </summary>
            public int max_memset_size
            {
                get
                {
                    int linked_port_chunk;
                    // The port is looked up on every access, so the result follows the current
                    // connection.
                    ConnectionPort port = Command.GetPort();
                    if (port != null)
                    { 
                       linked_port_chunk = port.FrameSizeFromPC / 2;
                    }
                    else
                    {
                        linked_port_chunk = 0;
                    }

                    if (max_cmd_size < linked_port_chunk)
                        return max_cmd_size - 8;
                    else
                        return linked_port_chunk - 8;
                }
            }

            /// <summary>
            /// The same rule for reads, using the frame size towards the PC.
            /// </summary>
            public int max_memget_size
            {
                get
                {
                    int linked_port_chunk;
                    ConnectionPort port = Command.GetPort();
                    if (port != null)
                    {
                        linked_port_chunk = port.FrameSizeToPC / 2;
                    }
                    else
                    {
                        linked_port_chunk = 0;
                    }

                    if (max_cmd_size < linked_port_chunk)
                        return max_cmd_size - 8;
                    else
                        return linked_port_chunk - 8;
                }
            }

            public int icon_index { get { return DeviceXML.GetIconIndex(type); } }
        }

        /// <summary>
        /// Helpers that derive checksums, timing estimates and memory lookups from the shared
        /// DeviceInfo.
        /// </summary>
        public class DeviceUtils
        {
            DeviceInfo about;

            public DeviceUtils(DeviceInfo info_about_device)
            {
                about = info_about_device;
            }

            /// <summary>
            /// Uses Command.GetCrc, the same routine Device calls directly in its own checks.
            /// </summary>
            public byte CalculateChecksum(byte[] bytes)
            {
                return Command.GetCrc(bytes);
            }

            /// <summary>
            /// One plus bytes/50 in integer arithmetic: 142 bytes give 3, and 49 bytes give 1.
            /// </summary>
            public int GetInterfaceTransferTimeToPC(uint bytes_to_transfer_number)
            {
                return 1 + (int)(bytes_to_transfer_number / 50);
            }

            public int GetInterfaceTransferTimeFromPC(uint bytes_to_transfer_number)
            {
                return 1 + (int)(bytes_to_transfer_number / 50);
            }

            /// <summary>
            /// Throws when the address is in no known memory. Callers inside try blocks treat that
            /// as a failed attempt.
            /// </summary>
            public int GetMemoryWriteTime(uint address_, uint length_)
            {
                MemoryInfo info = FindMemoryType(address_);
                if(info != null)
                    return info.GetWriteTime((int)length_);
                else
                    throw new Exception("Nie znaleziono pamięci!");

            }

            public int GetMemoryReadTime(uint address_, uint length_)
            {
                MemoryInfo info = FindMemoryType(address_);
                if(info != null)
                    return info.GetReadTime((int)length_);
                else
                    throw new Exception("Nie znaleziono pamięci!");
            }
            /// <summary>
            /// Checks code first, then data, then RAM; the first memory containing the address
            /// wins, and null means none does.
            /// </summary>
            public MemoryInfo FindMemoryType(uint addr_to_check)
            {
                if (about.mem_code.IsAddressInBounds(addr_to_check))
                {
                    return about.mem_code;
                }
                else if (about.mem_data.IsAddressInBounds(addr_to_check))
                {
                    return about.mem_data;
                }
                else if (about.mem_ram.IsAddressInBounds(addr_to_check))
                {
                    return about.mem_ram;
                }
                return null;
            }

            /// <summary>
            /// The whole range must fit inside one memory, so a range spanning two adjacent
            /// memories is refused.
            /// </summary>
            public bool IsAddressCorrect(uint addr_to_check, uint length)
            {
                if (about.mem_code.IsAddressInBounds(addr_to_check, length) || about.mem_data.IsAddressInBounds(addr_to_check, length) || about.mem_ram.IsAddressInBounds(addr_to_check, length))
                {
                    return true;
                }
                return false;
            }

        }

        /// <summary>
        /// Negative values are failures, as the DeviceActionResult constructor taking this type
        /// applies.
        /// </summary>
        public enum DeviceActionResultType
        {
            ACT_RES_SUCCESS = 0,
            ACT_RES_FAILURE = -1,
            ACT_RES_EXCEPTION = -2,
        }
    }
}
