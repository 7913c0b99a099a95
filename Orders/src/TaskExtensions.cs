using System.Threading.Tasks;

namespace Orders
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without awaiting it; a fault is reported, not rethrown.
        /// </summary>
        public static async void Forget(this Task task)
        {
            try
            {
                await task;
            }
            catch (System.Exception ex)
            {
                CrashesHelper.TrackError(ex);
            }
        }
    }
}
