/*
 * Runs a TCP server on IP and Port that accepts one client at a time and opens it lazily:
 * ProtocolInit does nothing, and the listener is started and a client accepted inside
 * ProtocolReceive, which the base class's receiver worker calls in a loop. The connectionNeed flag
 * is the state all members share. It starts true and is cleared only after a client is accepted. A
 * failed read or write sets it again, and so does ProtocolRestart. ProtocolIsConnected reports its
 * inverse to the base class's connection checker. Sends write the whole MemoryStream
 * asynchronously and block until OnWriteComplete signals, and ProtocolClose frees the client and
 * listener before each new listening round.
 */
using System;
using System.Linq;

using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Diagnostics;



namespace RalraLor
{
    /// <summary>
    /// Port GPRS
    /// </summary>
    class ConnectionPortGPRS : ConnectionPort
    {
        /// <summary>
        /// Adres IP
        /// </summary>
        private IPAddress ip;

        /// <summary>
        /// Numer portu TCP
        /// </summary>
        private int port;

        /// <summary>
        /// Klient TCP
        /// </summary>
        private TcpClient client;

        /// <summary>
        /// Strumień od klienta
        /// </summary>
        private NetworkStream clientStream;

        /// <summary>
        /// Czy potrzebne jest ponowne nawiązanie połączenia
        /// </summary>
        private bool connectionNeed;

        /// <summary>
        /// Callback do wykrywania udanej wysyłki danych
        /// </summary>
        AsyncCallback callbackWrite;

        /// <summary>
        /// Nasłuchiwacz TCP
        /// </summary>
        private TcpListener listener;

        /// <summary>
        /// Zdarzenie obsługujące sygnał udanej wysyłki
        /// </summary>
        private ManualResetEvent sendEventComplete;

        /// <summary>
        /// Adres IP
        /// </summary>
        public IPAddress IP
        {
            get { return ip; }
            set { ip = value; }
        }

        /// <summary>
        /// Numer portu TCP
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Realizacja protokołu TCP
        /// </summary>
        public ConnectionPortGPRS()
            : base()
        {
            // IPAddress.Any serves as the unset value: ProtocolReceive refuses to listen while IP
            // still holds it, so IP and Port have to be set before the port is used.
            this.IP = IPAddress.Any;
            this.port = 0;
            // Starting as true means no client exists yet, so a Send before the first accept
            // throws "Brak połączenia z klientem."
            this.connectionNeed = true;
            this.AdditionalTimeout = 500;
            this.FrameSizeFromPC = 528;
            this.FrameSizeToPC = 528;
            // The delegate is created once and reused for every BeginWrite.
            this.callbackWrite = new AsyncCallback(OnWriteComplete);
            this.sendEventComplete = new ManualResetEvent(false);
        }

        /// <summary>
        /// Informacje o porcie
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "TCP/IP";
        }

        /// <summary>
        /// Inicjacja portu TCP
        /// </summary>
        public override void ProtocolInit()
        {  }

        /// <summary>
        /// Kończy operację wysłania pakietu danych
        /// </summary>
        /// <param name="ar">Obiekt asynchroniczny</param>
        private void OnWriteComplete(IAsyncResult ar)
        {
            try
            {
                // The stream is passed as the state object to BeginWrite. On failure the link is
                // marked for a new connection before the event is set, so ProtocolSend throws.
                NetworkStream networkStream = (NetworkStream)ar.AsyncState;

                // Zakończ operację wysyłania
                networkStream.EndWrite(ar);

                // Success leaves connectionNeed unchanged, so ProtocolSend breaks out of its loop
                // after the wait.
                sendEventComplete.Set();
            }
            catch
            {
                Trace.Error("Nastąpiło nagłe zerwanie połączenia z klientem!");
                reconnectionNeed();
                sendEventComplete.Set();
            }

        }

        /// <summary>
        /// Oznacza potrzebę ponownego nasłuchiwania i nawiązania połączenia
        /// </summary>
        private void reconnectionNeed()
        {
            // Only raises the flag; the client is dropped and a new listener started on the next
            // pass of ProtocolReceive on the receiver worker.
            connectionNeed = true;
        }

        /// <summary>
        /// Wykonuje wysyłanie danych
        /// </summary>
        /// <param name="data">Dane do wysłania w strumieniu</param>
        public override void ProtocolSend(Stream data)
        {
            // A failed write leaves connectionNeed set, so the next pass normally throws; if the
            // port was closed meanwhile, the loop ends and the method returns without an error.
            while (IsOpen)
            {
                if (connectionNeed)
                {
                    ThrowSendError("Brak połączenia z klientem.");
                }

                if (data is MemoryStream)
                {
                    try
                    {
                        sendEventComplete.Reset();
                        // ToArray copies the MemoryStream's whole content, so the write covers the
                        // full stream whatever its Position.
                        clientStream.BeginWrite(((MemoryStream)data).ToArray(), 0, (int)data.Length, callbackWrite, clientStream);
                        // Waits with no timeout for OnWriteComplete, which sets the event also when
                        // the write failed; the next pass then throws.
                        sendEventComplete.WaitOne();
                        if (!connectionNeed)
                            break;
                    }
                    catch (Exception eea)
                    {
                        // An exception from BeginWrite marks the link as lost; continue goes back
                        // to the top, where the flag makes the call throw.
                        reconnectionNeed();
                        Trace.Error(eea.Message);
                        continue;
                    }
                }
                else
                {
                    // Only a MemoryStream is accepted, because its content is taken with ToArray.
                    ThrowSendError("Niedozwolony typ strumienia danych.");
                }
            }
        }

