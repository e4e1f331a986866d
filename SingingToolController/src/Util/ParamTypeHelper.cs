using SingingTool.Model;

namespace SingingTool.Controller.Util
{
    public static class ParamTypeHelper
    {
        /// <summary>
        /// The parameters edited as a line of values in [-1000, 1000] under the notes.
        /// </summary>
        public static bool IsLineKind(ParamType type)
        {
            return type == ParamType.Volume || type == ParamType.Breath || type == ParamType.Gender;
        }
    }
}
