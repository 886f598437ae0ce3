/*
 * Builds and sends framed commands to a device over a ConnectionPort and collects and decodes the
 * framed replies. Each outgoing frame is a start marker, then every payload byte split into low
 * and high nibbles, then an iButton CRC-8 in the same nibble form, then an end marker. Incoming
 * bytes arrive through the port's receive callback. They are kept in the shared stream only while
 * a Read is in progress; otherwise they go to a side buffer that a 50 ms one-shot timer logs and
 * discards. A Read resets the stream, blocks in HangOn until the timeout or the first end marker,
 * then cuts the stream into frames and checks them. It keeps only frames whose command matches the
 * one requested. Wait and Read share one status field, so only one of them may run at a time, and
 * SetPort must be called before any send.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Timers;
using System.Threading;


namespace RalraLor
{
	/// <summary>
	/// All state is static, so there is one port, one receive stream and one read status for the
	/// whole process. Callers are expected to run one Wait or Read at a time.
	/// </summary>
	static class Command
	{
        // NIE MOŻNA ZMIENIAĆ!
		// paczka informacyjna od magistrali
		public const int PACKET_HEAD_SIZE = 9;

        // NIE MOŻNA ZMIENIAĆ!
		// ID_PC
		public const UInt32 ID_PC = 0x3A696969;

        // znaczniki ramki
        const byte FROM_PC_MARKER = (byte)Defs.BusByte.FROM_PC_MARKER;
        /// <summary>
        /// TO_PC_MARKER must be the first byte of a reply frame and EOT_MARKER its last.
        /// LINK_MARKER opens the frame that Link sends. Any of these markers inside a reply makes
        /// DataReceivedInterpreter reject the frame.
        /// </summary>
        const byte TO_PC_MARKER = (byte)Defs.BusByte.TO_PC_MARKER;
        const byte LINK_MARKER = (byte)Defs.BusByte.LINK_MARKER;
        const byte EOT_MARKER = (byte)Defs.BusByte.EOT_MARKER;

        // kody komend
        const byte CMD_BROADSHOUT_START = (byte)Defs.Cmds.CMD_BROADSHOUT_START;
        const byte CMD_MEM_CHK = (byte)Defs.Cmds.CMD_MEM_CHK;
        const byte CMD_ERASE_CODE = (byte)Defs.Cmds.CMD_ERASE_CODE;
        const byte CMD_MEM_GET = (byte)Defs.Cmds.CMD_MEM_GET;
        const byte CMD_DEVICE_INFO = (byte)Defs.Cmds.CMD_INFO;
        const byte CMD_JUMP_MAIN = (byte)Defs.Cmds.CMD_JMP_MAIN;
        const byte CMD_BUS_BLOCK = (byte)Defs.Cmds.CMD_BUS_BLOCK;
        const byte CMD_MEM_MOVE = (byte)Defs.Cmds.CMD_MEM_MOVE;
        const byte CMD_MEM_SET = (byte)Defs.Cmds.CMD_MEM_SET;
        const byte CMD_MESSAGE = (byte)Defs.Cmds.CMD_MESSAGE;
        const byte CMD_VERBOSITY = (byte)Defs.Cmds.CMD_VERBOSITY;

        // maksymalna długość komunikatu
        const int MAX_MESSAGE_LENGTH = Defs.MESSAGE_LENGTH;

        // tryby timeoutu
        public enum eTimeoutMode
        {
            /// <summary>
            /// HangOn sleeps for the whole timeout, plus AdditionalTimeout during a Read, even if a
            /// frame has already arrived.
            /// </summary>
            AlwaysWait,         // zawsze czekamy timeout, odczyt pakietów danych  
            /// <summary>
            /// HangOn leaves its loop at the first 100 ms tick after an EOT_MARKER byte has been
            /// stored during a Read.
            /// </summary>
            WaitUntilReceived,  // zawisamy do czasu otrzymania bajtu stp = 0xAA,
                                // a następnie do chwili opróżnienia bufora Sendera
        }
        /// <summary>
        /// Not synchronised. HangOn reads the backing field on every pass of its loop, so a change
        /// made during a wait takes effect on the next tick.
        /// </summary>
        public static eTimeoutMode TimeoutMode
        {
            get 
            {
                return timeoutMode;
            }
            set 
            {
                timeoutMode = value;
            }
        }

        // domyślny tryb timeoutu
        static eTimeoutMode timeoutMode = eTimeoutMode.WaitUntilReceived;



        // obiekt do komunikacji
		static ConnectionPort connectionPort = null;
        /// <summary>
        /// Receives bytes only while readStatus is READ_READING. Read clears it before waiting and
        /// parses it afterwards.
        /// </summary>
        static MemoryStream stream = new MemoryStream();
        /// <summary>
        /// Set from the port's error callback and checked by CommandToDevice after the send
        /// completes. errorMessage keeps the text of the last error reported.
        /// </summary>
        static bool isSendError = false;            // flaga błędu
        static string errorMessage = "";            // komunikat błędu

        // status odczytu; Wszystkie dane otrzymywane gdy dekoder
        // stoi w stanie READ_IDLE są tymczasowo magazynowane w buforze unhandled
        static volatile Defs.ReadStaus readStatus = Defs.ReadStaus.READ_IDLE;

        // delegat ustawiany na ConnectionPort.SendCompleteEventHandler
        static ConnectionPort.SendCompleteEventHandler sendCompleteEventHandler = new ConnectionPort.SendCompleteEventHandler(onSendComplete);

        // delegat ustawiany na ConnectionPort.SendErrorEventHandler
        static ConnectionPort.SendErrorEventHandler sendErrorEventHandler = new ConnectionPort.SendErrorEventHandler(onSendError);
        
        // delegat ustawiany na ConnectionPort.ReceiveByteEventHandler
        static ConnectionPort.ReceiveByteEventHandler receiveByteEventHandler = new ConnectionPort.ReceiveByteEventHandler(onReceiveBytes);

        // dane otrzymane podczas oczekiwania
        // podczas oczekiwania na środowisku pracuje Timer, więc używajmy lock
        static MemoryStream unhandledData = null;
        /// <summary>
        /// The lock is a separate object because unhandledData is replaced by a new MemoryStream
        /// and set to null, so it cannot serve as its own lock.
        /// </summary>
        static readonly object unhandledDataLock = new object();
        /// <summary>
        /// Created lazily on the first stray byte and reused afterwards. It is one-shot (AutoReset
        /// false), so it fires once per quiet period.
        /// </summary>
        static System.Timers.Timer unhandledDataTimer = null;
        /// <summary>
        /// Only counts timer firings for the debug log.
        /// </summary>
        static int timerCounter = 0;

        // zmienna ustawiana na true po otrzymaniu paczki z BL
        static volatile bool sthReceived = false;
        


        /// <summary>
        /// Truncating to zero and rewinding is needed together; SetLength alone would keep a write
        /// position beyond the new end.
        /// </summary>
        static void StreamReset()
        {
            stream.SetLength(0);
            stream.Position = 0;
        }

        
        static byte[] StreamGet()
        { 
            return stream.ToArray();
        }


        /// <summary>
        /// Called only from the receive path while a Read is active.
        /// </summary>
        static void StreamAdd(byte data)
        {
            stream.WriteByte(data);
        }


        // getter do connectionPort
        public static ConnectionPort GetPort()
        { 
            return connectionPort;
        }


        // setter do connectionPort
		public static void SetPort(ConnectionPort port)
		{ 
			// The port is stored before the null test, so passing null clears the current port.
			// The handlers are then not registered, and later sends throw.
			connectionPort = port;

			if (connectionPort == null)
				return;

            // dodanie delegatów wykorzystywanych do komunikacji
            connectionPort.SendCompleteEventAdd(sendCompleteEventHandler);
            // Registers all three handlers on every call. This is how send errors and received
            // bytes reach the static state of this class.
            connectionPort.SendErrorEventAdd(sendErrorEventHandler);
            connectionPort.ReceiveByteEventAdd(receiveByteEventHandler);
		}



        // obsługa wysłania całej zawartości bufora
        public static void onSendComplete(object source)
        {
        }


        // obsługa błędu transmisji
        public static void onSendError(object source, string errorMsg)
        {
            // May run on the port's thread. CommandToDevice reads the flag only after
            // WaitForSendComplete returns, and clears it before throwing.
            isSendError = true;
            errorMessage = errorMsg;
        }

 

        // formatowanie komunikatu, gdy dodatkowe szczegóły 
        // nie są potrzebne
        static string FormatShortMessage(byte[] data, int displayHalfCount)
        {
            // Output example with displayHalfCount 2: a 10-byte array 01..0A gives " ( 01 02 ...
            // 09 0A )", while 4 bytes or fewer are all printed.
            string retval = " ( ";

            // The limit is 2*displayHalfCount, so the head and tail halves never overlap when the
            // array is elided.
            if (data.Length <= 2*displayHalfCount)
            {
                foreach (byte d in data)
                    retval += d.ToString("X2") + " ";
            }
            else
            {
                for (int d = 0; d < displayHalfCount; d++)
                    retval += data[d].ToString("X2") + " ";

                retval += "... ";

                // Starts displayHalfCount bytes before the end, so exactly that many trailing
                // bytes are printed.
                for (int d = data.Length-displayHalfCount; d < data.Length; d++)
                    retval += data[d].ToString("X2") + " ";
            }

            retval += ")";
            return retval;
        }



        /// <summary>
        /// Runs on the timer thread as well as the receive path, hence the lock, which does not
        /// change with the buffer. After it runs, unhandledData is null and the next stray byte
        /// creates a new buffer.
        /// </summary>
        static void FlushUnhandledData()
        {
            // The check without the lock is only a fast path. The decision is made again under the
            // lock.
            if (unhandledData != null)
            {
                object lck = null;
                bool  gotLock = false;

                try
                {
                    // Assigning lck inside the call and using the ref gotLock overload lets the
                    // finally block release the lock only if it was really taken.
                    Monitor.Enter(lck = unhandledDataLock, ref gotLock);

                    // the other thread may have flushed it while this one waited for the lock
                    if (unhandledData == null)
                        return;

                    // An existing but empty buffer is discarded without a log line.
                    if (unhandledData.Length > 0)
                    {
                        string msg = "Otrzymano " + unhandledData.Length
                                   + " bajtów poza trybem odczytu. Zignorowano ";

                        msg += FormatShortMessage(unhandledData.ToArray(), 2);
                        Trace.Debug(msg);
                    }

                    // Stopping the timer here keeps it from firing later for a buffer that no
                    // longer exists. A new stray byte restarts it.
                    unhandledDataTimer.Enabled = false;
                    unhandledData.Dispose();
                    unhandledData = null;
                }
                finally
                {
                    if (gotLock)
                        Monitor.Exit(lck);
                }
            }
        }



        // uśmiercanie dziwnych wywołań
        // gdy inne bajty niż te, których
        // oczekujemy, pojawią się w trakcie oczekiwania
        // na czytanie, a nie powinny
        static void FlushTimer(object source, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread 50 ms after the last stray byte, because every stray
            // byte restarts the timer.
            timerCounter++;
            Trace.Debug("FlushTimer #" + timerCounter.ToString());
            FlushUnhandledData();
        }




        // obsługa otrzymanych bajtów
        public static void onReceiveBytes(object source, byte[] data)
        {
            // Bytes are routed one at a time. A chunk that arrives while the read status changes
            // can therefore be split between the side buffer and the read stream.
            foreach( byte d in data )
                onReceiveByte(source, d);
        }



        //
        // obsługa pojedynczego otrzymanego bajtu
        //
        public static void onReceiveByte(object source, byte data)
        {
            // Any status other than READ_READING, including READ_WAITING, sends the byte to the
            // side buffer. So during Wait no byte reaches the stream or sets sthReceived.
            if (readStatus != Defs.ReadStaus.READ_READING)
            { 
                // w środowisku pracuje timer, więc używajmy lock
                if (unhandledDataTimer == null)
                { 
                    // Built on first use and never disposed, so later stray bytes reuse the same
                    // timer.
                    unhandledDataTimer = new System.Timers.Timer();
                    unhandledDataTimer.AutoReset = false;
                    // 50 ms of silence ends a burst of stray bytes. For example, bytes 30 ms apart
                    // keep postponing the flush until 50 ms after the last one.
                    unhandledDataTimer.Interval = 50;
                    unhandledDataTimer.Elapsed += new ElapsedEventHandler(FlushTimer);
                }

                // Switching the timer off and on again restarts its interval, so the flush is
                // pushed back rather than firing 50 ms after the first byte.
                unhandledDataTimer.Enabled = false;
                unhandledDataTimer.Enabled = true;
                
                object lck = null;
                bool gotLock = false;
                try
                { 
                    // The timer thread may be flushing the buffer at the same moment. The buffer
                    // is therefore created and appended only under the lock.
                    Monitor.Enter(lck = unhandledDataLock, ref gotLock );
                    if (unhandledData == null)
                        unhandledData = new MemoryStream();
                    unhandledData.WriteByte(data);
                }
                finally
                {
                    if (gotLock)
                        Monitor.Exit(lck);
                }

                // Stray bytes never reach the read stream and never set sthReceived.
                return;
            }
            
            //otrzymujemy w poprawnym trybie, więc w buforze unhandled
            //nie powinno być nic ciekawego
            FlushUnhandledData();

            // Stores the raw nibble-coded byte. Frames are cut out and decoded only after HangOn
            // returns, in Read.
            StreamAdd(data);

            //zmienna ustawiana na true po otrzymaniu paczki z BL
            if (data == EOT_MARKER)
                sthReceived = true;
        }

        
        
        
        /// <summary>
        /// Checks one candidate frame and decodes it into payload bytes, or returns null with a
        /// debug reason. The frame is TO_PC_MARKER, pairs of low/high nibbles, a CRC pair and
        /// EOT_MARKER. The decoded payload starts with a 4-byte id that carries its own CRC.
        /// </summary>
        static byte[] DataReceivedInterpreter(byte[] data)
        {
            string msg = "Otrzymano " + data.Length + " bajtów" + 
                        FormatShortMessage(data, 8);

            Trace.Debug(msg);

            // More than 16 bytes plus the even-length rule means at least 18 bytes, that is 8
            // nibble pairs. That gives 7 payload bytes and a CRC, so the 4-byte id read below
            // always exists.
            if (data.Length <= 16)
            {
                Trace.Debug("Otrzymano paczkę krótszą od nagłówka; zignorowano");
                return null;
            }

            // One marker, an even number of nibbles and one end marker always add up to an even
            // count; an odd count cannot be a whole frame.
            if (data.Length % 2 == 1)
            {
                Trace.Debug("Zła długość danych otrzymanej paczki; zignorowano");
                return null;
            }

            if (data[0] != TO_PC_MARKER)
            {
                Trace.Debug("Brak znacznika TO_PC_MARKER w otrzymanych danych; zignorowano");
                return null;
            }

            if (data[data.Length-1] != EOT_MARKER)
			{
				Trace.Debug("Brak znacznika EOT_MARKER w otrzymanych danych; zignorowano");
				return null;
			}

			// Scans every byte. The EOT_MARKER case at the last index is where decoding happens,
			// so the loop only gets that far if no earlier byte was rejected.
			for (int i=0; i<data.Length; i++)
			{ 
				switch (data[i])
				{ 
                    case TO_PC_MARKER:
						if (i != 0)
						{
							Trace.Debug("Znacznik TO_PC_MARKER w środku paczki otrzymanych danych; zignorowano");
							return null;
						}
						break;

					case EOT_MARKER:
						// The earlier check on the last byte guarantees this case is reached at
						// index data.Length-1.
						if (i != data.Length-1)
						{
							Trace.Debug("Znacznik EOT_MARKER w środku paczki otrzymanych danych; zignorowano");
							return null;
						}

						MemoryStream readedData = new MemoryStream();
						byte tmpByte = 0;
						byte crc = 0;

						// Starts after the start marker and stops before the end marker, taking
						// two nibbles per step.
						for (int j=1; j<data.Length-1; j+=2)
						{ 
							// The first nibble is the low half, the second the high half. For
							// example, 0x07 then 0x0A give 0xA7; the high nibble's upper bits are
							// dropped by the byte cast.
							tmpByte = (byte)((data[j] & 0x0F) | (data[j+1]<<4));
							
							// The pair at j = data.Length-3 is the last one before EOT_MARKER and
							// holds the CRC. Every earlier pair is payload.
							if (j < data.Length-3)
								readedData.WriteByte(tmpByte);
							else
								crc = tmpByte;
						}

						byte[] readedDataArray = readedData.ToArray();
						
						// Running the iButton CRC over four bytes whose last byte is the CRC of
						// the first three gives 0. So a nonzero result means the id is damaged.
						byte crcId = 0;
						for (uint j=0; j<4; j++)
						{
							crcId = crc_ibutton_update(crcId, readedDataArray[j]);
						}

						byte crcValue = 0;
						// Unlike outgoing frames, whose CRC covers the id as well, the reply's
						// trailing CRC covers only the bytes after the 4-byte id.
						for (uint j=4; j<readedDataArray.Length; j++)
						{ 
							crcValue = crc_ibutton_update(crcValue, readedDataArray[j]);
						}
	
						if (crcId != 0)
						{
							Trace.Debug("Zła suma kontrolna id " + crcId + " w otrzymanych danych; zignorowano");
							return null;
						}

						if (crcValue != crc)
						{
							Trace.Debug("Zła suma kontrolna danych " + crcValue + " w otrzymanych danych; zignorowano");
							return null;
						}

						// Returns the id and the payload without the CRC byte. Read then maps the
						// start of this array onto cmd_head_t.
						return readedDataArray;

                    case FROM_PC_MARKER:
						Trace.Debug("Znacznik FROM_PC_MARKER w środku paczki otrzymanych danych; zignorowano");
						return null;

                    case LINK_MARKER:
						Trace.Debug("Znacznik LINK_MARKER w środku paczki otrzymanych danych; zignorowano");
						return null;

					// Any byte that is not a marker must be a single nibble in the range
					// 0x00..0x0F.
					default:
						//nibble - >= 0x10
						if ((data[i]) > 0x0F)
						{ 
							Trace.Debug("Bajt > 0x0F w środku paczki otrzymanych danych; zignorowano");
							return null;
						}
						break;
				}
			}
			Trace.Debug("Błąd podczas interpretacji paczki otrzymanych danych; zignorowano");	
			return null;
		}
		

		
        //adapted from crc_ibutton_update in util/crc16.h
        //
        public static byte crc_ibutton_update(byte crc, byte data)
        {
            // This is the Dallas/Maxim iButton CRC-8 with the reflected polynomial 0x8C,
            // processing the least significant bit first. Example: crc 0x00 with data 0x01 gives
            // 0x5E after the eight shifts.
            crc = (byte)(crc ^ data);

            // Each of the 8 steps shifts one bit out. When that bit is set, the polynomial is
            // XORed in.
            for (byte i = 0; i < 8; ++i)
            {
                if ((crc & 0x01) != 0)
                    crc = (byte)((crc >> 1) ^ 0x8C);
                else
                    crc = (byte)(crc >> 1);
            }

            return crc;
        }


		//
		//adapted from mkCrc
		//
        public static byte GetCrc(byte[] data)
        { 
            // Folds every byte through crc_ibutton_update, starting from 0. An empty array gives
            // 0.
            byte crc = 0;

            foreach (byte d in data)
            {
                crc = crc_ibutton_update(crc, d);
            }

            return crc;
        }


        /// <summary>
        /// marker: i
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void Info(System.UInt16 port)
        { 
            // Sends an info request whose structure is all zeros except the device type. The
            // device's answer must be collected afterwards with Read.
            Trace.Debug("Info; port:" + port);

            //paczka Info
            //
            Defs.cmd_info_t info = new Defs.cmd_info_t();

            unsafe
            {
                // Only the type field carries a value; every address, length, id and version field
                // is sent as 0.
                info.type = (byte)DevType.ralraLor;       //rozpoznanie informacji APP/BL
                info.memory.code.addr = 0;
                info.memory.code.len = 0;
                info.memory.code.type = 0;
                info.memory.ram.addr = 0;
                info.memory.ram.len = 0;
                info.memory.ram.type = 0;
                info.memory.data.addr = 0;
                info.memory.data.len = 0;
                info.memory.data.type = 0;
                info.id = 0;
                info.bl_version = 0;
                info.max_data_len = 0;
            }

			System.IO.MemoryStream cmdData = new MemoryStream();
 
			// The whole marshalled structure is sent, padding included, because the length comes
			// from Marshal.SizeOf.
			cmdData.Write(Command.StructureToByteArray(info), 0, Marshal.SizeOf(info));
			
			CommandToDevice(port, CMD_DEVICE_INFO, cmdData.ToArray());
        }





        /// <summary>
        /// marker: s
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void MemSet(System.UInt16 port, UInt32 addr, byte[] data)
        {
            // Writes data to device memory at addr. The length field is taken from the array, so a
            // null array throws before anything is sent.
            Trace.Debug("MemSet: port:" + port + " addr:" + addr.ToString("X8") + " len:" + data.Length);

            Defs.cmd_mem_set_t memSet = new Defs.cmd_mem_set_t();
            memSet.addr = addr;
            memSet.len = (uint)data.Length;

			System.IO.MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(memSet), 0, Marshal.SizeOf(memSet));
            // The raw bytes follow the marshalled header directly; CommandToDevice then
            // nibble-encodes header and data together.
            cmdData.Write(data, 0, data.Length);

			CommandToDevice(port, CMD_MEM_SET, cmdData.ToArray());
        }



		// wysyłanie komendy czytania pamięci
		// 
        public static void MemGet(System.UInt16 port, UInt32 addr, UInt32 len)
        {
            // Only sends the request. The memory contents come back in a reply that must be
            // collected with Read and the matching command code.
            Trace.Debug("MemGet: port:" + port + " addr:" + addr.ToString("X8") + " len:" + len);

            Defs.cmd_mem_get_t memGet = new Defs.cmd_mem_get_t();
            memGet.addr = addr;
            memGet.len = len;

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(memGet), 0, Marshal.SizeOf(memGet));

			CommandToDevice(port, CMD_MEM_GET, cmdData.ToArray());
        }






        // marker: m
        // to jest bajt w nibblach
        //
        public static void MemMove(System.UInt16 port, UInt32 addr_src,
                                           UInt32 addr_dst, UInt32 len)             
        {
            Trace.Debug("MemMove: port:" + port + 
                        " src:" + addr_src.ToString("X8") + 
                        " dst" + addr_dst.ToString("X8") +
                        " len:" + len);

            // Source, destination and length are sent unchanged; no range or overlap checks are
            // done here.
            Defs.cmd_mem_move_t memMove = new Defs.cmd_mem_move_t();
            memMove.addr_src = addr_src;
            memMove.addr_dst = addr_dst;
            memMove.len = len;

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(memMove), 0, Marshal.SizeOf(memMove));

			CommandToDevice(port, CMD_MEM_MOVE, cmdData.ToArray());
        }


        // marker: c
        // to jest bajt w nibblach
        //
        public static void MemChk(System.UInt16 port, UInt32 addr, UInt32 len)
        {
            Trace.Debug("MemChk: port:" + port + " addr:" + addr.ToString("X8") + " len:" + len);

            Defs.cmd_mem_chk_t memChk = new Defs.cmd_mem_chk_t();
            memChk.addr = addr;
            memChk.len = len;
            // The checksum is sent as 0 in the request.
            memChk.checksum = 0;

            MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(memChk), 0, Marshal.SizeOf(memChk));
            CommandToDevice(port, CMD_MEM_CHK, cmdData.ToArray());
        }








        /// <summary>
        /// marker: e
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void EraseCode(System.UInt16 port, UInt32 addr, UInt32 len)
        {
            Trace.Debug("EraseCode: port:" + port + " addr:" + addr.ToString("X8") + " len:" + len);
          
            // The erase range is passed through unchecked; any limits are up to the device.
            Defs.cmd_erase_code_t eraseCode = new Defs.cmd_erase_code_t();
            eraseCode.addr = addr;
            eraseCode.len = len;
            
			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(eraseCode), 0, Marshal.SizeOf(eraseCode));

			CommandToDevice(port, CMD_ERASE_CODE, cmdData.ToArray());
        }




        /// <summary>
        /// marker: b
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void BroadShoutStart(System.UInt16 port, UInt16 broadshout_length_in_ticks,
                                                   byte cycle_length_in_ticks)
        {
            Trace.Debug("BroadShoutStart: port:" + port + " broadshout_length_in_ticks:" + 
                                                  broadshout_length_in_ticks + 
                        " cycle_length_in_ticks:" +
                                                  cycle_length_in_ticks);

            Defs.cmd_broadshout_start_t broadShout = new Defs.cmd_broadshout_start_t();

            // The cycle length is a byte and the broadshout length a 16-bit value, so callers must
            // keep the values within those ranges.
            broadShout.cycle_length_in_ticks = cycle_length_in_ticks;
            broadShout.broadshout_length_in_ticks = broadshout_length_in_ticks;

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(broadShout), 0, Marshal.SizeOf(broadShout));

			CommandToDevice(port, CMD_BROADSHOUT_START, cmdData.ToArray());
        }





        /// <summary>
        /// marker: v
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        /// <param name="should_be_verbose"></param>
        public static void Verbosity(System.UInt16 port, byte should_be_verbose)
        {
            Trace.Debug("Verbosity: port:" + port + " na:" + should_be_verbose);

            Defs.cmd_verbosity_t verbosity = new Defs.cmd_verbosity_t();
            // The byte is sent as given, so any value other than 0 or 1 reaches the device
            // unchanged.
            verbosity.should_be_verbose = should_be_verbose;

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(verbosity), 0, Marshal.SizeOf(verbosity));

			CommandToDevice(port, CMD_VERBOSITY, cmdData.ToArray());
        }





        /// <summary>
        /// marker: j
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void JmpMain(System.UInt16 port)
        {
            Trace.Debug("JmpMain: port: " + port);

            Defs.cmd_jump_main_t jumpMain = new Defs.cmd_jump_main_t();
            // The structure carries no real data, but the frame still needs a payload after the
            // command byte.
            jumpMain.dummy = 0;

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(jumpMain), 0, Marshal.SizeOf(jumpMain));
            
			CommandToDevice(port, CMD_JUMP_MAIN, cmdData.ToArray());
        }
        
        
        
        
        
        /// <summary>
        /// marker: k
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void BlockBus(System.UInt16 port, int busId, bool block)
        {
            Trace.Debug("BlockBus: port: " + port + " busId:" + busId + " block:" + block);
        
            Defs.cmd_bus_block_t busBlock = new Defs.cmd_bus_block_t();
            // The cast keeps only the low 8 bits, so for example busId 256 is sent as 0.
            busBlock.bus_id = (byte)busId;
            // The flag is encoded as 1 for block and 0 for unblock.
            busBlock.block = (byte)(block ? 1 : 0);

			MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(busBlock), 0, Marshal.SizeOf(busBlock));

			CommandToDevice(port, CMD_BUS_BLOCK, cmdData.ToArray());
        }
        
        
        
        
        /// <summary>
        /// marker: t
        /// to jest bajt w nibblach
        /// </summary>
        /// <param name="port"></param>
        public static void Message(System.UInt16 port, Defs.MessageType type, string message)
        {
            Trace.Debug("Message: port: " + port + " typ: " + type + " komunikat: '" + message + "'");

            Defs.cmd_message_t msg = new Defs.cmd_message_t();
            msg.type = (byte)type;

            // Truncation counts characters, not bytes. With a single-byte code page these are the
            // same count.
            if (message.Length > MAX_MESSAGE_LENGTH)
            {
                message = message.Substring(0, MAX_MESSAGE_LENGTH);
                Trace.Debug("Skrócony tekst komunikatu do: " + message);
            }

            // windows-1250 is a single-byte code page, so tmp has exactly one byte per character
            // and the copy loop below stays inside tmp.
            Encoding enc = Encoding.GetEncoding("windows-1250");
            unsafe
            {
                byte[] tmp = enc.GetBytes(message);
                for (int i = 0; i < message.Length; i++)
                    msg.message[i] = tmp[i];

                // Zero-fills the rest of the buffer so the message is terminated whatever its
                // length.
                for (int i = message.Length; i < MAX_MESSAGE_LENGTH; i++)
                    msg.message[i] = 0;

                // Writes index MAX_MESSAGE_LENGTH, so the fixed message buffer must hold at least
                // MAX_MESSAGE_LENGTH + 1 bytes for the terminator.
                msg.message[MAX_MESSAGE_LENGTH] = 0;
            }

            System.IO.MemoryStream cmdData = new MemoryStream();
            cmdData.Write(Command.StructureToByteArray(msg), 0, Marshal.SizeOf(msg));

            CommandToDevice(port, CMD_MESSAGE, cmdData.ToArray());
        }
        
        
        

        /// <summary>
        /// Ręczne parowanie lub parowanie w trybie ciągłym
        /// 
        /// </summary>
        /// <param name="mac"></param>
        /// <param name="port"></param>
        public static void Link(UInt32 mac, System.UInt16 port)
        {
			// Sends a link frame: LINK_MARKER, the nibble-encoded mac and port, their CRC and
			// EOT_MARKER. Unlike CommandToDevice, it adds no ID_PC and no command byte.
			if (connectionPort == null)
				throw new Exception("connectionPort nie może być NULL");

            Trace.Debug("Link: id:" + mac.ToString("X8") + " port:" + port);

            System.IO.MemoryStream localStream = new System.IO.MemoryStream();
			System.IO.BinaryWriter localWriter = new System.IO.BinaryWriter(localStream);

			System.IO.MemoryStream globalStream = new System.IO.MemoryStream();
			System.IO.BinaryWriter globalWriter = new System.IO.BinaryWriter(globalStream);

			// BinaryWriter writes both values little-endian, so the payload is 4 bytes of mac
			// followed by 2 bytes of port.
			localWriter.Write(mac);		//mac
			localWriter.Write(port);	//port

			byte[] localStreamBuff = localStream.ToArray();

			byte crcValue = 0;
			byte localByte = 0;

			// The marker is written as a raw byte; only the bytes between the markers are split
			// into nibbles.
			globalWriter.Write(LINK_MARKER);

			for (uint i=0; i<localStreamBuff.Length; i++)
			{ 
				//generowanie crc
				crcValue = crc_ibutton_update(crcValue, localStreamBuff[i]);

				//funkcja działa na nibblach
				localByte = (byte)(localStreamBuff[i] & 0x0F);
				globalWriter.Write(localByte);

				localByte = (byte)(localStreamBuff[i] >> 4);
				globalWriter.Write(localByte);
			}

			//wysyłanie crc
			globalWriter.Write((byte)(crcValue & 0x0F));
			globalWriter.Write((byte)(crcValue >> 4));

			globalWriter.Write(EOT_MARKER);

			string msg = "Wysyłanie: " + globalStream.ToArray().Length + " bajtów" +
						  FormatShortMessage(globalStream.ToArray(), 8);
			Trace.Debug(msg);

			// Blocks the calling thread until the port reports that the whole buffer has gone out.
			connectionPort.Send(globalStream);
			connectionPort.WaitForSendComplete();
			Trace.Debug("Wysłano");
        }




		
		/// <summary>
		/// Powoduje bezwzględny restart protokołu
		/// </summary>
		public static void RestartConnection()
		{ 
			// Asks the port to restart its protocol, then polls every 10 ms for up to 1500 tries,
			// about 15 seconds. There is no error if the connection never comes up.
			Trace.Info( String.Format("Restart połączenia ..."));
			connectionPort.ProtocolRestart();

			//czekanie na nawiązanie połączenia
			for (int i=0; i<1500; i++)
			{
				// The sleep comes before the first check, so even an instant reconnect takes at
				// least 10 ms.
				Thread.Sleep(10);
				if (connectionPort.ProtocolIsConnected() == true)
				{ 
					// After the port reports a connection, the method waits one more second before
					// returning.
					Thread.Sleep(1000);
					break;
				}
			}
		}





        
        
        
        
        /// <summary>
        /// Wysyła komendę do urządzenia
        /// 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="cmd"></param>
        /// <param name="cmdData"></param>
        static void CommandToDevice(System.UInt16 port, byte cmd, byte[] cmdData)
        {
            // Shared by every command method. It frames cmdData, sends it, blocks until the send
            // completes, and throws CommandExceptionSendError if the port reported an error
            // meanwhile.
            if (connectionPort == null)
                throw new Exception("connectionPort nie może być NULL");

            Trace.Debug("CommandToDevice: cmd:" + cmd);

            MemoryStream localStream = new MemoryStream();
            BinaryWriter localWriter = new BinaryWriter(localStream);

            MemoryStream globalStream = new MemoryStream();
            BinaryWriter globalWriter = new BinaryWriter(globalStream);

            // The payload is ID_PC (4 bytes, little-endian), port (2), cmd (1), then cmdData. For
            // n bytes of cmdData, the frame has 1 + 2(7+n) + 2 + 1 = 18 + 2n bytes.
            localWriter.Write(ID_PC);
            localWriter.Write(port);
            localWriter.Write(cmd);
            localWriter.Write(cmdData);
            
            // The CRC is computed over this unencoded payload, before any nibble splitting.
            byte[] localStreamBuff  = localStream.ToArray();

            byte crcValue = 0;
            byte localByte = 0;

            // The start marker is the only raw byte before the nibbles; it is not part of the CRC.
            globalWriter.Write(FROM_PC_MARKER);

            // Each byte becomes two bytes in the range 0x00..0x0F, low nibble first. For example,
            // 0xA7 is sent as 0x07, 0x0A, the order DataReceivedInterpreter expects on the way
            // back.
            for (uint i = 0; i < localStreamBuff.Length; i++)
            {
                //generowanie crc
                crcValue = crc_ibutton_update(crcValue, localStreamBuff[i]);

                //funkcja działa na nibblach
                localByte = (byte)(localStreamBuff[i] & 0x0F);
                globalWriter.Write(localByte);

                localByte = (byte)(localStreamBuff[i] >> 4);
                globalWriter.Write(localByte);
            }
            
            //wysyłanie crc
            globalWriter.Write((byte)(crcValue & 0x0F));
            // The CRC follows the payload nibbles in the same low-then-high order, so the receiver
            // can treat it as the last nibble pair.
            globalWriter.Write((byte)(crcValue >> 4));

            // EOT_MARKER ends the frame. The port's own buffering does not mark the end of a
            // command.
            globalWriter.Write(EOT_MARKER);

            string msg = "Wysyłanie: " + globalStream.ToArray().Length + " bajtów" +
                         FormatShortMessage(globalStream.ToArray(), 8);
            Trace.Debug(msg);

            // The whole MemoryStream is handed to the port. WaitForSendComplete then blocks until
            // the port reports it sent.
            connectionPort.Send(globalStream);
            connectionPort.WaitForSendComplete();
            Trace.Debug("Wysłano");

            // The error flag is checked only after the send has finished. It is cleared before
            // throwing, so the next command starts clean.
            if (isSendError)
            { 
                isSendError = false;
                throw new Defs.CommandExceptionSendError(errorMessage);
            }
        }

        
        
        
        /// <summary>
        /// konwersja struktury do tablicy bajtów
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>wynik operacji</returns>
        public static byte[] StructureToByteArray(object obj)
        {
            // Marshal.SizeOf gives the unmanaged size, including any padding set by the
            // structure's layout attributes.
            int len = Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            // The structure is marshalled through a temporary block of unmanaged memory so
            // Marshal.Copy can read it out into a managed array.
            IntPtr ptr = Marshal.AllocHGlobal(len);

            Marshal.StructureToPtr(obj, ptr, true);

            Marshal.Copy(ptr, arr, 0, len);

            // The block is freed only after the copy into arr has finished.
            Marshal.FreeHGlobal(ptr);

            return arr;
        }





        /// <summary>
        /// konwersja tablicy bajtów do struktury
        /// 
        /// </summary>
        /// <param name="bytearray"></param>
        /// <param name="obj"></param>
        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            // The size comes from obj's type, so bytearray must hold at least that many bytes.
            // Extra trailing bytes are ignored.
            int len = Marshal.SizeOf(obj);

            IntPtr ptr = Marshal.AllocHGlobal(len);

            // Copies exactly len bytes, so a shorter array makes Marshal.Copy throw.
            Marshal.Copy(bytearray, 0, ptr, len);

            // A new boxed structure replaces obj; the original object is not filled in place.
            obj = Marshal.PtrToStructure(ptr, obj.GetType());

            Marshal.FreeHGlobal(ptr);
        }




        
        
        
        /// <summary>
        /// maksymalny czas oczekiwania na przesłanie 
        /// danych z panelu -> koniunktora
        /// </summary>
        static void HangOn(int timeout)
        {
            // Blocks the caller while bytes arrive on the port's thread. It checks the stop
            // condition every 100 ms, so an early stop can come up to 100 ms after the frame ends.
            Stopwatch timer = new Stopwatch();
            timer.Start();

            // wyliczamy czas oczekiwania łączny
            int channelTimeout = 0;
            // Only a Read adds the port's AdditionalTimeout; Wait uses the given timeout alone.
            if (readStatus == Defs.ReadStaus.READ_READING)
            {
                channelTimeout = connectionPort.AdditionalTimeout;
            }

            // Wait and Read set a non-idle status before calling HangOn. Reaching here idle means
            // it was called out of order.
            if (readStatus == Defs.ReadStaus.READ_IDLE)
            {
                timer.Stop();
                throw new Exception("Wiszę, a nie powinienem");
            }

            Trace.Debug("Hanging time == " + timeout + " + " + channelTimeout + " [ms]");

            // Clears any end marker seen before the wait started, so only bytes stored from now on
            // can end it early.
            sthReceived = false;

            // oczekiwanie
            while( timer.ElapsedMilliseconds < (timeout + channelTimeout) )
            {
                // Sleeps before polling, so a timeout of 100 ms or less still costs one full 100
                // ms sleep.
                Thread.Sleep(100);

                // w trybie oczekiwania na otrzymanie danych 
                // (efekt polecenia Wait) zawisamy albo do chwili timeout-u
                // albo do chwili odebrania czegokolwiek (w tym pakietu danych)
                if (timeoutMode == eTimeoutMode.WaitUntilReceived)
                { 
                    // polling
                    if (sthReceived)
                        break;
                }
            }

            // Returning to READ_IDLE at the end sends later bytes to the side buffer and allows
            // the next Wait or Read.
            sthReceived = false;
            timer.Stop();
            Trace.Debug("readStatus = ReadStaus.READ_IDLE (HangOn)");
            readStatus = Defs.ReadStaus.READ_IDLE;
        }




		/// <summary>
		/// Metoda służąca do sytuacji, gdy nie wiemy, czy oczekujemy na coś,
		/// czy nie. Wcześniej umieszczaliśmy sobie "noone", co działało. Teraz
		/// powinno się zastąpić ciągiem: "Wait + oczekiwanie + Read mówi nam,
		/// że dane przestały nadchodzić".
		/// 
		/// WNIOSKI: Funkcja Wait daje identyczne działanie jak noone, przy czym
		/// nie trzeba już implementować noone w każdej pochodnej klasie ConnectionPort.
		/// 
		/// </summary>
		/// <param name="timeout"></param>
        public static void Wait(int timeout)
        {

            // Waits out a period in which any bytes that arrive go to the side buffer and are
            // discarded; nothing is returned. It throws if another Wait or Read is running.
            if (readStatus == Defs.ReadStaus.READ_WAITING)
                throw new Exception("Już czekam");

            if (readStatus == Defs.ReadStaus.READ_READING)
                throw new Exception("Już czytam");

            //czekanie na nadejście pakietu z BL
            Trace.Debug("readStatus = ReadStaus.READ_WAITING");
            // Incoming bytes are not stored during this status, so sthReceived stays false and
            // HangOn runs until the timeout.
            readStatus = Defs.ReadStaus.READ_WAITING;
            HangOn(timeout);
        }
        




        /// <summary>
        /// Odczytywanie pakietów danych z bufora w oparciu o listę poleceń.
        /// 
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="cmds"></param>
        /// <returns></returns>
        public static List<byte[]> Read(int timeout, Defs.Cmds cmds)
        {
            // Convenience overload that drops the parsed headers.
            List<Defs.cmd_head_t> tmp;
            return Read(timeout, cmds, out tmp);
        }
        






        /// <summary>
        /// Odczytywanie pakietów danych z bufora w oparciu o listę poleceń.
        /// 
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="cmds"></param>
        /// <returns></returns>
        public static List<byte[]> Read(int timeout, Defs.Cmds cmds, 
                                        out List<Defs.cmd_head_t> cmdhead)
        {
            // The headers list lines up index by index with the returned payload list.
            cmdhead = new List<Defs.cmd_head_t>();
            cmdhead.Clear();

            if (readStatus == Defs.ReadStaus.READ_WAITING)
                throw new Exception("Już czekam");

            if (readStatus == Defs.ReadStaus.READ_READING)
                throw new Exception("Już czytam");

            // Clears the bytes from the previous Read before switching status, so a new reply is
            // never mixed with an old one.
            StreamReset();

            Trace.Debug("readStatus = ReadStaus.READ_READING");
            readStatus = Defs.ReadStaus.READ_READING;
            // Returns when the timeout passes, or in WaitUntilReceived mode after the first
            // EOT_MARKER. The status is then idle again, so parsing below works on a stable
            // stream.
            HangOn(timeout);

            // odczyt
            stream.Position = 0;
            
            List<byte[]> retList = new List<byte[]>();
            byte[] commandDataBuff = null;
            List<byte> packetList = new List<byte>();
            bool markerFound = false;
            
            // Walks the stored bytes once. Several frames can be found, and every valid one for
            // the requested command is kept.
            for (int i=0; i<stream.Length; i++)
            {
                byte readedByte = (byte)stream.ReadByte();

                // A start marker throws away anything collected so far. Noise before a frame, or a
                // frame cut off by a new start, is dropped this way.
                if (readedByte == TO_PC_MARKER)
                {
                    markerFound = true;
                    packetList.Clear();
                }                    

                packetList.Add(readedByte);

                // An end marker seen before any start marker is ignored here; its bytes are
                // cleared by the next start marker.
                if (readedByte == EOT_MARKER)
                {
                    if (markerFound)
                    { 
                        markerFound = false;
                        // Returns null for any frame that fails the shape, marker, nibble or CRC
                        // checks; such frames are skipped.
                        commandDataBuff = DataReceivedInterpreter(packetList.ToArray());

                        if (commandDataBuff != null)
                        {
                            // Pinning keeps the array from moving while PtrToStructure reads the
                            // header from its start. The handle is freed right after.
                            GCHandle commandStructPinner = GCHandle.Alloc(commandDataBuff, GCHandleType.Pinned);
                            Defs.cmd_head_t commandStructHead = (Defs.cmd_head_t)Marshal.PtrToStructure(commandStructPinner.AddrOfPinnedObject(),
                                                                                        typeof(Defs.cmd_head_t));
                            commandStructPinner.Free();
                            
                            // odczytujemy dane z komendy jeżeli komenda oczekiwanana
                            if (commandStructHead.cmd != (byte)cmds)
                            {
                               // Frames carrying a different command code are skipped, not
                               // returned; only one command code is accepted per call.
                               Trace.Debug("Nieoczekiwana komenda; zignorowano");
                            }
                            else
                            {
                                // sprawdzamy długość paczki
                                if (commandDataBuff.Length <= Marshal.SizeOf(commandStructHead))
                                {
                                    Trace.Debug("Niepoprawna długość otrzymanej paczki dla danej komendy; zignorowano");
                                }
                                else
                                {
                                    // wyciągamy dane z paczki
                                    byte[] returnedDataBuff = new byte[commandDataBuff.Length - Marshal.SizeOf(commandStructHead)];
                                    // Copies only the bytes after the header. For example, with a
                                    // 10-byte header and a 14-byte decoded array, 4 bytes are
                                    // returned.
                                    for (int j = Marshal.SizeOf(commandStructHead); j < commandDataBuff.Length; j++)
                                    {
                                        returnedDataBuff[j - Marshal.SizeOf(commandStructHead)] = commandDataBuff[j]; 
                                    }

                                    // Added together with the payload so both output lists keep
                                    // the same indexes.
                                    cmdhead.Add(commandStructHead);
                                    retList.Add(returnedDataBuff); 
                                }
                            }
                        }
                    }
                }
            }

            // An empty result always throws. The exception type tells apart "bytes came but none
            // formed a valid matching frame" from "nothing came at all".
            if (retList.Count == 0)
            {
                if (stream.Length > 0)
                    throw new Defs.CommandExceptionReceiveDataError("Brak poprawnych danych wśród otrzymanych " +
                                                                     stream.Length + " bajtów");
                else
                    throw new Defs.CommandExceptionReceiveDataEmpty("Brak otrzymanych danych");
            }
            
            return retList;
        }

		
		/// <summary>
		/// Wraps the single device in an array and uses the array overload.
		/// </summary>
		public static void SetFastMode(bool fastMode, Device device)
		{
			Command.SetFastMode(fastMode, new Device[]{ device } );
		}
		
		/// <summary>
		/// Acts only on the first mainboard in the array. Devices before it that are not mainboards
		/// are skipped, and devices after it are not looked at.
		/// </summary>
		public static void SetFastMode(bool fastMode, Device[] devices)
		{
			foreach (Device d in devices)
			{
				if (d.about.type == DevType.mainboard)
				{
					// Switches modes only for a mainboard connected straight to the PC whose
					// bootloader version is 5 or higher.
					if (d.about.ID_of_parent == Command.ID_PC && d.about.version_BL >= 5)
					{
						// When enabling, bus 1 is blocked first and then the port is set to fast
						// mode. When disabling, the port leaves fast mode first and then bus 1 is
						// unblocked.
						if (fastMode)
						{
							// w fast mode używamy busId==1
							d.actions.BlockBus(1, true);
							Command.GetPort().FastMode = true;
							Trace.Debug("FastMode: ON");
						}
						else
						{
							// w normal mode używamy busId==0; przywracamy ten tryb;
							Command.GetPort().FastMode = false;
							d.actions.BlockBus(1, false);
							Trace.Debug("FastMode: OFF");
						}
					}
					
					// Returns after the first mainboard even when the parent or version check
					// failed, so the port's FastMode is then left as it was.
					return;
				}
			}

			// brak płyty głównej - ustawiamy tryb tylko na porcie
			Command.GetPort().FastMode = fastMode;
		}
	}
}
