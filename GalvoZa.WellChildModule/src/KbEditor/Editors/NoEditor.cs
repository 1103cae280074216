using System;
using GalvoZa.WellChildModule.Utilities;

namespace GalvoZa.WellChildModule.KbEditor.Editors
{
    /// <summary>
    /// Stands for no editor: it has no table and nothing to save.
    /// </summary>
    public class NoEditor : Editor
    {
        public NoEditor() : base("", null)
        {
        }

        public override void RefreshData(RpcSession aSession)
        {
        }

        public override bool SaveChanges(RpcSession aSession)
        {
            return true;
        }
    }
}
