/*
 * Names the development screening questions table and its title for the shared Editor.
 */
using System;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    public class DevelopmentScreeningQuestionsEditor : Editor
    {
        public DevelopmentScreeningQuestionsEditor() : base("Development Screening Questions", "KB.DEVELOPMENT_SCREENING_QUESTIONS")
        {
        }
    }
}
