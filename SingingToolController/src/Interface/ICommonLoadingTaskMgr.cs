using System;
using System.Threading;
using System.Threading.Tasks;

namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// The work a common loading dialog waits for.
    /// </summary>
    public interface ICommonLoadingTaskMgr
    {
        Task DoLoadingTaskAsync(CancellationTokenSource cts);

        void OnLoadingException(Exception exception);
    }
}
