/*
 * Tests NoEventChecker, whose Handler collects events and whose Wait fails with an NUnit assertion
 * if a matching event has arrived, even one raised before Wait; a predicate narrows which event
 * data count.
 */
using System;
using NUnit.Framework;
using NUnit.Framework.Internal;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class NoEventCheckerTests
    {
        private event EventHandler<string> Raised;

        [Test]
        public void Wait_FailsOnlyWhenAMatchingEventWasRaised()
        {
            var checker = new NoEventChecker<string>();
            Raised += checker.Handler;

            Assert.DoesNotThrow(() => checker.Wait(TimeSpan.FromMilliseconds(10)));

            // Raised before Wait: still caught.
            Raised(this, "event");
            // The expected failure runs in an isolated execution context, so the failure that Wait
            // records does not also mark this test as failed.
            using (new TestExecutionContext.IsolatedContext())
            {
                Assert.Throws<AssertionException>(() => checker.Wait(TimeSpan.FromMilliseconds(10)));
            }
        }

        [Test]
        public void Wait_PassesWhenThePredicateRejectsTheEvent()
        {
            var checker = new NoEventChecker<string>(eventData => eventData == "counts");
            Raised += checker.Handler;

            // The predicate rejects this event, so it is ignored.
            Raised(this, "ignored");

            Assert.DoesNotThrow(() => checker.Wait(TimeSpan.FromMilliseconds(10)));
            Raised(this, "counts");
            using (new TestExecutionContext.IsolatedContext())
            {
                Assert.Throws<AssertionException>(() => checker.Wait(TimeSpan.FromMilliseconds(10)));
            }
        }
    }
}
