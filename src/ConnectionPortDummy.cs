/*
 * Simulates a connection port with no hardware behind it. Initialization requires MaxLength to be
 * at least 1. Sending rejects streams longer than MaxLength and otherwise drains the stream one
 * byte every 25 ms. Receiving always yields an empty array, and the port always reports itself as
 * connected.
 */
using System.IO;
using System.Threading;


namespace RalraLor
{
    class ConnectionPortDummy : ConnectionPort
    {

        private int maxLength;
        public int MaxLength
        {
            get
            {
                return this.maxLength;
            }
            set
            {
                this.maxLength = value;
            }
        }


        public ConnectionPortDummy()
        {
            // MaxLength starts at 0, so ProtocolInit reports an init error until a caller sets it
            // to 1 or more.
            this.MaxLength = 0;
        }

        public override string ToString()
        {
            return "Dummy Port";
        }

        public override void ProtocolInit()
        {
            if (MaxLength < 1)
            {
                this.ThrowInitError("Błąd inicjalizacji - maksymalna długość danych nie może być mniejsza od 1");
            }
        }

        public override void ProtocolSend(Stream data)
        {

            // The check uses the full stream length, not the bytes left after the current
            // position; with MaxLength 64, a 65-byte stream is reported as a send error.
            if (data.Length > maxLength)
            {
                this.ThrowSendError("Za dużo danych!");
            }

            // odbierz dane (25ms/B)
            for (int i = 0; i < data.Length; i++)
            {
                // Pacing is 25 ms per byte, so a 100-byte stream takes about 2.5 s before the
                // method returns.
                Thread.Sleep(25);
                data.ReadByte();
            }
        }

        public override byte[] ProtocolReceive()
        {
            // Always an empty array, so callers never receive any data from this port.
            return new byte[0] { };
        }

        public override bool ProtocolIsConnected()
        {
            return true;
        }

        public override void ProtocolClose()
        {
        }

        public override void ProtocolRestart()
        {
        }
    }
}
