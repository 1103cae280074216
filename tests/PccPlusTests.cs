/*
 * Tests the PCC+ print service: single requests served over a loopback socket, printer group
 * ordering, failover and XML round trip, template file and path names, and the RpmsString piece
 * splitters. Send pairs a listener and a client on the loopback interface. It hands the accepted
 * socket to MainWindow.Serve and returns both the listing line Serve gives and everything written
 * back to the client.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;
using GalvoZa.PccPlus.Core;
using GalvoZa.PccPlus.Service;
using GalvoZa.PccPlus.UI;
using Xunit;

namespace GalvoZa.Tests
{
	public class PccPlusTests
	{
		// One request over a real loopback connection through MainWindow.Serve; gives the listing line.
		private static string Send(string request, out string reply)
		{
			// Port 0 lets the system choose a free port, read back from LocalEndpoint.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			using (TcpClient client = new TcpClient())
			using (MainWindow window = new MainWindow())
			{
				client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
				PccPlusConnection connection = new PccPlusConnection(listener.AcceptTcpClient());
				// Only one connection is needed, so the listener stops once it is accepted.
				listener.Stop();
				// The request is written with a trailing newline before Serve reads it.
				byte[] bytes = Encoding.ASCII.GetBytes(request + "\n");
				client.GetStream().Write(bytes, 0, bytes.Length);
				string line = window.Serve(connection);
				// ReadToEnd returns only after the serving side closes the connection.
				reply = new StreamReader(client.GetStream()).ReadToEnd();
				return line;
			}
		}

		private static PrinterGroup Group(params string[] names)
		{
			// Every test group has label Clinic and id 7, which the XML test checks after the
			// round trip.
			PrinterGroup group = new PrinterGroup("Clinic", "7");
			foreach (string name in names)
				group.AddPrinter(new Printer(name));
			return group;
		}

		private static string Names(PrinterGroup group)
		{
			// Gives the printer names in current priority order, comma-joined.
			return string.Join(",", group.Printers().Cast<Printer>().Select(p => p.Name()));
		}

		[Fact]
		public void FileRequestSendsTheFileText()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "line one\nline two\n");
			string reply;
			// The listing line is the request, an arrow and the result code, 0 on success.
			Assert.Equal("FILE^" + path + " -> 0", Send("FILE^" + path, out reply));
			Assert.Equal("line one\nline two\n", reply);
			File.Delete(path);
		}

		[Fact]
		public void MissingFileGivesServiceExceptionMinus8()
		{
			string path = Path.Combine(Path.GetTempPath(), "pcc_missing_file.txt");
			string reply;
			string line = Send("FILE^" + path, out reply);
			Assert.EndsWith(" (-8)", line);
			// The text after the arrow must mention the missing path, and no file text is sent.
			Assert.Contains(path, line.Substring(("FILE^" + path + " -> ").Length));
			Assert.Equal("", reply);
		}

		[Fact]
		public void NoOpGivesZero()
		{
			string reply;
			Assert.Equal("NOOP -> 0", Send("NOOP", out reply));
		}

		[Fact]
		public void UnknownRequestGivesMinus1()
		{
			string reply;
			Assert.Equal("HELLO -> -1", Send("HELLO", out reply));
		}

		[Fact]
		public void PriorityMovesAPrinterOnePlace()
		{
			PrinterGroup group = Group("a", "b", "c");
			// Increase moves c from index 2 to 1; decrease then moves a from index 0 to 1, giving
			// c,a,b.
			group.IncreasePriority((Printer)group.Printers()[2]);
			Assert.Equal("a,c,b", Names(group));
			group.DecreasePriority((Printer)group.Printers()[0]);
			Assert.Equal("c,a,b", Names(group));
			// At the ends of the list a printer keeps its place.
			group.IncreasePriority((Printer)group.Printers()[0]);
			group.DecreasePriority((Printer)group.Printers()[2]);
			Assert.Equal("c,a,b", Names(group));
		}

		[Fact]
		public void FailoverGivesTheNextPrinterThenNull()
		{
			PrinterGroup group = Group("a", "b");
			// Null asks for the first printer, a printer asks for the one after it, and after the
			// last there is none.
			Printer first = group.GetAvailablePrinter(null);
			Assert.Equal("a", first.Name());
			Printer second = group.GetAvailablePrinter(first);
			Assert.Equal("b", second.Name());
			Assert.Null(group.GetAvailablePrinter(second));
		}

		[Fact]
		public void GroupSurvivesXmlRoundTrip()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PrinterGroup));
			StringWriter writer = new StringWriter();
			serializer.Serialize(writer, Group("a", "b"));
			// Deserializing the written text must restore label, id and printers.
			PrinterGroup back = (PrinterGroup)serializer.Deserialize(new StringReader(writer.ToString()));
			Assert.Equal("Clinic", back.Label());
			Assert.Equal("7", back.GroupId());
			Assert.Equal("a,b", Names(back));
		}

		[Fact]
		public void TemplateFileNames()
		{
			PccPlusTemplate template = new PccPlusTemplate(new PccPlusInstallation("pcc"));
			// A name with an extension is used as it is; a bare name gets _template.doc, and a
			// header name gets _header.txt.
			template.Name("letter.rtf");
			Assert.Equal("letter.rtf", template.TemplateFileName());
			template.Name("report");
			Assert.Equal("report_template.doc", template.TemplateFileName());
			template.HeaderName("report");
			Assert.Equal("report_header.txt", template.HeaderFileName());
		}

		[Fact]
		public void TemplatePathsLieBelowTheInstallation()
		{
			PccPlusTemplate template = new PccPlusTemplate(new PccPlusInstallation("pcc"));
			template.Name("report");
			// The file name is joined to the Templates folder with a backslash, while the folder
			// itself uses the platform separator.
			Assert.Equal(Path.Combine("pcc", "Templates") + @"\report_template.doc", template.TemplatePath());
			Assert.Equal(Path.Combine("pcc", "Resources"), template.ResourcePath());
		}

		[Fact]
		public void RpmsStringSplitsTrimmedPieces()
		{
			// Each splitter trims surrounding whitespace, here including the CR LF, before
			// splitting, and keeps empty pieces.
			Assert.Equal(new[] { "FILE", "/a", "b" }, RpmsString.CarrotPeices(" FILE^/a^b \r\n"));
			Assert.Equal(new[] { "a", "", "b" }, RpmsString.SemiColonPeices("a;;b"));
			Assert.Equal(new[] { "a", "b" }, RpmsString.PercentPeices("a%b"));
			Assert.Equal(new[] { "C:", "x" }, RpmsString.BackslashPeices(@"C:\x"));
			Assert.Equal(new[] { "a", "b" }, RpmsString.TildaPeices("a~b"));
			Assert.Equal(new[] { "a", "b" }, RpmsString.PipePeices("a|b"));
			// Whitespace alone gives one empty piece.
			Assert.Equal(new[] { "" }, RpmsString.CarrotPeices("   "));
		}
	}
}