        /// <summary>
        /// Odbiera dane od klienta
        /// </summary>
        /// <returns>Odebrane bajty lub null, gdy port został zamknięty</returns>
        public override byte[] ProtocolReceive()
        {
            // Each call either returns the bytes that are available now, which can be an empty
            // array, or null once the port is closed.
            while (IsOpen)
            {
                // Reconnection loop: the old client and listener are released, a listener is
                // started, and the call blocks until a client connects.
                while (connectionNeed)
                {
                    ProtocolClose();
                    try
                    {
                        #region Nasluchiwanie

                        // This matches while IP still holds the default set in the constructor.
                        if (IP == IPAddress.Any)
                        {
                            ThrowInitError("Niepoprawny adres IP");
                        }

                        int N = 150;        //150*100 = 15 sekund

                        for (int i = 0; i < N; i++)
                        {
                            try
                            {
                                Trace.Debug("Uruchamianie serwera... ");
                                listener = new TcpListener(IP, port);
                                listener.Start();
                                Trace.Info("Serwer uruchomiony (" + IP.ToString() + ":" + port + ")");
                                break;
                            }
                            catch (Exception ea)
                            {
                                // After the last failed try (i = 149) the exception message is
                                // thrown as an init error instead of being logged.
                                if (i < N - 1)
                                {
                                    Trace.Debug(ea.Message);
                                    Thread.Sleep(100);

                                }
                                else
                                {
                                    ThrowInitError(ea.Message);
                                }
                            }
                        }

                        Trace.Info("Oczekiwanie na połączenie... ");

                        // Polling Pending every 10 ms instead of calling a blocking
                        // AcceptTcpClient lets Close end the wait, because the loop throws once
                        // IsOpen is false.
                        while (true)
                        {
                            if (IsOpen)
                            {

                                if (listener.Pending())
                                {
                                    client = listener.AcceptTcpClient();
                                    Trace.Info(string.Format("Połączenie z klientem TCP/IP: {0}", ((IPEndPoint)client.Client.RemoteEndPoint).Address));

                                    clientStream = client.GetStream();
                                    // Reads below run only while DataAvailable is true, so this
                                    // short timeout only bounds a read that finds no byte after
                                    // all.
                                    clientStream.ReadTimeout = 1;
                                    // ProtocolIsConnected reports this, so within about 100 ms the
                                    // base checker raises the connected status event, and
                                    // ProtocolSend can now write.
                                    connectionNeed = false;
                                    break;
                                }
                                else
                                {
                                    Thread.Sleep(10);
                                }

                            }
                            else
                            {
                                ThrowInitError("Port zamknięty w trakcie oczekiwania na połączenie");
                            }
                        }

                        #endregion
                    }
                    catch (ConnectionPortException epe)
                    {
                        // Init errors leave the method: an unset IP, a failed start, or a port
                        // closed during the wait. Other exceptions are only logged, and the while
                        // loop tries to listen again.
                        throw epe;
                    }
                    catch (Exception ex)
                    {
                        Trace.Warning(ex.Message);
                    }
                }

                try
                {
                    // Once connected, a call reads only what has already arrived; with nothing
                    // available it returns an empty array at once, and the base worker sleeps 20
                    // ms before asking again.
                    if (clientStream.CanRead)
                    {
                        int _byte = 0;
                        MemoryStream ms = new MemoryStream(1024);

                        while (clientStream.DataAvailable)
                        {
                            _byte = clientStream.ReadByte();
                            if (_byte > -1)
                            {
                                ms.WriteByte((byte)_byte);
                            }
                            else
                            {
                                // ReadByte returns -1 at the end of the stream, which ends this
                                // read with the bytes gathered so far.
                                Trace.Debug("Zakończono odbierać strumeń, L = " + ms.Length);
                                break;
                            }
                        }
                        return ms.ToArray();
                    }
                    else
                    {
                        // A stream that cannot be read marks the link as lost, and the outer loop
                        // reconnects within the same call.
                        reconnectionNeed();
                        Trace.Error("Błąd odczytu strumienia danych od klienta");
                    }
                }
                catch (Exception eer)
                {
                    reconnectionNeed();
                    Trace.Error(eer.Message);
                    continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Czy jest połączenie z TCP
        /// </summary>
        /// <returns></returns>
        public override bool ProtocolIsConnected()
        {
            // The link counts as connected from the accept until the next failed read or write or
            // a restart; the socket itself is not polled.
            return !connectionNeed;
        }

        /// <summary>
        /// Zamknij połączenie z klientem
        /// </summary>
        public override void ProtocolClose()
        {
            // Errors are only logged, so ProtocolReceive can call this before every listening
            // round even when nothing is open yet.
            try
            {

                if (client != null)
                {
                    client.Close();
                }
                if (listener != null)
                {
                    listener.Stop();
                }

                client = null;
                listener = null;
            }
            catch (Exception eer)
            {
                Trace.Error("Błąd podczas zamykania połączenia: " + eer.Message);
            }
        }


        public override void ProtocolRestart()
        {
            // Only sets the flag; the receiver worker's next ProtocolReceive pass drops the client
            // and listens again.
            reconnectionNeed();
        }
    }
}
