/*
 * Provides the shared helper that gives each test its own signed-in RPC session on a fresh
 * loopback server, and tests that session: RPC calls, table read and save, a refused sign-in, and
 * the local configuration file. Rpms.NewSession starts a server on a data file, connects with the
 * fixed access and verify codes, and wraps the connection in an RpcSession. The other test classes
 * build their sessions through it.
 */
using System;
using System.Data;
using System.IO;
using GalvoZa.BMXNet;
using GalvoZa.WellChildModule.Utilities;
using Xunit;

// The tests create Windows Forms controls; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalvoZa.Tests
{
    public static class Rpms
    {
        /// <summary>
        /// These are the codes the server accepts for sign-in; the window test types them into its
        /// connection dialog.
        /// </summary>
        public const string Access = "WCM1234";
        public const string Verify = "CHILD1234!";
        /// <summary>
        /// The data file is looked for beside the test assembly.
        /// </summary>
        public static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RpmsData.xml");

        /// <summary>
        /// A session signed in to a new stand-in server on a free loopback port, so that no test
        /// sees another's changes. Without a data file, the one shipped with the server.
        /// </summary>
        public static RpcSession NewSession(string aDataFile = null)
        {
            RpmsServer.RpmsServer server = new RpmsServer.RpmsServer(aDataFile ?? DataFile);
            BMXNetConnectInfo info = new BMXNetConnectInfo();
            // Start(0) returns the port that Connect then signs in to.
            info.Connect("127.0.0.1", server.Start(0), Access, Verify);
            RpcSession session = new RpcSession();
            session.AuthenticatedConnectionInfo(info);
            return session;
        }
    }

    public class RpmsTests
    {
        [Fact]
        public void TransmitRpcReturnsTheReplyAndAnUnknownRpcFails()
        {
            RpcSession session = Rpms.NewSession();
            // The reply is the patient's fields joined by pipes.
            Assert.StartsWith("101|DOE,JANE|F|", session.TransmitRPC("VEN WCM FIND PATIENT", "12345", "VEN RPC"));
            // An unknown RPC throws, and the session keeps the server's error text in RpcResult.
            Assert.Throws<BMXNetException>(() => session.TransmitRPC("VEN NO SUCH RPC", "", "VEN RPC"));
            Assert.Contains("doesn't exist", session.RpcResult);
        }

        [Fact]
        public void TableIsReadChangedSavedAndReadBackChanged()
        {
            RpcSession session = Rpms.NewSession();
            DataTable table = session.TableFromRPC("VEN KB GET TABLE", "KB.PERIODIC_EXAMS", "VEN RPC");
            Assert.Equal("KB.PERIODIC_EXAMS", table.TableName);
            // After a table read, RpcResult holds the table name, IEN and 3, which matches the row
            // count checked below.
            Assert.Equal("KB.PERIODIC_EXAMS^IEN^3", session.RpcResult);
            table.Rows[1]["EXAM"] = "Hemoglobin and lead";
            session.SaveChanges(table);
            // After SaveChanges the table reports no pending changes.
            Assert.Null(table.GetChanges());
            DataTable reread = session.TableFromRPC("VEN KB GET TABLE", "KB.PERIODIC_EXAMS", "VEN RPC");
            Assert.Equal("Hemoglobin and lead", reread.Rows[1]["EXAM"]);
            Assert.Equal(3, reread.Rows.Count);
            // A table that is not in the knowledge base reads as null.
            Assert.Null(session.TableFromRPC("VEN KB GET TABLE", "USERS", "VEN RPC"));
        }

        [Fact]
        public void WrongCodesAreRefused()
        {
            int port = new RpmsServer.RpmsServer(Rpms.DataFile).Start(0);
            BMXNetConnectInfo info = new BMXNetConnectInfo();
            // A wrong verify code throws with the server's refusal text and leaves the info
            // unconnected.
            BMXNetException refusal = Assert.Throws<BMXNetException>(() => info.Connect("127.0.0.1", port, Rpms.Access, "WRONG"));
            Assert.Contains("ACCESS CODE/VERIFY CODE", refusal.Message);
            Assert.False(info.Connected);
        }

        [Fact]
        public void ConfigurationIsWrittenAndReadBackAndAMissingFileIsEmpty()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            LocalConfiguration config = new LocalConfiguration();
            // Reading a missing file leaves the configuration empty, so Get returns its default.
            config.Read(path);
            Assert.Equal("none", config.Get("Server", "none"));
            config.Put("Server", "localhost");
            // A bool is stored as text, so true reads back as True.
            config.Put("AutoOpen", true);
            // Write saves to the path given to Read.
            config.Write();
            LocalConfiguration reread = new LocalConfiguration();
            reread.Read(path);
            Assert.Equal("localhost", reread.Get("Server", ""));
            Assert.Equal("True", reread.Get("AutoOpen", ""));
            File.Delete(path);
        }
    }
}
