// Stand-in for Rhino Mocks, which no package registry serves: the calls that OmpMock makes, with the work handed on to Moq.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Moq;

namespace Rhino.Mocks
{
    public static class MockRepository
    {
        /// <summary>
        /// A mock of T whose members answer defaults until they are stubbed.
        /// </summary>
        public static T GenerateMock<T>() where T : class
        {
            return new Mock<T>().Object;
        }
    }

    public static class RhinoMocksExtensions
    {
        /// <summary>
        /// The stubs of each mock, by call; each list in the order in which it was stubbed.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<string, object>> StubbedCalls = new ConditionalWeakTable<object, Dictionary<string, object>>();

        /// <summary>
        /// Stubs a call: a stub under PropertyBehavior answers it ahead of the others; else the first
        /// of its stubs that has answers left answers it, and when none has, the call answers the default.
        /// </summary>
        public static MethodOptions<R> Stub<T, R>(this T mock, Expression<Func<T, R>> call) where T : class
        {
            var calls = StubbedCalls.GetOrCreateValue(mock);
            var key = CallKey(call.Body);
            if (!calls.TryGetValue(key, out var stubs))
            {
                var answers = new List<MethodOptions<R>>();
                stubs = answers;
                calls.Add(key, answers);
                Mock.Get(mock).Setup(call).Returns(() => Answer(answers));
            }

            var stubList = (List<MethodOptions<R>>)stubs;
            var options = new MethodOptions<R>(property =>
            {
                stubList.Remove(property);
                stubList.Insert(0, property);
                Mock.Get(mock).SetupSet<R>(Setter(call)).Callback(value => property.Value = value);
            });
            stubList.Add(options);
            return options;
        }

        /// <summary>
        /// Stubs a call that returns nothing; it does nothing.
        /// </summary>
        public static void Stub<T>(this T mock, Expression<Action<T>> call) where T : class
        {
            Mock.Get(mock).Setup(call);
        }

        /// <summary>
        /// As Stub: no verification is made.
        /// </summary>
        public static MethodOptions<R> Expect<T, R>(this T mock, Expression<Func<T, R>> call) where T : class
        {
            return mock.Stub(call);
        }

        private static R Answer<R>(List<MethodOptions<R>> stubs)
        {
            var stub = stubs.FirstOrDefault(options => options.AnswersLeft != 0);
            if (stub == null)
            {
                return default(R);
            }

            if (stub.AnswersLeft.HasValue)
            {
                stub.AnswersLeft--;
            }

            return stub.Value;
        }

        private static string CallKey(Expression body)
        {
            if (body is MethodCallExpression methodCall)
            {
                return methodCall.Method.DeclaringType + "." + methodCall.Method + "(" + string.Join(", ", methodCall.Arguments) + ")";
            }

            var member = ((MemberExpression)body).Member;
            return member.DeclaringType + "." + member.Name;
        }

        /// <summary>
        /// Builds x => x.Property = It.IsAny&lt;R&gt;() from x => x.Property, as Moq's SetupSet takes it.
        /// </summary>
        private static Action<T> Setter<T, R>(Expression<Func<T, R>> property)
        {
            var target = Expression.Parameter(typeof(T));
            var anyValue = Expression.Call(typeof(It), nameof(It.IsAny), new[] { typeof(R) });
            var assignment = Expression.Assign(Expression.MakeMemberAccess(target, ((MemberExpression)property.Body).Member), anyValue);
            return Expression.Lambda<Action<T>>(assignment, target).Compile();
        }
    }

    /// <summary>
    /// What one stub answers, and how often.
    /// </summary>
    public class MethodOptions<R>
    {
        private readonly Action<MethodOptions<R>> keepWrittenValues;

        private bool returnIsSet;

        internal MethodOptions(Action<MethodOptions<R>> keepWrittenValues)
        {
            this.keepWrittenValues = keepWrittenValues;
            Repeat = new RepeatOptions<R>(this);
        }

        public RepeatOptions<R> Repeat { get; }

        /// <summary>
        /// Answers left; null for as many as are asked.
        /// </summary>
        internal int? AnswersLeft { get; set; }

        internal R Value { get; set; }

        /// <summary>
        /// The call answers value; a second Return on the same stub throws, as in Rhino Mocks.
        /// </summary>
        public MethodOptions<R> Return(R value)
        {
            if (returnIsSet)
            {
                throw new InvalidOperationException("The result for this call has already been set up.");
            }

            returnIsSet = true;
            Value = value;
            return this;
        }

        /// <summary>
        /// The property keeps what is written to it and reads it back.
        /// </summary>
        public void PropertyBehavior()
        {
            keepWrittenValues(this);
        }
    }

    public class RepeatOptions<R>
    {
        private readonly MethodOptions<R> options;

        internal RepeatOptions(MethodOptions<R> options)
        {
            this.options = options;
        }

        public MethodOptions<R> Any()
        {
            options.AnswersLeft = null;
            return options;
        }

        public MethodOptions<R> AtLeastOnce()
        {
            return Any();
        }

        public MethodOptions<R> Once()
        {
            options.AnswersLeft = 1;
            return options;
        }
    }

    /// <summary>
    /// Argument constraints for a stubbed call: Arg&lt;T&gt;.Is.Anything matches any argument.
    /// </summary>
    public static class Arg<T>
    {
        public static ArgumentConstraints<T> Is { get; } = new ArgumentConstraints<T>();
    }

    public class ArgumentConstraints<T>
    {
        public T Anything
        {
            get
            {
                return It.IsAny<T>();
            }
        }
    }
}
