/*
 * Marks tests with the NUnit category "NeedServer", so test runs can select or exclude them by
 * that category.
 */
namespace Rendario.Applications.Common.TestUtils
{
    using NUnit.Framework;

    public class NeedServerAttribute : CategoryAttribute
    {
        #region Constructors and Destructors

        public NeedServerAttribute() : base("NeedServer")
        {
        }

        #endregion Constructors and Destructors
    }
}
