/*
 * A process-wide thread pool for background tasks. The single instance is created when the class
 * is first used, with a fixed number of threads. Tasks beyond that number wait in the pool's
 * queue.
 */
using Java.Lang;
using Java.Util.Concurrent;

namespace AlsaTix.Library.Printing
{
    public class ThreadPoolManager
    {
        private static ThreadPoolManager manager = new ThreadPoolManager();
        private IExecutorService service;
        
        private ThreadPoolManager()
        {
            // Twenty threads per available processor, so a four-core device gets 80 threads.
            int threadCount = Runtime.GetRuntime().AvailableProcessors() * 20;
            service = Executors.NewFixedThreadPool(threadCount);
        }

        public static ThreadPoolManager getInstance()
        {
            return manager;
        }

        public void executeTask(Runnable runnable)
        {
            service.Execute(runnable);
        }
    }
}
