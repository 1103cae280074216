/*
 * Holds the patient that a chart number resolves to on the server and the visit chosen for that
 * patient. FindPatient fills the patient fields from one pipe-separated reply. FetchVisits then
 * sends the stored PatientIen to load visit rows as Visit objects, so it depends on an earlier
 * successful lookup. The Visit is assigned from outside, for example by the visit selection
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule
{
    /// <summary>
    /// The patient found by chart number and the visit chosen for the patient.
    /// </summary>
    public class PatientContext
    {
        /// <summary>
        /// Empty until a lookup succeeds, and HasPatient treats an empty IEN as no patient.
        /// </summary>
        private string _patientIen = "";
        private string _patientName = "";
        private string _sex = "";
        private string _dob = "";
        private string _mom = "";
        private int _gestationalAge = 0;
        private Visit _visit;

        public string PatientIen
        {
            get { return _patientIen; }
        }

        public string PatientName
        {
            get { return _patientName; }
        }

        public string Sex
        {
            get { return _sex; }
        }

        public string Dob
        {
            get { return _dob; }
        }

        public string Mom
        {
            get { return _mom; }
        }

        public int GestationalAge
        {
            get { return _gestationalAge; }
            set { _gestationalAge = value; }
        }

        public Visit Visit
        {
            get { return _visit; }
            set { _visit = value; }
        }

        public bool HasPatient()
        {
            return _patientIen.Length > 0;
        }

        public bool HasVisit()
        {
            return _visit != null;
        }

        /// <summary>
        /// Looks the chart number up on the server. The reply is empty for an unknown chart,
        /// otherwise IEN|NAME|SEX|DOB|MOM|GESTATIONAL_AGE.
        /// </summary>
        public bool FindPatient(string aChart, RpcSession aSession)
        {
            string[] fields = aSession.TransmitRPC("VEN WCM FIND PATIENT", aChart, "VEN RPC").Split('|');
            // An empty reply splits into one empty field, so it fails here and leaves all earlier
            // values untouched. Fields after the sixth are ignored.
            if (fields.Length < 6)
                return false;

            _patientIen = fields[0].Trim();
            _patientName = fields[1].Trim();
            _sex = fields[2].Trim();
            _dob = fields[3].Trim();
            _mom = fields[4].Trim();
            // A non-numeric age does not fail the lookup, because TryParse then sets the age to 0.
            Int32.TryParse(fields[5].Trim(), out _gestationalAge);
            // Six fields with a blank IEN still overwrite the other fields but report failure.
            return HasPatient();
        }

        /// <summary>
        /// The patient's visits, newest first; none when the server gives no table.
        /// </summary>
        public List<Visit> FetchVisits(RpcSession aSession)
        {
            List<Visit> visits = new List<Visit>();
            // Sends the stored PatientIen, so call this only after FindPatient has succeeded.
            DataTable table = aSession.TableFromRPC("VEN WCM GET VISITS", PatientIen, "VEN RPC");
            if (table == null)
                return visits;

            foreach (DataRow row in table.Rows)
                visits.Add(new Visit(row["IEN"].ToString(), row["CLINIC"].ToString(), row["DATE"].ToString()));
            return visits;
        }
    }

    public class Visit
    {
        private string _ien;
        private string _clinic;
        private string _timeStamp;

        public Visit(string anIen, string aClinic, string aTimeStamp)
        {
            _ien = anIen;
            _clinic = aClinic;
            _timeStamp = aTimeStamp;
        }

        public string Ien
        {
            get { return _ien; }
        }

        public string Clinic
        {
            get { return _clinic; }
        }

        public string TimeStamp
        {
            get { return _timeStamp; }
        }

        public override string ToString()
        {
            // This text is what SelectVisitDialog's list shows for each visit: the time stamp and
            // the clinic joined by two spaces.
            return TimeStamp + "  " + Clinic;
        }
    }
}
