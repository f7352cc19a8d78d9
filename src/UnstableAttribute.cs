/*
 * NUnit category attribute that tags a test with the category "Unstable".
 */
using NUnit.Framework;

namespace Rendario.Applications.Common.TestUtils
{
    public class UnstableAttribute : CategoryAttribute
    {
        public UnstableAttribute()
            : base("Unstable")
        {
        }
    }
}
