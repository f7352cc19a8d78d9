/*
 * Checks SizeFHelper.TestCanSetGetProperty against a private Sized class: the assertion passes for
 * an auto-property that stores any SizeF and leaves its value as it was, and fails for a property
 * whose setter rounds.
 */
using System;
using System.Drawing;
using NUnit.Framework;
using NUnit.Framework.Internal;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class SizeFHelperTests
    {
        [Test]
        public void TestCanSetGetProperty_PassesForAPropertyThatKeepsTheValueAndRestoresIt()
        {
            var sized = new Sized { Kept = new SizeF(1.5f, 2.5f) };

            SizeFHelper.TestCanSetGetProperty(sized, x => x.Kept, 0.25f, 0.5f);

            // The helper writes its own values yet leaves the starting 1.5 by 2.5 size in place
            // when done.
            Assert.AreEqual(new SizeF(1.5f, 2.5f), sized.Kept);
        }

        [Test]
        public void TestCanSetGetProperty_FailsForAPropertyThatRounds()
        {
            var sized = new Sized();

            // IsolatedContext keeps the helper's failed assertion out of this test's own result,
            // so only the thrown AssertionException is observed.
            using (new TestExecutionContext.IsolatedContext())
            {
                Assert.Throws<AssertionException>(() => SizeFHelper.TestCanSetGetProperty(sized, x => x.Rounded, 0.25f, 0.5f));
            }
        }

        private class Sized
        {
            private SizeF rounded;

            public SizeF Kept { get; set; }

            public SizeF Rounded
            {
                get
                {
                    return rounded;
                }

                set
                {
                    // Each dimension is rounded to a whole number, e.g. 1.25 becomes 1, so
                    // fractional values do not read back as written.
                    rounded = new SizeF((float)Math.Round(value.Width), (float)Math.Round(value.Height));
                }
            }
        }
    }
}
