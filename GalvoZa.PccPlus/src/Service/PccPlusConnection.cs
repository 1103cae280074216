/*
 * Wraps an accepted client with a reader and writer over its stream: one line per request,
 * responses written unchanged.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace GalvoZa.PccPlus.Service
{
	public class PccPlusConnection
	{
		private TcpClient m_client;
		private StreamReader m_reader;
		private StreamWriter m_writer;

		public PccPlusConnection(TcpClient aClient)
		{
			m_client = aClient;
			m_reader = new StreamReader(aClient.GetStream());
			m_writer = new StreamWriter(aClient.GetStream());
		}

		public string ReadRequest()
		{
			return m_reader.ReadLine();
		}

		public void SendResponse(string aString)
		{
			// Flush sends the buffered text at once; nothing adds a newline.
			m_writer.Write(aString);
			m_writer.Flush();
		}

		public void Close()
		{
			m_client.Close();
		}
	}
}
