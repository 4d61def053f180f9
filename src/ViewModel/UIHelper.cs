using System.Threading.Tasks;
using System.Windows;

namespace QuaroLix.ViewModel
{
    public class UIHelper
    {
        /// <summary>
        /// Get UIThread over the shared <see cref="Application.Current"/>
        /// </summary>
        /// <returns>UIScheduler if exist otherwise NULL</returns>
        public static TaskScheduler GetUITaskScheduler()
        {
            TaskScheduler scheduler = null;
            // Invoke is synchronous, so the scheduler is set before returning. Capturing it on the
            // dispatcher thread binds it to the UI context.
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                });
            return scheduler;
        }
    }
}
