/*
 * Kills a process by id; throws if none runs with that id.
 */
using System.Diagnostics;

namespace DalviTra
{
    public static class WindowKillHelper
    {
        public static void Kill(int processId)
        {
            Process.GetProcessById(processId).Kill();
        }
    }
}
