/*
 * Runs a loopback TCP print service behind a window that logs one line per connection. OnLoad
 * opens the listener and starts a background thread, and Listen accepts clients one at a time and
 * passes each to Serve. Serve reads one request line, picks a handler by its first piece and
 * returns the text to log. The text reaches the list box through BeginInvoke, since the listening
 * thread must not touch controls.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GalvoZa.PccPlus.Core;
using GalvoZa.PccPlus.Service;

namespace GalvoZa.PccPlus.UI
{
	public class MainWindow : Form
	{
		private PccPlusInstallation m_installation;
		private TcpListener m_listener;
		private ListBox m_requestList;

		public MainWindow()
		{
			Text = "PCC+ Print Service";
			Width = 600;
			m_requestList = new ListBox();
			m_requestList.Dock = DockStyle.Fill;
			Controls.Add(m_requestList);
			m_installation = new PccPlusInstallation(AppDomain.CurrentDomain.BaseDirectory);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string port = ConfigurationManager.AppSettings["Port"];
			// The port comes from the Port app setting, else 9100; a non-numeric setting makes
			// int.Parse throw here.
			m_listener = new TcpListener(IPAddress.Loopback, (port == null) ? 9100 : int.Parse(port));
			m_listener.Start();
			Thread listenThread = new Thread(new ThreadStart(Listen));
			listenThread.IsBackground = true;
			listenThread.Start();
		}

		private void Listen()
		{
			while (true)
			{
				string line;
				PccPlusConnection connection = new PccPlusConnection(m_listener.AcceptTcpClient());
				try
				{
					line = Serve(connection);
				}
				catch (Exception error)
				{
					line = error.Message;
				}
				// Any exception thrown by Serve becomes the logged line instead, so one failing
				// client does not end the loop.
				BeginInvoke(new MethodInvoker(delegate { m_requestList.Items.Add(line); }));
			}
		}

		public string Serve(PccPlusConnection aConnection)
		{
			try
			{
				// Null from a closed stream is treated as an empty request.
				string request = (aConnection.ReadRequest() ?? "").Trim();
				string[] pieces = RpmsString.CarrotPeices(request);
				ServiceRequest serviceRequest;
				if (pieces[0] == "FILE")
					serviceRequest = (pieces.Length > 1) ? new FileSendRequest(m_installation, pieces[1]) : new FileSendRequest(m_installation);
				else if (pieces[0] == "NOOP")
					serviceRequest = new NoOpServiceRequest(m_installation);
				else
					serviceRequest = new ServiceRequest(m_installation);

				try
				{
					return request + " -> " + serviceRequest.Process(aConnection);
				}
				catch (PccPlusPrintServiceException error)
				{
					return request + " -> " + error.Message + " (" + error.Code() + ")";
				}
			}
			finally
			{
				aConnection.Close();
			}
		}
	}
}
