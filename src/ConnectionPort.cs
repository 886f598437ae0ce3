using System;
using System.Collections.Generic;

using System.IO.Ports;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace RalraLor
{
    /// <summary>
    /// Baza do realizacji protokołów komunikacyjnych
    /// </summary>
    abstract class ConnectionPort
    {
        /// <summary>
        /// Wyjątek z portu komunikacyjnego
        /// </summary>
        public class ConnectionPortException : Exception
        {
            public ConnectionPortException()
                : base()
            {

            }

            public ConnectionPortException(string message)
                : base(message)
            {

            }
        }

        /// <summary>
        /// Rozmiar ramki do PC. ProgramStream zostaje podzielony na ramki, w których dane rozpoznawalne są za pomocą błędu CRC
        /// </summary>
        private int itsFrameSizeToPC;

        /// <summary>
        /// Rozmiar ramki z PC
        /// </summary>
        private int itsFrameSizeFromPC;

        /// <summary>
        /// Czy port jest otwarty ?
        /// </summary>
        private volatile bool isOpen;

        /// <summary>
        /// Dodatkowy procent czekania na odebranie
        /// </summary>
        private int additionalTimeout;
        
        /// <summary>
        /// Obłożone kolejki odbieranych bajtów
        /// </summary>
        private Queue<byte[]> queue;

        /// <summary>
        /// Wątek odbierający dane
        /// </summary>
        private BackgroundWorker backgroundWorker_receiver;

        /// <summary>
        /// Wątek sprawdzający połączenie
        /// </summary>
        private BackgroundWorker backgroundWorker_connectionChecker;


        /// <summary>
        /// Obsługa zdarzenia udanego wysłania danych
        /// </summary>
        /// <param name="source">Nadawca</param>
        public delegate void SendCompleteEventHandler(object source);
        public event SendCompleteEventHandler SendCompleteEvent;
        public SendCompleteEventHandler SendCompleteEventHandler_current;

        /// <summary>
        /// Obsługa zdarzenia nieudanego wysłania danych
        /// </summary>
        /// <param name="source">Nadawca</param>
        public delegate void SendErrorEventHandler(object source, string errorMessage);
        public event SendErrorEventHandler SendErrorEvent;
        public SendErrorEventHandler SendErrorEventHandler_current;

        /// <summary>
        /// Obsługa zdarzenia udanego odebrania bajtów
        /// </summary>
        /// <param name="source">Nadawca</param>
        /// <param name="data">Odebrane bajty</param>
        public delegate void ReceiveByteEventHandler(object source, byte[] data);
        public event ReceiveByteEventHandler ReceiveBytesEvent;
        public ReceiveByteEventHandler ReceiveByteEventHandler_current;

        /// <summary>
        /// Obsługa zdarzenia zmiany statusu połączenia
        /// </summary>
        /// <param name="source">Nadawca</param>
        /// <param name="isConnected">Nowy status połączenia</param>
        public delegate void ConnectionStatusChangeEventHandler(object source, bool isConnected);
        public event ConnectionStatusChangeEventHandler ConnectionStatusChangeEvent;
        public ConnectionStatusChangeEventHandler ConnectionStatusChangeEventHandler_current;

        /// <summary>
        /// Obsługa zdarzenia udanego wysłania danych
        /// </summary>
        private ManualResetEvent sendEventComplete;

        /// <summary>
        /// Obsługa zdarzenia odebrania nowych danych
        /// </summary>
        private ManualResetEvent newDataEvent;

        /// <summary>
        /// Timer zgrubny od wysłania ostatnich danych
        /// </summary>
        private Stopwatch lastSendTimer;

        public abstract void ProtocolSend(Stream data);
        public abstract byte[] ProtocolReceive();
        public abstract bool ProtocolIsConnected();
        public abstract void ProtocolClose();
        public abstract void ProtocolInit();
        public abstract void ProtocolRestart();

        public int FrameSizeToPC
        {
            get { return itsFrameSizeToPC; }
            protected set { itsFrameSizeToPC = value; }
        }
        public int FrameSizeFromPC
        {
            get { return itsFrameSizeFromPC; }
            protected set { itsFrameSizeFromPC = value; }
        }
        public bool IsOpen 
        {
            get { return isOpen; }
        }
        public int AdditionalTimeout
        {
            get { return additionalTimeout; }
            protected set { additionalTimeout = value; }
        }
        public virtual bool RequiresClient 
        {
            get { return false; }
        }
        public bool FastMode { get; set; }
        public long LastSendTime
        {
            get
            {
                if (lastSendTimer != null)
                {
                    return lastSendTimer.ElapsedMilliseconds;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Both workers are only wired here and started by Init; the connection checker reports
        /// progress so the status event is raised through the BackgroundWorker progress mechanism,
        /// not from inside the polling loop.
        /// </summary>
        public ConnectionPort()
        {
            isOpen = false;
            FastMode = false;
            AdditionalTimeout = 0;
            backgroundWorker_receiver = new BackgroundWorker();
            backgroundWorker_receiver.DoWork += new DoWorkEventHandler(receiver_DoWork);

            backgroundWorker_connectionChecker = new BackgroundWorker();
            backgroundWorker_connectionChecker.DoWork += new DoWorkEventHandler(connectionChecker_DoWork);
            backgroundWorker_connectionChecker.ProgressChanged += new ProgressChangedEventHandler(connectionChecker_ProgressChanged);
            backgroundWorker_connectionChecker.WorkerReportsProgress = true;

            lastSendTimer = new Stopwatch();
            lastSendTimer.Reset();
            sendEventComplete = new ManualResetEvent(false);
            newDataEvent = new ManualResetEvent(false);
            queue = new Queue<byte[]>(100);
        }

        /// <summary>
        /// The finalizer routes through Close, which returns at once when the port was never opened
        /// or is already closed. An error of Close must not leave the finalizer thread.
        /// </summary>
        ~ConnectionPort()
        {
            try
            {
                Close();
            }
            catch (ConnectionPortException)
            {
            }
        }

        /// <summary>
        /// Ustawia obsługę zdarzenia udanego wysłania danych
        /// </summary>
        /// <param name="handler">Handler, kolejno wywoływane funkcje gdzie pierwsza pasuje do argumentów (source)</param>
        public void SendCompleteEventAdd(SendCompleteEventHandler handler)
        {
            if (SendCompleteEventHandler_current != null)
            {
                this.SendCompleteEvent -= SendCompleteEventHandler_current;
            }
            SendCompleteEventHandler_current = handler;
            this.SendCompleteEvent += handler;
        }

        /// <summary>
        /// Ustawia obsługę zdarzenia nieudanego wysłania danych
        /// </summary>
        /// <param name="handler">Handler, kolejno wywoływane funkcje gdzie pierwsza pasuje do argumentów (source, arg)</param>
        public void SendErrorEventAdd(SendErrorEventHandler handler)
        {
            if (SendErrorEventHandler_current != null)
            {
                this.SendErrorEvent -= SendErrorEventHandler_current;
            }
            SendErrorEventHandler_current = handler;
            this.SendErrorEvent += handler;
        }

        /// <summary>
        /// Ustawia obsługę zdarzenia udanego odebrania bajtów
        /// </summary>
        /// <param name="handler">Handler, kolejno wywoływane funkcje gdzie pierwsza pasuje do argumentów</param>
        public void ReceiveByteEventAdd(ReceiveByteEventHandler handler)
        {
            if (ReceiveByteEventHandler_current != null)
            {
                this.ReceiveBytesEvent -= ReceiveByteEventHandler_current;
            }
            ReceiveByteEventHandler_current = handler;
            this.ReceiveBytesEvent += handler;
        }

        /// <summary>
        /// Ustawia obsługę zdarzenia zmiany statusu połączenia
        /// </summary>
        /// <param name="handler">Handler, kolejno wywoływane funkcje gdzie pierwsza pasuje do argumentów</param>
        public void ConnectionStatusChangeEventAdd(ConnectionStatusChangeEventHandler handler)
        {
            if (ConnectionStatusChangeEventHandler_current != null)
            {
                this.ConnectionStatusChangeEvent -= ConnectionStatusChangeEventHandler_current;
            }
            ConnectionStatusChangeEventHandler_current = handler;
            this.ConnectionStatusChangeEvent += handler;
        }

        /// <summary>
        /// Runs until IsOpen turns false. A null or empty result is dropped; exceptions are traced
        /// only while the port is still open, so errors caused by closing stay silent. The 20 ms
        /// sleep runs only after a receive that did not throw.
        /// </summary>
        void receiver_DoWork(object sender, DoWorkEventArgs e)
        {
            while (IsOpen)
            {
                try
                {
                    byte[] bytes = ProtocolReceive();
                    
                    if (bytes != null && bytes.Length > 0)
                    {
                        BytesReceived(bytes);
                    }
                    Thread.Sleep(20);
                }
                catch (Exception eea)
                {
                    if (IsOpen)
                    {
                        Trace.Error(eea.Message);
                    }
                }
            }
        }

        protected void BytesReceived(byte[] bytes)
        {
            if (ReceiveBytesEvent != null)
            {
                ReceiveBytesEvent(this, bytes);
            }
        }

        /// <summary>
        /// Polls ProtocolIsConnected every 100 ms and reports only transitions. The first report
        /// comes when the link first reads as connected, because the stored state starts as false.
        /// </summary>
        void connectionChecker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool connected_old = false;

            while (isOpen)
            {
                if (connected_old != ProtocolIsConnected())
                {
                    // Flipping the stored state is enough, since it differs from the current
                    // reading.
                    connected_old = !connected_old;
                    backgroundWorker_connectionChecker.ReportProgress(0, connected_old);
                }

                Thread.Sleep(100);
            }
        }

        void connectionChecker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            bool isConnected = (bool)e.UserState;

            if (ConnectionStatusChangeEvent != null)
            {
                ConnectionStatusChangeEvent(this, isConnected);
            }

            // Starting the timer on connect makes LastSendTime count from the connection, even
            // before anything has been sent.
            if (isConnected)
            {
                lastSendTimer.Start();
            }
        }

        /// <summary>
        /// Rzucenie wyjątku inicjalizacji portu
        /// </summary>
        /// <param name="errorMessage">Treść wyjątku</param>
        protected void ThrowInitError(string errorMessage)
        {
            throw new ConnectionPortException(errorMessage);
        }

        /// <summary>
        /// Rzucenie wyjątku wysyłania danych
        /// </summary>
        /// <param name="errorMessage">Treść wyjątku</param>
        protected void ThrowSendError(string errorMessage)
        {
            throw new ConnectionPortException(errorMessage);
        }

        /// <summary>
        /// Rzucenie wyjątku otrzymania danych
        /// </summary>
        /// <param name="errorMessage">Treść wyjątku</param>
        protected void ThrowReceiveError(string errorMessage)
        {
            throw new ConnectionPortException(errorMessage);
        }

        /// <summary>
        /// Wysyła dane do PC.
        /// </summary>
        /// <param name="data">Strumień danych do wysłania</param>
        public void Send(System.IO.Stream data)
        {
            if (!isOpen)
            {
                throw new ConnectionPortException("Zamknięty port");
            }

            if (data == null)
            {
                throw new ConnectionPortException("Null data stream");
            }

            sendEventComplete.Reset();
            // The timer restarts from zero once the send finishes, so LastSendTime measures the
            // time since the last send ended. A send that throws sets the event too.
            lastSendTimer.Reset();
            data.Position = 0;
            try
            {
                ProtocolSend(data); 
            }
            finally
            {
                sendEventComplete.Set();
                lastSendTimer.Start();
            }
        }

        /// <summary>
        /// Blocks with no timeout until Send sets the event, also when the send threw.
        /// </summary>
        public void WaitForSendComplete()
        {
            sendEventComplete.WaitOne();
        }

        /// <summary>
        /// Null input is ignored. The shared queue is not locked here.
        /// </summary>
        protected void Enqueue(byte[] bytes)
        {
            if (bytes != null)
            {
                queue.Enqueue(bytes);
                newDataEvent.Set();
            }
        }

        /// <summary>
        /// Inicjacja protokołu
        /// </summary>
        public void Init()
        {
            try
            {
                // The workers of an earlier opening may still be ending after Close; starting
                // again now would leave the port open with a worker not started.
                if (backgroundWorker_receiver.IsBusy || backgroundWorker_connectionChecker.IsBusy)
                    ThrowInitError("Poprzednie połączenie jest jeszcze zamykane. Spróbuj ponownie za chwilę.");
                // Command gets the port before ProtocolInit; the workers start only after isOpen
                // is true, because both loops exit as soon as it is false.
                Command.SetPort(this);
                ProtocolInit();
                this.isOpen = true;
                backgroundWorker_receiver.RunWorkerAsync();
                backgroundWorker_connectionChecker.RunWorkerAsync();
            }
            catch (Exception eea)
            {
                // Every failure, including a ConnectionPortException from ProtocolInit, is
                // rewrapped with the port name. isOpen stays false when ProtocolInit throws.
                throw new ConnectionPortException("Błąd inicjalizacji portu " + ToString() + ": " + eea.Message);
            }
        }

        /// <summary>
        /// Zamknięcie protokołu
        /// </summary>
        public void Close()
        {
            if (!isOpen)
            {
                return;
            }
            try
            {
                // isOpen becomes false only after ProtocolClose succeeds. The worker loops see the
                // change on their next pass and stop.
                ProtocolClose();
                Command.SetPort(null);
                this.isOpen = false;
            }
            catch (Exception eea)
            {
                throw new ConnectionPortException("Błąd zamykania portu " + ToString() + ": " + eea.Message);
            }
        }

        /// <summary>
        /// Zwraca nazwę portu.
        /// </summary>
        /// <returns>Nazwa portu</returns>
        public override string ToString()
        {
            return "Port komunikacyjny";
        }
    }

}
