// Stand-in for the BMXNet broker client, written from its callers: it signs in to the RPMS stand-in
// (stubs/RpmsServer) over TCP and carries each RPC (name, parameter, context) there and its reply
// back as text. Each message is a length-prefixed string (BinaryWriter); a reply is a success flag
// and its text.
using System;
using System.IO;
using System.Net.Sockets;

namespace GalvoZa.BMXNet
{
    public class BMXNetException : Exception
    {
        public BMXNetException(string message) : base(message)
        {
        }
    }

    public class BMXNetConnectInfo
    {
        public const string SignOnRpc = "XUS AV CODE";

        private TcpClient _client;
        private BinaryReader _reader;
        private BinaryWriter _writer;
        private bool _connected;

        public bool Connected
        {
            get { return _connected; }
        }

        /// <summary>
        /// Connects to the server and signs in; a refused sign-in or no connection throws
        /// BMXNetException.
        /// </summary>
        public void Connect(string server, int port, string accessCode, string verifyCode)
        {
            try
            {
                _client = new TcpClient(server, port);
                _reader = new BinaryReader(_client.GetStream());
                _writer = new BinaryWriter(_client.GetStream());
            }
            catch (Exception ex)
            {
                throw new BMXNetException("Unable to connect to " + server + ":" + port + ". " + ex.Message);
            }
            TransmitRPC(SignOnRpc, accessCode + ";" + verifyCode, "");
            _connected = true;
        }

        /// <summary>
        /// Sends one RPC and returns the server's reply; an error answer throws BMXNetException.
        /// </summary>
        public string TransmitRPC(string rpc, string parameter, string context)
        {
            bool ok;
            string reply;
            lock (this)
            {
                try
                {
                    _writer.Write(rpc);
                    _writer.Write(parameter ?? "");
                    _writer.Write(context ?? "");
                    _writer.Flush();
                    ok = _reader.ReadBoolean();
                    reply = _reader.ReadString();
                }
                catch (Exception ex)
                {
                    _connected = false;
                    throw new BMXNetException("Connection to the server lost. " + ex.Message);
                }
            }
            if (!ok)
                throw new BMXNetException(reply);
            return reply;
        }
    }
}
