/*
 * Plain data holder pairing a config node with a verb and a named parameter value.
 */
namespace iemtlib
{
    public class IIsNodeParent
    {
        public ZALib.IIsConfigNodeData Node;
        /// <summary>
        /// These strings start empty rather than null.
        /// </summary>
        public string Verb = "";
        public string MainParam = "";
        public string MainValue = "";
    }
}
