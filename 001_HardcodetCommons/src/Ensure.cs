using System;
using System.Linq.Expressions;


namespace Hardcodet.Commons
{
	/// <summary>
	/// Simple helper that performs checks on parameters and other 
	/// input values. In case of an error, exceptions are thrown.
	/// </summary>
	/// <remarks>
	/// Mainly intended for parameter checks in method bodies.
	/// Before that kind of logic got messy pretty fast, this helper
	/// class allowes to write checks much more fluent.
	/// </remarks>
	public static class Ensure
	{

        /// <summary>
        /// Checks an argument to ensure it isn't null.
        /// </summary>
        /// <param name="argument">The argument value to check.</param>
        /// <param name="argumentName">The name of the argument.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="argument"/> is null.</exception>
        public static void ArgumentNotNull<T>(T argument, string argumentName) where T:class
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }

        /// <summary>
        /// Checks an argument to ensure it isn't null.
        /// </summary>
        /// <param name="expression">A lambda expression that defines the argument.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="expression"/> evaluates to null.</exception>
        public static void ArgumentNotNull<T>(Expression<Func<T>> expression) where T : class
        {
            // The lambda must be a plain member access such as () => name; any other body makes
            // this cast throw InvalidCastException.
            var body = (MemberExpression)expression.Body;
            // The member name becomes the exception's parameter name, so renaming the argument
            // keeps the message in step.
            var argumentName = body.Member.Name;
            // Compiling the expression on every call is costly compared with the two-argument
            // overload.
            var func = expression.Compile();

            ArgumentNotNull(func(), argumentName);
        }
    }
}
