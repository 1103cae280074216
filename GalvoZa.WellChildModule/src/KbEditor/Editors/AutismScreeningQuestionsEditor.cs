/*
 * Names the autism screening questions table and its title for the shared Editor.
 */
using System;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    public class AutismScreeningQuestionsEditor : Editor
    {
        public AutismScreeningQuestionsEditor() : base("Autism Screening Questions", "KB.AUTISM_SCREENING_QUESTIONS")
        {
        }
    }
}
