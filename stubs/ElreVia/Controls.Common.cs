// Stand-in for the host API namespace `_3S.ElreVia.Controls.Common`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace _3S.ElreVia.Controls.Common
{
    // Remembers dialog sizes and positions per key for the lifetime of the process.
    public static class DialogHelper
    {
        private static readonly Dictionary<Guid, Rectangle> s_bounds = new Dictionary<Guid, Rectangle>();

        public static void RestoreStateWithPosition(Form form, Guid key)
        {
            if (s_bounds.TryGetValue(key, out Rectangle bounds))
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = bounds;
            }
        }

        public static void StoreState(Form form, Guid key)
        {
            s_bounds[key] = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
        }
    }
}
