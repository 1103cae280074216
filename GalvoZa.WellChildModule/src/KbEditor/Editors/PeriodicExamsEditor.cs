/*
 * Points the shared Editor at the periodic exams table.
 */
using System;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    public class PeriodicExamsEditor : Editor
    {
        public PeriodicExamsEditor() : base("Periodic Exams", "KB.PERIODIC_EXAMS")
        {
        }
    }
}
