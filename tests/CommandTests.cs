/*
 * Checks that Command.Execute runs its action on a thread other than the caller's when the
 * predicate returns true, and does not run it when the predicate returns false.
 */
using System.Threading;
using Gifster.Input;
using Xunit;

namespace Gifster.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ExecuteRunsTheActionOffTheCallingThreadOnlyWhenThePredicateAllows()
        {
            var caller = Thread.CurrentThread.ManagedThreadId;
            int ranOn = 0;
            var done = new ManualResetEventSlim();
            new Command(x => { ranOn = Thread.CurrentThread.ManagedThreadId; done.Set(); }, x => true).Execute(null);
            Assert.True(done.Wait(5000));
            Assert.NotEqual(caller, ranOn);

            var ran = false;
            new Command(x => ran = true, x => false).Execute(null);
            // Gives an action on another thread time to run before ran is checked.
            Thread.Sleep(200);
            Assert.False(ran);
        }
    }
}
