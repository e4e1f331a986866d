using System.Diagnostics;
using System.Linq;

namespace SingingTool.Library
{
    /// <summary>
    /// Checks for development builds; they cost nothing in a release build.
    /// </summary>
    public static class DevTool
    {
        /// <summary>
        /// Asserts that a method of T is on the call stack, i.e. that the caller was reached from T.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertCallerAndMethods<T>()
        {
            Debug.Assert(new StackTrace().GetFrames().Any(frame => frame.GetMethod()?.DeclaringType == typeof(T)), "expected to be called from " + typeof(T).Name);
        }
    }
}
