// Stands in for 3ds Max's Autodesk.Max assembly, which only 3ds Max ships. It holds only the
// member that Garnonex calls; there is no Max core here.
namespace Autodesk.Max
{
    public class GlobalInterface
    {
        public static readonly GlobalInterface Instance = new GlobalInterface();

        /// <summary>Max's core interface; there is none outside Max.</summary>
        public object COREInterface13
        {
            get { return null; }
        }
    }
}
