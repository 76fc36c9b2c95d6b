// Stand-in for NDde's DdeClient: the PLC's DDE server ("FaconSvr") is a device that cannot be had
// here, so the server's registers are held in memory, one table per service and topic, shared by
// every client of that server (as the PLC's are). Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace NDde.Client
{
    public class DdeDisconnectedEventArgs : EventArgs
    {
    }

    public class DdeClient
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Servers = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> _registers;

        public DdeClient(string service, string topic)
        {
            lock (Servers)
            {
                if (!Servers.TryGetValue(service + "|" + topic, out _registers))
                    Servers.Add(service + "|" + topic, _registers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            }
        }

        public bool IsConnected { get; private set; }

        public event EventHandler<DdeDisconnectedEventArgs> Disconnected;

        public void Connect()
        {
            IsConnected = true;
        }

        public void Disconnect()
        {
            EnsureConnected();
            IsConnected = false;
            Disconnected?.Invoke(this, new DdeDisconnectedEventArgs());
        }

        /// <summary>
        /// Reads a register as text; a register never written reads "0".
        /// </summary>
        public string Request(string item, int timeout)
        {
            EnsureConnected();
            lock (_registers)
            {
                return _registers.TryGetValue(item, out var value) ? value : "0";
            }
        }

        public void Poke(string item, string data, int timeout)
        {
            EnsureConnected();
            lock (_registers)
            {
                _registers[item] = data;
            }
        }

        /// <summary>
        /// Writes the NUL-terminated ASCII text in data; returns 0 on success, as DDE results do.
        /// </summary>
        public int TryPoke(string item, byte[] data, int format, int timeout)
        {
            if (!IsConnected) return 1;
            Poke(item, Encoding.ASCII.GetString(data).TrimEnd('\0'), timeout);
            return 0;
        }

        private void EnsureConnected()
        {
            if (!IsConnected) throw new InvalidOperationException("The client is not connected.");
        }
    }
}
