/*
 * Checks MutexHandle's named-mutex locking. MutexLockFile runs its action under the lock, a second
 * locker blocks while another thread holds the mutex, and an abandoned mutex still lets later
 * lockers through by either entry point.
 */
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zero.Plugins.Utils;

namespace Zero.Plugins.Tests
{
    public class MutexHandleTests
    {
        // The Base64 of this key holds '/'.
        const string Key = "???>>>???";

        [Fact]
        public void LockRunsTheActionAndWaitsForTheHolder()
        {
            bool ran = false;
            Assert.True(MutexHandle.MutexLockFile(Key, () => ran = true));
            Assert.True(ran);

            using ManualResetEventSlim held = new ManualResetEventSlim();
            using ManualResetEventSlim release = new ManualResetEventSlim();
            // A Mutex is owned by the thread that took it and must be released by that thread, so
            // one thread both takes and releases it.
            Thread holder = new Thread(() =>
            {
                Mutex mutex = MutexHandle.MuteWaitOne(Key);
                held.Set();
                release.Wait();
                MutexHandle.MuteRelease(mutex);
            });
            holder.Start();
            held.Wait();

            // Encoding the key with false reaches the same mutex that MuteWaitOne(Key) holds.
            Task<bool> waiter = Task.Run(() => MutexHandle.MutexLock(MutexHandle.EncodeMutexKey(Key, false), null));
            // Still blocked after 300 ms shows the lock is held; after the release it must finish
            // within five seconds and report success.
            Assert.False(waiter.Wait(300));
            release.Set();
            Assert.True(waiter.Wait(5000));
            Assert.True(waiter.Result);
            holder.Join();
        }

        [Fact]
        public void AnAbandonedMutexIsReleasedForTheNextWaiter()
        {
            foreach (bool viaWaitOne in new[] { false, true })
            {
                string key = "abandoned " + viaWaitOne;
                // The owner thread ends without releasing, which leaves the mutex abandoned.
                Thread owner = new Thread(() => MutexHandle.MuteWaitOne(key));
                owner.Start();
                owner.Join();

                // The heir takes the abandoned mutex and stays alive while the next one waits.
                bool heirLocked = true;
                using ManualResetEventSlim tried = new ManualResetEventSlim();
                using ManualResetEventSlim done = new ManualResetEventSlim();
                // The heir stays alive until done is set, so if it kept ownership the next waiter
                // could not get in during its two seconds.
                Thread heir = new Thread(() =>
                {
                    heirLocked = viaWaitOne
                        ? MutexHandle.MuteWaitOne(key) != null
                        : MutexHandle.MutexLock(MutexHandle.EncodeMutexKey(key, false), null);
                    tried.Set();
                    done.Wait();
                });
                heir.Start();
                tried.Wait();

                Task<bool> next = Task.Run(() => MutexHandle.MutexLock(MutexHandle.EncodeMutexKey(key, false), null));
                bool nextRan = next.Wait(2000);
                done.Set();
                heir.Join();
                // Meeting an abandoned mutex is reported as failure, yet the next waiter still
                // gets the lock, so the heir must not keep it.
                Assert.False(heirLocked);
                Assert.True(nextRan);
                Assert.True(next.Result);
            }
        }
    }
}
