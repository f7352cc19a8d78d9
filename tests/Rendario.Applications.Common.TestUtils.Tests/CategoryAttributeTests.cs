/*
 * Checks that the NeedServer and Unstable attributes each put the marked test into an NUnit
 * category of the same name, and into no other, as read from the running test's Category property.
 */
using NUnit.Framework;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class CategoryAttributeTests
    {
        [Test]
        [NeedServer]
        public void NeedServer_PutsTestInNeedServerCategory()
        {
            CollectionAssert.AreEqual(new[] { "NeedServer" }, TestContext.CurrentContext.Test.Properties["Category"]);
        }

        [Test]
        [Unstable]
        public void Unstable_PutsTestInUnstableCategory()
        {
            CollectionAssert.AreEqual(new[] { "Unstable" }, TestContext.CurrentContext.Test.Properties["Category"]);
        }
    }
}
