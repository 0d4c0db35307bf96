using System;
using System.Linq.Expressions;

namespace Wellevia
{
	/// <summary>
	/// Throws argument exceptions naming the argument given as an expression, e.g. Throw.ArgumentNullException(() => song).
	/// </summary>
	public static class Throw
	{
		public static void ArgumentNullException<T>(Expression<Func<T>> argument)
		{
			// Compiles and runs the expression on every call to read the argument's value.
			if (argument.Compile()() == null)
				throw new ArgumentNullException(GetName(argument));
		}

		public static void ArgumentException<T>(string message, Expression<Func<T>> argument)
		{
			// Always throws; no condition is checked.
			throw new ArgumentException(message, GetName(argument));
		}

		public static string GetName<T>(Expression<Func<T>> argument)
		{
			// Only a member access yields a name: () => song gives "song". Any other body gives an
			// empty string.
			var member = argument != null ? argument.Body as MemberExpression : null;
			return member != null ? member.Member.Name : string.Empty;
		}
	}
}
