/*
 * Binds the patient education topics table and title to the shared Editor.
 */
using System;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    public class PatientEducationTopicsEditor : Editor
    {
        public PatientEducationTopicsEditor() : base("Patient Education Topics", "KB.PATIENT_EDUCATION_TOPICS")
        {
        }
    }
}
