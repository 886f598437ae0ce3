/*
 * Reads or writes one block of a device's code, data or RAM area in the background and reports the
 * outcome through events. GetMemory and SendMemory(type, address, data) store the memory type, the
 * area-relative offset, the length and, for writes, a copy of the data in shared fields, show the
 * Waiter and start one of two BackgroundWorkers; both return true without starting anything while
 * either worker is busy. Each worker picks the area from device.about, turns the offset into an
 * absolute address, checks that the block fits and calls device.combos. The completion handlers
 * raise MemoryReadComplete or MemoryWriteComplete with true on error, after which GetMemory() and
 * the indexed accessors expose the buffer and SendMemory() writes it back to the last range.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace RalraLor
{
    /// <summary>
    /// Only one transfer runs at a time: every entry point checks both workers before starting one.
    /// </summary>
    internal class MemoryViewer
    {
        /// <summary>
        /// Raised with isError true when the read failed for any reason, including a bad memory
        /// type or range; the buffer is meaningful only after false.
        /// </summary>
        public event MemoryReadCompleteHandler MemoryReadComplete;

        public event MemoryWriteCompleteHandler MemoryWriteComplete;

        /// <summary>
        /// Must be set before GetMemory or SendMemory(type, ...), which read its name for the
        /// Waiter title and its about and combos members inside the workers.
        /// </summary>
        private Device device;

        /// <summary>
        /// Shared with the worker threads: holds the last read result or the data to write, and is
        /// empty until the first transfer.
        /// </summary>
        private byte[] memoryData;
        /// <summary>
        /// Absolute address of the last transfer, written by the worker.
        /// </summary>
        private uint address;
        /// <summary>
        /// Address relative to the chosen area, as the caller passed it.
        /// </summary>
        private uint offset;
        /// <summary>
        /// Byte count of the transfer; for writes it comes from the data length.
        /// </summary>
        private uint length;

        /// <summary>
        /// Selects which device.about area the workers use; any other value makes the transfer
        /// fail.
        /// </summary>
        private bcmem_check_t memoryType;

        /// <summary>
        /// Ustawiony Device
        /// </summary>
        public Device Device
        {
            get { return device; }
            set { device = value; }
        }

        private BackgroundWorker backgroundWorker_memoryReader;
        private BackgroundWorker backgroundWorker_memoryWriter;

        /// <summary>
        /// Both workers are created once and reused; RunWorkerAsync on a busy worker throws
        /// InvalidOperationException, which is why every entry point checks IsBusy first.
        /// </summary>
        public MemoryViewer()
        {
            this.Device = null;

            memoryData = new byte[0];

            backgroundWorker_memoryReader = new BackgroundWorker();
            backgroundWorker_memoryReader.DoWork += new DoWorkEventHandler(memoryReader_DoWork);
            backgroundWorker_memoryReader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(memoryReader_RunWorkerCompleted);
            backgroundWorker_memoryReader.WorkerReportsProgress = false;
            backgroundWorker_memoryReader.WorkerSupportsCancellation = true;

            backgroundWorker_memoryWriter = new BackgroundWorker();
            backgroundWorker_memoryWriter.DoWork += new DoWorkEventHandler(memoryWriter_DoWork);
            backgroundWorker_memoryWriter.RunWorkerCompleted += new RunWorkerCompletedEventHandler(memoryWriter_RunWorkerCompleted);
            backgroundWorker_memoryWriter.WorkerReportsProgress = false;
            backgroundWorker_memoryWriter.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Runs on a worker thread. e.Result carries the error flag: true for an unknown type, an
        /// out-of-range block, a failed device read or any thrown exception, which is logged rather
        /// than passed on.
        /// </summary>
        private void memoryReader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MemoryInfo mem;
                switch (memoryType)
                {
                    case bcmem_check_t.BCMEM_CHECK_TYPE_CODE:
                        {
                            mem = device.about.mem_code;
                            break;
                        }
                    case bcmem_check_t.BCMEM_CHECK_TYPE_DATA:
                        {
                            mem = device.about.mem_data;
                            break;
                        }
                    case bcmem_check_t.BCMEM_CHECK_TYPE_RAM:
                        {
                            mem = device.about.mem_ram;
                            break;
                        }
                    default:
                        throw new Exception("Błędny typ pamięci");
                }

                // The caller's address is relative to the chosen memory area and is turned into an
                // absolute address here. The field itself is changed, so GetAddress returns the
                // absolute value afterwards; offset keeps the relative one for a resend.
                address = offset + mem.addr;

                // The block must end at or before the end of the area. Example: an area at 0x8000
                // with length 0x1000, offset 0xF00 and length 0x100 ends exactly at 0x9000 and
                // passes; length 0x101 fails.
                if (address + length > mem.addr + mem.length)
                {
                    throw new Exception("Niepoprawny zakres pamięci");
                }

                memoryData = new byte[length];

                // The timing feeds only the debug throughput line.
                Stopwatch timer = new Stopwatch();
                timer.Reset();
                timer.Start();
                // On success the out argument replaces memoryData with the buffer handed back by
                // the device layer.
                if (device.combos.GetMemory(address, length, out memoryData).success == false)
                {
                    Trace.Error("Odczyt z pamięci nie powiódł się");
                    e.Result = true;
                }
                else
                {
                    timer.Stop();
                    // Bytes per second from milliseconds; Math.Max keeps a sub-millisecond read
                    // from dividing by zero. Example: 2048 bytes in 512 ms gives 4000 B/s.
                    Trace.Debug("Odczyt pamięci trwał: " + timer.Elapsed + " (" + ((1000 * length) / Math.Max(1L, timer.ElapsedMilliseconds)) + " B/s)");

                    e.Result = false;
                }
            }
            catch (Exception error)
            {
                Trace.Error(error.Message);
                e.Result = true;
            }
        }


        /// <summary>
        /// BackgroundWorker raises this on the thread that started the worker when that thread has
        /// a synchronization context, such as the UI thread. DoWork sets e.Result on every path it
        /// returns by, so the cast finds a bool.
        /// </summary>
        private void memoryReader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        { 
            if (MemoryReadComplete != null)
            { 
                MemoryReadComplete(this, (bool)e.Result);
            }
        }

        /// <summary>
        /// Mirrors the reader but also fails when no device is set. It writes memoryData as it
        /// stands, so SendMemory() sends any edits made through SetMemory.
        /// </summary>
        private void memoryWriter_DoWork(object sender, DoWorkEventArgs e)
        {
            if (device != null)
            {
                try
                {
                    MemoryInfo mem;

                    switch (memoryType)
                    {
                        case bcmem_check_t.BCMEM_CHECK_TYPE_CODE:
                            {
                                mem = device.about.mem_code;
                                break;
                            }
                        case bcmem_check_t.BCMEM_CHECK_TYPE_DATA:
                            {
                                mem = device.about.mem_data;
                                break;
                            }
                        case bcmem_check_t.BCMEM_CHECK_TYPE_RAM:
                            {
                                mem = device.about.mem_ram;
                                break;
                            }
                        default:
                            throw new Exception("Błędny typ pamięci");
                    }

                    address = offset + mem.addr;

                    // Here length is the data length stored by SendMemory, so the whole buffer
                    // must fit in the area.
                    if (address + length > mem.addr + mem.length)
                    {
                        throw new Exception("Niepoprawny zakres pamięci");
                    }

                    Stopwatch timer = new Stopwatch();
                    timer.Reset();
                    timer.Start();
                    if (device.combos.SetMemory(address, memoryData, false).success == false)
                    {
                        Trace.Error("Zapis do pamięci nie powiódł się");
                        e.Result = true;
                    }
                    else
                    {
                        timer.Stop();
                        // Same throughput formula as the read: 2048 bytes in 512 ms logs 4000 B/s.
                        Trace.Debug("Zapis pamięci trwał: " + timer.Elapsed + " (" + ((1000 * length) / Math.Max(1L, timer.ElapsedMilliseconds)) + " B/s)");
                        e.Result = false;
                    }
                }
                catch (Exception error)
                {
                    Trace.Error(error.Message);
                    e.Result = true;
                }
            }
            else
            {
                e.Result = true;
            }
        }


        private void memoryWriter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (MemoryWriteComplete != null)
            {
                MemoryWriteComplete(this, (bool)e.Result);
            }
        }

        /// <summary>
        /// Returns the shared array itself, not a copy, so changes by the caller also change what
        /// SendMemory() writes.
        /// </summary>
        public byte[] GetMemory()
        { 
            return memoryData;
        }

        /// <summary>
        /// The index counts from the start of the last block, so index 0 is the byte at
        /// GetAddress().
        /// </summary>
        public byte GetMemory(int index)
        {
            if (index < memoryData.Length)
            {
                return memoryData[index];
            }
            else
            {
                throw new Exception("Zły indeks komórki");
            }
        }

        /// <summary>
        /// Edits the buffer in place; nothing reaches the device until SendMemory() runs.
        /// </summary>
        public void SetMemory(int index, byte value)
        {
            if (index < memoryData.Length)
            {
                memoryData[index] = value;
            }
            else
            {
                throw new Exception("Zły indeks komórki");
            }
        }

        /// <summary>
        /// Resends the current buffer using the address, length and memory type from the last call.
        /// </summary>
        public void SendMemory()
        {
            if (backgroundWorker_memoryWriter.IsBusy || backgroundWorker_memoryReader.IsBusy)
                return;
            // a Waiter closed earlier would read as a cancel to the worker
            Waiter.Reset();
            // Unlike the overloads, this returns without a signal when busy, and the Waiter is
            // reset but given no title or shown.
            backgroundWorker_memoryWriter.RunWorkerAsync();
        }

        public delegate void MemoryReadCompleteHandler(object source, bool isError);
        public delegate void MemoryWriteCompleteHandler(object source, bool isError);

        /// <summary>
        /// Returns true when a transfer is already running and nothing is started, false once the
        /// write is queued; the actual outcome arrives through MemoryWriteComplete.
        /// </summary>
        public bool SendMemory(bcmem_check_t memoryType, uint address, byte[] data)
        {
            if (backgroundWorker_memoryWriter.IsBusy || backgroundWorker_memoryReader.IsBusy)
                return true;
            // The data is copied so the caller may reuse its array while the write runs.
            memoryData = new byte[data.Length];
            data.CopyTo(memoryData, 0);

            string desc = "Wgrywanie ustawień do: " + this.Device.about.name;

            Trace.Info(desc);
            Waiter.Reset();
            Waiter.SetTitle(desc);
            Waiter.ShowUpTo(Waiter.Level.Low);
            Waiter.UseMarquee(false, Waiter.Level.Low);

            // The address is area-relative; the worker adds the area start.
            offset = address;
            length = (uint)memoryData.Length;
            this.memoryType = memoryType;
            backgroundWorker_memoryWriter.RunWorkerAsync();
            return false;
        }
        /// <summary>
        /// Set by the worker, so it holds the absolute address of the last transfer that got past
        /// the type check, not the relative address just passed in; it is 0 before any transfer.
        /// </summary>
        public uint GetAddress()
        {
            return address;
        }
        public uint GetLength()
        {
            return length;
        }
        /// <summary>
        /// Same busy rule and return values as the write overload; the bytes land in memoryData and
        /// MemoryReadComplete reports the outcome.
        /// </summary>
        public bool GetMemory(bcmem_check_t memoryType, uint address, uint length)
        {
            if (backgroundWorker_memoryWriter.IsBusy || backgroundWorker_memoryReader.IsBusy)
                return true;

            string desc = "Pobieranie ustawień z: " + this.Device.about.name;

            Trace.Info(desc);
            Waiter.Reset();
            Waiter.SetTitle(desc);
            Waiter.ShowUpTo(Waiter.Level.Low);
            Waiter.UseMarquee(false, Waiter.Level.Low);

            offset = address;
            this.length = length;

            this.memoryType = memoryType;

            backgroundWorker_memoryReader.RunWorkerAsync();

            return false;
        }
    }
}
