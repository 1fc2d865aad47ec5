using Microsoft.Maui.ApplicationModel;

namespace Garmenix.Com.Helpers
{
    /// <summary>
    /// Tracks the signed-in session's idle time: once tracking starts, <see cref="OnSessionExpired"/> is raised
    /// on the main thread when <see cref="SessionDuration"/> passes without <see cref="ExtendSession"/>.
    /// </summary>
    public class SessionManagement
    {
        private readonly object gate = new object();
        private Timer timer;
        private bool tracking;
        private int generation;

        public static SessionManagement Instance { get; } = new SessionManagement();

        private SessionManagement()
        {
        }

        /// <summary>Idle time after which the session expires.</summary>
        public TimeSpan SessionDuration { get; set; } = TimeSpan.FromSeconds(600);

        public event EventHandler OnSessionExpired;

        /// <summary>Starts (or restarts) the idle countdown.</summary>
        public void StartTrackSessionAsync()
        {
            lock (gate)
            {
                tracking = true;
                Restart();
            }
        }

        /// <summary>Resets the countdown after user activity; does nothing while not tracking.</summary>
        public void ExtendSession()
        {
            lock (gate)
            {
                if (tracking)
                {
                    Restart();
                }
            }
        }

        /// <summary>Stops the countdown.</summary>
        public void EndTrackSession()
        {
            lock (gate)
            {
                tracking = false;
                timer?.Dispose();
                timer = null;
            }
        }

        private void Restart()
        {
            timer?.Dispose();
            generation++;
            timer = new Timer(Expired, generation, SessionDuration, Timeout.InfiniteTimeSpan);
        }

        private void Expired(object state)
        {
            lock (gate)
            {
                if (!tracking || (int)state != generation)
                {
                    return;
                }
                tracking = false;
                timer.Dispose();
                timer = null;
            }
            MainThread.BeginInvokeOnMainThread(() => OnSessionExpired?.Invoke(this, EventArgs.Empty));
        }
    }
}
