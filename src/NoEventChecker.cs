/*
 * Checks that no matching event occurs: Handler is subscribed as an event handler and signals an
 * AutoResetEvent when the predicate accepts the data. Wait then fails the test if that signal
 * arrives before the timeout ends.
 */
namespace Rendario.Applications.Common.TestUtils
{
    using System;
    using System.Threading;

    using NUnit.Framework;

    public sealed class NoEventChecker<T>
    {
        #region Fields

        private readonly Predicate<T> predicate;

        private readonly AutoResetEvent resetEvent = new AutoResetEvent(false);

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// The default predicate accepts every event, so any call to Handler counts as an event.
        /// </summary>
        public NoEventChecker() : this(aTest => true)
        {
        }

        public NoEventChecker(Predicate<T> aPredicate)
        {
            this.predicate = aPredicate;
        }

        #endregion Constructors and Destructors

        #region Public Methods

        public void Handler(object sender, T eventData)
        {
            if (this.predicate(eventData))
            {
                this.resetEvent.Set();
            }
        }

        public void Wait(TimeSpan timeToWait)
        {
            // A match that arrives before Wait is called leaves the event set, so Wait still
            // fails. A successful wait clears the event, so a later Wait fails only on a new
            // match.
            if (this.resetEvent.WaitOne(timeToWait, false))
            {
                Assert.Fail("Event received. This was unexpected.");
            }
        }

        #endregion Public Methods
    }
}
