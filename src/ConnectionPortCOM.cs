using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace RalraLor
{
    /// <summary>
    /// Port szeregowy COM
    /// </summary>
    class ConnectionPortCOM : ConnectionPort
    {
        #region Constants

          /// <summary>
          /// Minimum gap per byte in byte-by-byte mode, in microseconds, converted to Stopwatch
          /// ticks. Example: at a frequency of 10,000,000 Hz, 600 * 10,000,000 / 1,000,000 = 6000
          /// ticks.
          /// </summary>
          const long bytesSpeed_us = 600;
          long bytesWaitTicks = bytesSpeed_us * Stopwatch.Frequency / 1000000L;

        #endregion

        #region Variables

        /// <summary>
        /// Prędkość transmisji bod/s
        /// </summary>
        private int baudRate;

        /// <summary>
        /// Nazwa portu COM
        /// </summary>
        private string comName;

        /// <summary>
        /// Pod-obiekt serial-port, który wykonuje transmisję
        /// </summary>
        private SerialPort port;

        /// <summary>
        /// Oczekujące na odebranie dane z portu COM
        /// </summary>
        private Queue<byte> queue_rxed_from_COM;

        /// <summary>
        /// Zdarzenie informujące o odebraniu danych
        /// </summary>
        private ManualResetEvent newDataEvent;

        #endregion

        /// <summary>
        /// Prędkość transmisji bod/s
        /// </summary>
        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        /// <summary>
        /// Nazwa portu COM
        /// </summary>
        public string ComName
        {
            get { return comName; }
            set { comName = value; }
        }

        /// <summary>
        /// Realizacja portu COM
        /// </summary>
        public ConnectionPortCOM()
        {
            this.BaudRate = 0;
            this.ComName = "COM";
            this.AdditionalTimeout = 100;
            this.FrameSizeFromPC = 1024 * 16;
            this.FrameSizeToPC = 1024 * 16;
            this.queue_rxed_from_COM = new Queue<byte>(1024 * 16);
            this.newDataEvent = new ManualResetEvent(false);
            
            port = new SerialPort();
        }

        /// <summary>
        /// Informacje o porcie
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Port szeregowy";
        }

        /// <summary>
        /// Wymaga obecności klienta
        /// </summary>
        public override bool RequiresClient
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Inicjalizacja portu COM
        /// </summary>
        public override void ProtocolInit()
        {
            if (baudRate < 1)
            {
                ThrowInitError("Prędkość transmisji nie może być mniejsza od 1");
            }

            // ReadTimeout is set to 500 and then overwritten with -1, so reads block without a
            // timeout; the value of 500 never takes effect.
            port.PortName = ComName;
            port.BaudRate = BaudRate;
            port.Parity = Parity.None;
            port.DataBits = 8;
            port.StopBits = StopBits.One;
            port.ReadTimeout = 500;
            port.WriteTimeout = 500;
            // The handler is attached on every ProtocolInit call, so calling Init more than once
            // on the same object adds duplicate handlers.
            port.DataReceived += new SerialDataReceivedEventHandler(ByteRxedHandler);
            port.ReadBufferSize = 32768;
            // A threshold of 1 raises DataReceived for every arriving byte.
            port.ReceivedBytesThreshold = 1;
            port.ReadTimeout = -1;

            try
            {
                port.Open();
                Trace.Info("Otwarto port " + ComName);
            }
            catch
            {
                ThrowInitError("Nie można otworzyć portu " + ComName);
            }
        }

        /// <summary>
        /// Wykonuje wysyłanie danych
        /// </summary>
        /// <param name="data">Dane do wysłania w strumieniu</param>
        public override void ProtocolSend(Stream data)
        {
            
            // Only MemoryStream is accepted, because the bytes are taken with ToArray.
            if (data is MemoryStream)
            {

                // Dane do wysłania
                byte[] Bytes = ((MemoryStream)data).ToArray();

                // Czekanie na opróżnienie bufora wysyłanego
                while (port.BytesToWrite > 0);

                // Timer wykonywany na początku, bo szybciej na nim milisekunde skaczą niż funkcja którą robiłem wcześniej DateTime.Now
               Stopwatch sw = new Stopwatch();
               // The 5 ms busy wait after the output buffer drains adds a pause before each send.
               sw.Start();

                // Czekanie przez minimum 5 milisekund
                while (sw.ElapsedMilliseconds < 5) ;

                //POCZĄTEK METODY WYSYŁANIA

                #region Bufforowe wysyłanie blokami - hyba najszybsze

                    if(FastMode)
                    {
                        // Integer division rounds down to whole 1024-byte blocks. Example: 2500
                        // bytes gives 2048 bytes in two blocks, with a rest of 452.
                        int whole_n = Bytes.Length / 1024 * 1024;
                        int rest = Bytes.Length - whole_n;
            

                        for (int i = 0; i < whole_n; i += 1024)
                        {
                            port.Write(Bytes, i, 1024);
                        }
                        if (rest > 0)
                        {
                            port.Write(Bytes, whole_n, rest);
                        }
                    }
                
                #endregion
                
                #region Bajt po bajcie hyba mega wolne :P

                else
                {

                    // Wysyłanie bajt po bajcie
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Wysłanie pojedyńczego bajtu
                        port.Write(Bytes, i, 1);

                        // Each byte waits both until the driver buffer is empty and until at least
                        // bytesWaitTicks have passed since the write.
                        sw.Reset();
                        sw.Start();
                        while (port.BytesToWrite != 0);
                        while (sw.ElapsedTicks < bytesWaitTicks);
                    }

                    // Zatrzymanie licznika czasu wykonywania
                    sw.Stop();

                    return;
                }

                #endregion

                //KONIEC
            }
            else
            {
                ThrowSendError("Niedozwolony typ strumienia danych. Dozwolony typ: MemoryStream");
            }
        }

        public override byte[] ProtocolReceive()
        {
            // Waits at most 1 s. On timeout it returns an empty array rather than null, which the
            // receiver loop skips.
            newDataEvent.WaitOne(1000);
            newDataEvent.Reset();
            byte[] bytes = null;

            try
            {
                // Locks the same queue as ByteRxedHandler, so the copy and the clear are done as
                // one step against incoming bytes.
                lock (queue_rxed_from_COM)
                {
                    bytes = queue_rxed_from_COM.ToArray();
                    queue_rxed_from_COM.Clear();
                }
            }
            catch (Exception ea)
            {
                Trace.Error("Błąd ProtocolReceive: " + ea);
            }

            return bytes;
        }

        /// <summary>
        /// Odbiera bajty z portu COM
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ByteRxedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived runs on a port thread and can still fire while the port is closing, so
            // a closed port is skipped.
            if (port == null || !port.IsOpen)
                return;

            while (port.BytesToRead > 0)
            {
                byte temp = (byte)port.ReadByte();
                lock(queue_rxed_from_COM)
                    queue_rxed_from_COM.Enqueue(temp);
            }
            
            
            newDataEvent.Set();
        }

        /// <summary>
        /// Czy port jest otwarty
        /// </summary>
        /// <returns></returns>
        public override bool ProtocolIsConnected()
        {
            return port.IsOpen;
        }

        /// <summary>
        /// Zamyka połączenie
        /// </summary>
        public override void ProtocolClose()
        {
            // Setting the event releases a ProtocolReceive call that is waiting, so the receiver
            // loop can see the closed state.
            newDataEvent.Set();
            port.Close();
        }

        public override void ProtocolRestart()
        {
        }

    }
}
