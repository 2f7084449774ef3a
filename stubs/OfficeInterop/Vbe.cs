// Stand-in for the VBA object model (see LibreOffice.cs): a project without components.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Vbe.Interop
{
    public enum vbext_ComponentType { vbext_ct_StdModule = 1, vbext_ct_ClassModule = 2, vbext_ct_Document = 100 }

    public class VBProject
    {
        public VBComponents VBComponents { get; } = new VBComponents();
    }

    public class VBComponents : IEnumerable
    {
        private readonly List<VBComponent> _components = new List<VBComponent>();

        public int Count { get { return _components.Count; } }

        public IEnumerator GetEnumerator()
        {
            return _components.GetEnumerator();
        }
    }

    public class VBComponent
    {
        public vbext_ComponentType Type { get; set; }
        public CodeModule CodeModule { get; set; }
    }

    public class CodeModule
    {
        private readonly List<string> _lines = new List<string>();

        public int CountOfLines { get { return _lines.Count; } }

        public string get_Lines(int StartLine, int Count)
        {
            return string.Join("\r\n", _lines.GetRange(StartLine - 1, Count));
        }

        public void DeleteLines(int StartLine, int Count)
        {
            _lines.RemoveRange(StartLine - 1, Count);
        }

        public void AddFromString(string String)
        {
            _lines.AddRange(String.Split("\r\n"));
        }
    }
}
