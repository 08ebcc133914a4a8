// Stand-in for the Async CTP's TaskEx, which no package served here holds: hands on to Task.Run.
using System;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Run(function);
        }
    }
}
