/*
 * Checks that a SizeF property keeps a changed value. It reads the property through reflection and
 * adds the two deltas. It then writes the new value, reads it back, asserts that both dimensions
 * match, and finally writes back the original size.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using NUnit.Framework;

namespace Rendario.Applications.Common.TestUtils
{
    public class SizeFHelper
    {
        public static void TestCanSetGetProperty<T>(T myObject, Expression<Func<T, SizeF>> outExpr, float deltaWidth, float deltaHeight)
        {
            // The expression body must be a plain property access such as x => x.Size; any other
            // body makes these casts throw.
            var propertyInfo = (System.Reflection.PropertyInfo) ((MemberExpression) outExpr.Body).Member;

            Func<SizeF> read = () => (SizeF) propertyInfo.GetValue(myObject, null);
            Action<SizeF> write = v => propertyInfo.SetValue(myObject, v, null);
            // SizeF is a struct, so origSize and testSize are separate values, and changing
            // testSize leaves origSize intact.
            var origSize = read();
            var testSize = read();
            testSize.Width += deltaWidth;
            testSize.Height += deltaHeight;

            write(testSize);
            var readSize = read();

            Assert.AreEqual(testSize.Width, readSize.Width, 1.0e-10, "Set value Width and read value differs more than 1.0e-10");
            Assert.AreEqual(testSize.Height, readSize.Height, 1.0e-10, "Set value Height and read value differs more than 1.0e-10");

            // Restore original value
            write(origSize);
        }
    }
}
