// Stand-in for Microsoft.Office.Interop.Access.Module: the VBA module of a form or report
// ("Form_X" / "Report_X"), whose code the stand-in VBA engine (StandIn.VbaEngine) runs.
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    public class Module
    {
        internal Module(string name, string code)
        {
            Source = new VbaSource(name, code);
        }

        internal VbaSource Source { get; private set; }

        public string Name { get { return Source.Name; } }

        /// <summary>모듈의 끝에 코드를 덧붙인다.</summary>
        public void AddFromString(string String)
        {
            Source.Add(String);
        }
    }
}
