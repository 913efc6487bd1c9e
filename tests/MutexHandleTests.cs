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
            Thread holder = new Thread(() =>
            {
                Mutex mutex = MutexHandle.MuteWaitOne(Key);
                held.Set();
                release.Wait();
                MutexHandle.MuteRelease(mutex);
            });
            holder.Start();
            held.Wait();

            Task<bool> waiter = Task.Run(() => MutexHandle.MutexLock(MutexHandle.EncodeMutexKey(Key, false), null));
            Assert.False(waiter.Wait(300));
            release.Set();
            Assert.True(waiter.Wait(5000));
            Assert.True(waiter.Result);
            holder.Join();
        }
    }
}
