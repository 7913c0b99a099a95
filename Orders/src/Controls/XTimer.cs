using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Orders.Models
{
    /// <summary>
    /// A debounce timer: Start runs the action once after the interval, unless Finish or another
    /// Start comes first.
    /// </summary>
    public class XTimer
    {
        private readonly TimeSpan _interval;
        private readonly Func<Task> _action;
        private int _run;

        public XTimer(TimeSpan interval, Func<Task> action)
        {
            _interval = interval;
            _action = action;
        }

        public void Start()
        {
            var run = ++_run;
            Device.StartTimer(_interval, () =>
            {
                if (run == _run)
                {
                    _action().Forget();
                }

                return false;
            });
        }

        public void Finish()
        {
            _run++;
        }
    }
}
