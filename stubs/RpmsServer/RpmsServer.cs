// Stand-in for the RPMS server: a console program that answers the well-child RPCs sent through the
// BMXNet stand-in (stubs/BMXNet), on 127.0.0.1 only. It loads RpmsData.xml kept beside it (users with
// their access and verify codes, patients, visits, ASQ cutoffs and results, the knowledge-base
// tables), keeps changes in memory and computes each answer from that data. An RPC it does not know,
// or one it cannot answer, gets an error answer.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalvoZa.BMXNet;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.RpmsServer
{
    public class RpmsServer
    {
        private static readonly int[] AsqMonths = { 2, 4, 6, 8, 9, 10, 12, 14, 16, 18, 20, 22, 24, 27, 30, 33, 36, 42, 48, 54, 60 };
        private static readonly string[] Areas = { "COMMUNICATION", "GROSS MOTOR", "PROBLEM SOLVING", "FINE MOTOR", "SOCIAL" };
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private const string TxPrefix = "ASQ TX ";
        private const string KbPrefix = "KB.";

        private DataSet _data = new DataSet();
        private TcpListener _listener;
        private int _lastIen = 9000;

        public RpmsServer(string aDataFile)
        {
            _data.ReadXml(aDataFile);
        }

        /// <summary>
        /// RpmsServer.exe PORT [DATA FILE]
        /// </summary>
        static void Main(string[] args)
        {
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RpmsData.xml");
            RpmsServer server = new RpmsServer(dataFile);
            Console.WriteLine("RPMS stand-in listening on 127.0.0.1:" + server.Start(Int32.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on the loopback port given (0: any free one) and returns it.
        /// </summary>
        public int Start(int aPort)
        {
            _listener = new TcpListener(IPAddress.Loopback, aPort);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop() ends the listening.
            }
        }

        private void Serve(TcpClient aClient)
        {
            using (aClient)
            {
                BinaryReader reader = new BinaryReader(aClient.GetStream());
                BinaryWriter writer = new BinaryWriter(aClient.GetStream());
                string user = null;
                try
                {
                    while (true)
                    {
                        string rpc = reader.ReadString();
                        string parameter = reader.ReadString();
                        // The context sent with each RPC is read and discarded, so the stub
                        // answers any RPC it knows under any context, even an empty one. The RPMS
                        // broker instead refuses an RPC that is not registered in the context
                        // option the client has set.
                        reader.ReadString();
                        bool ok = true;
                        string reply;
                        try
                        {
                            lock (_data)
                            {
                                if (rpc == BMXNetConnectInfo.SignOnRpc)
                                    reply = user = SignOn(parameter);
                                else if (user == null)
                                    throw new InvalidOperationException("Not signed in.");
                                else
                                    reply = Answer(rpc, parameter);
                            }
                        }
                        catch (Exception ex)
                        {
                            ok = false;
                            reply = ex.Message;
                        }
                        writer.Write(ok);
                        writer.Write(reply);
                        writer.Flush();
                        if (user == null)
                            return;
                    }
                }
                catch (IOException)
                {
                    // The client closed the connection.
                }
            }
        }

        private string SignOn(string aParameter)
        {
            string[] codes = (aParameter + ";").Split(';');
            DataRow user = Find("USERS", "ACCESS", codes[0], "VERIFY", codes[1]);
            if (user == null)
                throw new InvalidOperationException("Not a valid ACCESS CODE/VERIFY CODE pair.");
            return Text(user, "NAME");
        }

        private string Answer(string rpc, string parameter)
        {
            string[] pieces = (parameter + "|").Split('|');
            switch (rpc)
            {
                case "VEN WCM FIND PATIENT":
                    DataRow patient = Find("PATIENTS", "CHART", parameter.Trim());
                    if (patient == null)
                        return "";
                    return String.Join("|", new string[] { Text(patient, "IEN"), Text(patient, "NAME"), Text(patient, "SEX"), Date(patient["DOB"], 0), Text(patient, "MOM"), Text(patient, "GESTATIONAL_AGE") });
                case "VEN WCM GET VISITS":
                    DataView visits = new DataView(_data.Tables["VISITS"], "PATIENT = '" + Quote(parameter) + "'", "DATE DESC", DataViewRowState.CurrentRows);
                    return RpcSession.TableToText(visits.ToTable("VISITS", false, "IEN", "CLINIC", "DATE"), "");
                case "VEN WCM TEST VISIT":
                    return TestVisit(parameter.Split(';')[0].Trim());
                case "VEN ASQ GET DATA":
                    return AsqData(Patient(pieces[0]), pieces[1]);
                case "VEN ASQ START TX":
                    return StartTx(Patient(pieces[0]), pieces[1]);
                case "VEN ASQ FLUSH":
                    return Flush(parameter);
                case "VEN ASQ GET INTERVENTION FORM":
                    int month = AsqMonth(CorrectedDob(Patient(parameter), ""));
                    return month == 0 ? "" : month + " Month Intervention Form.pdf";
                case "VEN KB GET TABLE":
                    if (!parameter.StartsWith(KbPrefix) || !_data.Tables.Contains(parameter))
                        throw new InvalidOperationException("The knowledge base has no table " + parameter + ".");
                    return RpcSession.TableToText(_data.Tables[parameter], "");
                case RpcSession.SaveTableRpc:
                    return SaveTable(RpcSession.TableFromText(parameter));
                default:
                    throw new InvalidOperationException("Remote procedure '" + rpc + "' doesn't exist on the server.");
            }
        }

        private DataRow Find(string aTable, params string[] columnsAndValues)
        {
            string filter = "1 = 1";
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                filter += " AND [" + columnsAndValues[i] + "] = '" + Quote(columnsAndValues[i + 1]) + "'";
            DataRow[] rows = _data.Tables[aTable].Select(filter);
            return rows.Length == 0 ? null : rows[rows.Length - 1];
        }

        private static string Quote(object aValue)
        {
            return aValue.ToString().Replace("'", "''");
        }

        private static string Text(DataRow aRow, string aColumn)
        {
            return aRow[aColumn].ToString();
        }

        private DataRow Patient(string anIen)
        {
            DataRow patient = Find("PATIENTS", "IEN", anIen.Trim());
            if (patient == null)
                throw new InvalidOperationException("No patient " + anIen + ".");
            return patient;
        }

        /// <summary>
        /// The birth date moved on by the weeks born before 37 weeks of gestation (given, or else the
        /// patient's own).
        /// </summary>
        private static DateTime CorrectedDob(DataRow aPatient, string aGestationalAge)
        {
            int weeks;
            if (!Int32.TryParse(aGestationalAge, out weeks) || weeks == 0)
                Int32.TryParse(Text(aPatient, "GESTATIONAL_AGE"), out weeks);
            DateTime dob = DateTime.ParseExact(Text(aPatient, "DOB"), "yyyy-MM-dd", Invariant);
            return weeks > 0 && weeks < 37 ? dob.AddDays(7 * (40 - weeks)) : dob;
        }

        /// <summary>
        /// The questionnaire (in months) for a child of that corrected age, 0 outside the ASQ range
        /// of 1 to 66 months.
        /// </summary>
        private static int AsqMonth(DateTime aCorrectedDob)
        {
            DateTime today = DateTime.Today;
            int months = (today.Year - aCorrectedDob.Year) * 12 + today.Month - aCorrectedDob.Month - (today.Day < aCorrectedDob.Day ? 1 : 0);
            if (months < 1 || months > 66)
                return 0;
            int form = AsqMonths[0];
            foreach (int month in AsqMonths)
                if (month <= months)
                    form = month;
            return form;
        }

        private static string Date(object aDate, int addMonths)
        {
            DateTime date = aDate is DateTime ? (DateTime)aDate : DateTime.ParseExact(aDate.ToString(), "yyyy-MM-dd", Invariant);
            return date.AddMonths(addMonths).ToString("MM/dd/yyyy", Invariant);
        }

        /// <summary>
        /// Name, DOB, corrected DOB, chart, mother, relation, phone, street, city, state, zip,
        /// questionnaire, month, page and next questionnaire date; only name, DOB and a note for a
        /// child outside the ASQ range.
        /// </summary>
        private string AsqData(DataRow aPatient, string aGestationalAge)
        {
            DateTime cdob = CorrectedDob(aPatient, aGestationalAge);
            int month = AsqMonth(cdob);
            if (month == 0)
                return Text(aPatient, "NAME") + "|" + Date(aPatient["DOB"], 0) + "|NOT WITHIN THE ASQ AGE RANGE";
            int next = Array.IndexOf(AsqMonths, month) + 1;
            string[] fields = { Text(aPatient, "NAME"), Date(aPatient["DOB"], 0), Date(cdob, 0), Text(aPatient, "CHART"), Text(aPatient, "MOM"), Text(aPatient, "REL"), Text(aPatient, "PHONE"), Text(aPatient, "STREET"), Text(aPatient, "CITY"), Text(aPatient, "STATE"), Text(aPatient, "ZIP"), month + " Month Questionnaire", month.ToString(), "Page 1 Questionnaire", next < AsqMonths.Length ? Date(cdob, AsqMonths[next]) : "" };
            return String.Join("|", fields);
        }

        /// <summary>
        /// Opens a score transaction: row 1 holds the child's last results, row 2 the new scores
        /// when the visit is the child's, has none yet and the child is in the ASQ range. The
        /// status line ends in the transaction id and the score type (1: results, 2: new scores).
        /// </summary>
        private string StartTx(DataRow aPatient, string aVisit)
        {
            string ien = Text(aPatient, "IEN");
            DataRow prior = Find("ASQ_RESULTS", "PATIENT", ien);
            int month = AsqMonth(CorrectedDob(aPatient, ""));
            bool canEnter = month > 0 && Find("VISITS", "IEN", aVisit, "PATIENT", ien) != null && Find("ASQ_RESULTS", "VISIT", aVisit) == null;
            string txId = (++_lastIen).ToString();
            DataTable tx = new DataTable(TxPrefix + txId);
            foreach (string column in new string[] { "ID", "ASQ TEST DATE", "ASQ FORM (MOS)" })
                tx.Columns.Add(column);
            foreach (string area in Areas)
            {
                tx.Columns.Add(area);
                tx.Columns.Add(area + " CUTOFF");
            }
            if (prior != null)
                AddScores(tx, "1", Text(prior, "DATE"), Text(prior, "FORM"), prior);
            if (canEnter)
                AddScores(tx, "2", DateTime.Today.ToString("MM/dd/yy", Invariant), month.ToString(), null);
            tx.ExtendedProperties["PATIENT"] = ien;
            tx.ExtendedProperties["VISIT"] = aVisit;
            _data.Tables.Add(tx);
            return RpcSession.TableToText(tx, "^" + txId + "^" + ((prior != null ? 1 : 0) + (canEnter ? 2 : 0)));
        }

        private void AddScores(DataTable aTx, string anId, string aDate, string aMonth, DataRow aResult)
        {
            DataRow cutoffs = Find("ASQ_CUTOFFS", "MONTH", aMonth);
            DataRow row = aTx.Rows.Add(anId, aDate, aMonth);
            foreach (string area in Areas)
            {
                string column = area.Replace(' ', '_');
                row[area] = aResult == null ? "" : Text(aResult, column);
                row[area + " CUTOFF"] = Text(cutoffs, column);
            }
        }

        /// <summary>
        /// Stores the transaction's new scores as the child's results for the visit.
        /// </summary>
        private string Flush(string aTxId)
        {
            DataTable tx = _data.Tables[TxPrefix + aTxId.Trim()];
            if (tx == null)
                throw new InvalidOperationException("No open ASQ transaction " + aTxId + ".");
            foreach (DataRow scores in tx.Select("ID = '2'"))
            {
                DataRow result = _data.Tables["ASQ_RESULTS"].NewRow();
                result["PATIENT"] = tx.ExtendedProperties["PATIENT"];
                result["VISIT"] = tx.ExtendedProperties["VISIT"];
                result["DATE"] = scores["ASQ TEST DATE"];
                result["FORM"] = scores["ASQ FORM (MOS)"];
                foreach (string area in Areas)
                    result[area.Replace(' ', '_')] = scores[area];
                _data.Tables["ASQ_RESULTS"].Rows.Add(result);
            }
            _data.Tables.Remove(tx);
            return "OK";
        }

        private string TestVisit(string aChart)
        {
            DataRow patient = Find("PATIENTS", "CHART", aChart);
            if (patient == null)
                return "No patient has chart # " + aChart + ".";
            DataRow visit = _data.Tables["VISITS"].NewRow();
            visit["IEN"] = (++_lastIen).ToString();
            visit["PATIENT"] = patient["IEN"];
            visit["CLINIC"] = "WELL CHILD";
            visit["DATE"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm", Invariant);
            _data.Tables["VISITS"].Rows.Add(visit);
            return "Test visit " + visit["IEN"] + " created for " + patient["NAME"] + " on " + visit["DATE"] + ".";
        }

        /// <summary>
        /// Stores the rows sent, by their key, into a knowledge-base table or an open transaction.
        /// </summary>
        private string SaveTable(DataTable aChanges)
        {
            string name = aChanges == null ? "" : aChanges.TableName;
            if (!(name.StartsWith(KbPrefix) || name.StartsWith(TxPrefix)) || !_data.Tables.Contains(name))
                throw new InvalidOperationException("Unable to save table " + name + ".");
            DataTable target = _data.Tables[name];
            string key = aChanges.PrimaryKey[0].ColumnName;
            foreach (DataRow row in aChanges.Rows)
            {
                DataRow stored = Find(name, key, Text(row, key)) ?? target.Rows.Add();
                foreach (DataColumn column in aChanges.Columns)
                    if (target.Columns.Contains(column.ColumnName))
                        stored[column.ColumnName] = row[column];
            }
            return "OK";
        }
    }
}
