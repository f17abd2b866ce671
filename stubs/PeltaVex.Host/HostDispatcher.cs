// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file is the phone's main (UI) thread: one dedicated thread that runs posted work from a queue,
// offered to MAUI as its dispatcher (IDispatcher / IDispatcherProvider) and as the thread's
// SynchronizationContext, so that `await` in app code comes back to the main thread as on a device.
using Microsoft.Maui.Dispatching;

namespace PeltaVex.Host
{
    public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly Queue<Action> _queue = new();
        private readonly object _gate = new();
        private readonly Thread _thread;
        private bool _running;
        private long _done;

        public HostDispatcher()
        {
            _thread = new Thread(Loop) { Name = "main", IsBackground = true };
            _thread.Start();
        }

        /// <summary>Exceptions thrown by posted work (on a device they would crash the app); printed as "[crash] ...".</summary>
        public List<Exception> Errors { get; } = new();

        public Thread Thread => _thread;

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        /// <summary>No work queued and none running (timers and delayed work not yet due do not count).</summary>
        public bool IsIdle
        {
            get { lock (_gate) return _queue.Count == 0 && !_running; }
        }

        /// <summary>How many work items have run so far; changes whenever the main thread did something.</summary>
        public long Completed => Interlocked.Read(ref _done);

        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            ArgumentNullException.ThrowIfNull(action);
            lock (_gate)
            {
                _queue.Enqueue(action);
                Monitor.Pulse(_gate);
            }
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            ArgumentNullException.ThrowIfNull(action);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer?.Dispose();
                Dispatch(action);
            });
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
            return true;
        }

        public IDispatcherTimer CreateTimer() => new HostDispatcherTimer(this);

        /// <summary>Runs the function on the main thread and waits for it (inline when already there).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (!IsDispatchRequired)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatch(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the (async) function on the main thread; the task completes when it has.</summary>
        public Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatch(async () =>
            {
                try { done.SetResult(await func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for <paramref name="quiet"/> (so that work
        /// started by a command, its awaits and what they post, has run), at most <paramref name="timeout"/>.
        /// </summary>
        public async Task WaitForIdleAsync(TimeSpan quiet, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                while (!IsIdle && DateTime.UtcNow < end)
                    await Task.Delay(5).ConfigureAwait(false);
                var seen = Completed;
                await Task.Delay(quiet).ConfigureAwait(false);
                if (IsIdle && Completed == seen)
                    return;
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            while (true)
            {
                Action next;
                lock (_gate)
                {
                    _running = false;
                    while (_queue.Count == 0)
                        Monitor.Wait(_gate);
                    next = _queue.Dequeue();
                    _running = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    lock (Errors) Errors.Add(e);
                    Console.WriteLine($"[crash] {e}");
                }
                finally
                {
                    Interlocked.Increment(ref _done);
                }
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly HostDispatcher _dispatcher;

            public MainThreadContext(HostDispatcher dispatcher) => _dispatcher = dispatcher;

            public override void Post(SendOrPostCallback d, object state) => _dispatcher.Dispatch(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _dispatcher.Invoke(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>A timer whose ticks run on the main thread.</summary>
    public sealed class HostDispatcherTimer : IDispatcherTimer
    {
        private readonly HostDispatcher _dispatcher;
        private Timer _timer;

        public HostDispatcherTimer(HostDispatcher dispatcher) => _dispatcher = dispatcher;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            var period = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            _timer = new Timer(_ => _dispatcher.Dispatch(OnTick), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
