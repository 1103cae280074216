/*
 * Holds one child's ASQ session: it pulls demographics and a score table from the server through
 * RpcSession and sends edits back. LoadAsqData fills the read-only demographic fields from a
 * "|"-separated reply. StartTx fetches the score table and records a transaction string and a
 * score type, and CommitTx saves that table and flushes the transaction. StartTx must therefore
 * run before HasAnyValuesBelowCutoff or CommitTx, and Patient must be set before any server call.
 */
using System;
using System.Data;
using GalvoZa.WellChildModule;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule.AsqComponent
{
    public class AsqSession
    {
        /// <summary>
        /// These demographic fields start empty and are filled only by LoadAsqData; the getters
        /// below return them as stored.
        /// </summary>
        private string _patientIen = "";
        private string _patientName = "";
        private string _dob = "";
        private string _cdob = "";
        private string _chart = "";
        private string _rel = "";
        private string _phone = "";
        private string _street = "";
        private string _city = "";
        private string _state = "";
        private string _zip = "";
        private string _asq = "";
        private string _month = "";
        private string _page = "";
        private string _next = "";
        private string _sex = "";
        private string _mom = "";
        private int _gestationalAge = 0;

        private PatientContext _patient;
        private Visit _visit;

        private string _txString;
        private bool _isValid = false;
        /// <summary>
        /// Filled by StartTx; HasAnyValuesBelowCutoff reads only its first row, and CommitTx saves
        /// it back.
        /// </summary>
        private DataTable _scoreTable;

        /// <summary>
        /// Set to the last character of the StartTx reply; only "1" and "3" enable the cutoff
        /// check.
        /// </summary>
        private string _scoreType = "";
        private string _interventionFormFileName;

        public DataTable ScoreTable
        {
            get { return _scoreTable; }
            set { _scoreTable = value; }
        }

        public string ScoreType
        {
            get { return _scoreType; }
            set { _scoreType = value; }
        }

        public PatientContext Patient
        {
            get { return _patient; }
            set { _patient = value; }
        }

        public Visit Visit
        {
            get { return _visit; }
            set { _visit = value; }
        }

        public string TxString
        {
            get { return _txString; }
            set { _txString = value; }
        }

        public string MailingAddress()
        {
            return Street + ", " + City + ", " + _state + " " + Zip;
        }

        public bool isValid()
        {
            return _isValid;
        }

        public int GestationalAge
        {
            get 
            {
                // A session value of 0 means no override, so the patient's own gestational age is
                // used, or 0 when there is no patient; any nonzero value set on the session wins
                // over the patient's.
                if (_gestationalAge == 0)
                    if (Patient != null)
                        return Patient.GestationalAge;
                    else
                        return 0;

                return _gestationalAge; 
            }
            set { _gestationalAge = value; }
        }

        public bool HasPatient()
        {
            return _patientIen.Length > 0;
        }
        public string PatientName
        {
            get { return _patientName; }
        }
        public string Month
        {
            get { return _month; }
        }
        public string Sex
        {
            get { return _sex; }
        }
        public string Mom
        {
            get { return _mom; }
        }
        public string Dob
        {
            get { return _dob; }
        }
        public string Cdob
        {
            get { return _cdob; }
        }
        public string Chart
        {
            get { return _chart; }
        }
        public string Rel
        {
            get { return _rel; }
        }
        public string Phone
        {
            get { return _phone; }
        }
        public string Street
        {
            get { return _street; }
        }
        public string City
        {
            get { return _city; }
        }
        public string Zip
        {
            get { return _zip; }
        }
        public string Asq
        {
            get { return _asq; }
        }
        public string Page
        {
            get { return _page; }
        }
        public string Next
        {
            get { return _next; }
        }

        /// <summary>
        /// Returns the trimmed input as an integer only when it parses and is a multiple of 5;
        /// blank input gives -1 and anything else gives -2. For example, "10 " gives 10, while "7"
        /// and "abc" both give -2.
        /// </summary>
        public int ParseValidValue(string aString)
        {
            string target = aString.Trim();

            if (target.Length == 0)
                return -1;

            try
            {
                int value = Int32.Parse(target);
                if (value % 5 == 0)
                    return value;
                else
                    return -2;
            }
            catch
            {
                return -2;
            }
        }

        public string InterventionFormFileName
        {
            get
            {
                return _interventionFormFileName;
            }
            set
            {
                _interventionFormFileName = value;
            }
        }

        public string LoadInterventionFormFileName(RpcSession aSession)
        {
            // The server reply is stored in InterventionFormFileName and also returned.
            return InterventionFormFileName = aSession.TransmitRPC("VEN ASQ GET INTERVENTION FORM", Patient.PatientIen, "VEN RPC");
        }

        public bool HasAnyValuesBelowCutoff()
        {
            try
            {
                // Any other score type skips the loop and reports no value below cutoff.
                if (ScoreType.Equals("1") || ScoreType.Equals("3"))
                {
                    DataRow dr = ScoreTable.Rows[0];
                    foreach (string area in new string[] { "FINE MOTOR", "GROSS MOTOR", "PROBLEM SOLVING", "SOCIAL", "COMMUNICATION" })
                    {
                        string cutoff = area + " CUTOFF";
                        int value = ParseValidValue(dr[area].ToString());
                        float cutoffValue = float.Parse(dr[cutoff].ToString());
                        // The value >= 0 test keeps the -1 and -2 markers from ParseValidValue
                        // from counting as low scores; a score of 20 against a cutoff of 25.5
                        // returns true at once without checking the remaining areas.
                        if (value < cutoffValue && value >= 0)
                            return true;
                    }
                }

                return false;
            }
            catch
            {
                // A missing column, an empty table or an unparsable cutoff lands here and is
                // treated as no low scores.
                return false;
            }
        }

        public bool UpdateGestationalWeeks(RpcSession aSession, int anInteger)
        {
            // Because GestationalAge prefers a nonzero session value, this patient update changes
            // the reload only when the session value is 0.
            Patient.GestationalAge = anInteger;
            return LoadAsqData(aSession);
        }

        public bool LoadAsqData(RpcSession aSession)
        {
            try
            {
                // The request joins the patient IEN and the effective gestational age with "|";
                // the reply must hold at least 15 "|"-separated fields, in the order assigned
                // below.
                string rpcResult = aSession.TransmitRPC("VEN ASQ GET DATA", Patient.PatientIen + "|" + GestationalAge.ToString(), "VEN RPC");

                string[] fields = rpcResult.Split('|');

                _patientName = fields[0].Trim();
                _dob = fields[1].Trim();
                _cdob = fields[2].Trim();
                _chart = fields[3].Trim();
                _mom = fields[4].Trim();
                _rel = fields[5].Trim();
                _phone = fields[6].Trim();
                _street = fields[7].Trim();
                _city = fields[8].Trim();
                _state = fields[9].Trim();
                _zip = fields[10].Trim();
                _asq = fields[11].Trim();
                _month = fields[12].Trim();
                _page = fields[13].Trim();
                _next = fields[14].Trim();

                _isValid = true;
            }
            catch
            {
                // A short reply throws while indexing, so fields assigned before the missing one
                // keep their new values even though the session is marked invalid.
                _isValid = false;
            }

            return isValid();
        }

        public void StartTx(RpcSession aSession)
        {
            // With no visit, an empty visit part is still sent after the "|".
            string param = Patient.PatientIen + "|" + (this.Visit == null ? "" : Visit.Ien);
            ScoreTable = aSession.TableFromRPC("VEN ASQ START TX", param, "VEN RPC");

            if (ScoreTable == null)
                TxString = "";
            else
                TxString = aSession.RpcResult.Split('^')[3];

            // Taken from the raw reply whether or not a table came back.
            ScoreType = aSession.RpcResult.Substring(aSession.RpcResult.Length - 1, 1);
        }

        public bool CommitTx(RpcSession aSession)
        {
            try
            {
                // The table is saved before the flush is sent; an exception from either step
                // returns false.
                aSession.SaveChanges(ScoreTable);
                string rpcResult = aSession.TransmitRPC("VEN ASQ FLUSH", TxString, "VEN RPC");

                // Only an exact "OK" reply counts as success.
                return "OK".Equals(rpcResult);
            }
            catch
            {
                return false;
            }
        }
   }
}
