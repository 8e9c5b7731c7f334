// Stand-in for Sybase DataWindow.NET's Sybase.DataWindow.DataWindowControl: a plain Control that
// only hands out its child DataWindows by name (no DataWindow object, no drawing).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sybase.DataWindow
{
    public class DataWindowControl : Control
    {
        private readonly Dictionary<string, DataWindowChild> _children =
            new Dictionary<string, DataWindowChild>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The child DataWindow of that name (names ignore case), created on first ask.</summary>
        public DataWindowChild GetChild(string name)
        {
            DataWindowChild child;
            if (!_children.TryGetValue(name, out child))
            {
                child = new DataWindowChild(name);
                _children.Add(name, child);
            }
            return child;
        }
    }
}
