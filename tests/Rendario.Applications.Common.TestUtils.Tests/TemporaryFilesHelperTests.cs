/*
 * Checks that TemporaryFilesHelper creates a private folder on construction, writes named files
 * into it, empties it on Clear, deletes it on Dispose, and hands out unique temporary file names
 * inside it without creating the files.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class TemporaryFilesHelperTests
    {
        [Test]
        public void Helper_CreatesClearsAndDeletesItsPrivateFolder()
        {
            var helper = new TemporaryFilesHelper();
            var folder = helper.PrivateTemporaryFolder;
            Assert.IsTrue(Directory.Exists(folder));

            // Empty and null names are skipped, so only a.txt and b.dat appear in the folder.
            helper.CreateFiles(new[] { "a.txt", "", null, "b.dat" });
            CollectionAssert.AreEquivalent(new[] { "a.txt", "b.dat" }, Directory.GetFiles(folder).Select(Path.GetFileName));

            helper.Clear();
            Assert.IsTrue(Directory.Exists(folder));
            CollectionAssert.IsEmpty(Directory.GetFiles(folder));

            helper.Dispose();
            Assert.IsFalse(Directory.Exists(folder));
        }

        [Test]
        public void GetTempFileName_GivesUniqueNamesInTheFolderWithOrWithoutExtension()
        {
            using (var helper = new TemporaryFilesHelper())
            {
                // The extension is passed without a dot and comes back as '.raw'; with no argument
                // the name has no extension.
                var withExtension = helper.GetTempFileName("raw");
                var withoutExtension = helper.GetTempFileName();

                Assert.AreEqual(helper.PrivateTemporaryFolder, Path.GetDirectoryName(withExtension));
                Assert.AreEqual(".raw", Path.GetExtension(withExtension));
                Assert.AreEqual(string.Empty, Path.GetExtension(withoutExtension));
                // Each call yields a new name, and getting a name does not create the file.
                Assert.AreNotEqual(helper.GetTempFileName(), withoutExtension);
                Assert.IsFalse(File.Exists(withExtension));
            }
        }
    }
}
