/*
 * Answers at once from PresentationStartManager's table, one answer per tracked process, without
 * contacting the processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 询问演示程序：每个进程回答是否打开了该课件，以及它的进程号
    /// </summary>
    public static class WindowAskHelper
    {
        public static void AskToDalviTraPresentation(WindowAskType type, object arg, Action<IEnumerable<WindowAskAnswer>> finish)
        {
            // arg may be a sid or a StartArgument; anything else gives a null sid, so every answer
            // is false.
            string sid = arg as string ?? (arg as StartArgument)?.PresentationId;
            finish?.Invoke(PresentationStartManager.GetProcesses()
                .Select(p => new WindowAskAnswer { content = p.Key == sid, process_id = p.Value.Id })
                .ToList());
        }
    }
}
