/*
 * A single-slot async gate: each awaited EnterAsync must be matched by exactly one Leave, or later
 * callers wait indefinitely.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FasdDesktopUi.Basics.Helper;

public static class LoadingRawDataCriticalSection
{
    private static SemaphoreSlim Semaphore = new(1, 1);

    public static async Task EnterAsync()
    {
        await Semaphore.WaitAsync();
    }
    
    public static void Leave()
    {
        Semaphore.Release();
    }
}
