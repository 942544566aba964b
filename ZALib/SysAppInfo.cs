using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ZALib
{
    public static class SysAppInfo
    {
        /// <summary>
        /// The name of the method that calls this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMethodName()
        {
            return new StackFrame(1).GetMethod().Name;
        }
    }
}
