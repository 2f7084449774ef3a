/*
 * Holds a pair of run elements and a collapsed flag that the constructor sets false.
 */
using System.Xml.Linq;
namespace SollaTra.Common
{
    public class UpdateableRuns
    {
        public XElement fromRun;
        public XElement toRun;
        public bool collapsed;
        public UpdateableRuns()
        {
            collapsed = false;
        }
    }
}
