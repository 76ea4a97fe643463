/*
 * Builds expression trees that cast an object target and an object[] of arguments to a member's
 * declared types, then compiles them into strongly shaped delegates. Method delegates always
 * return object: boxed for value-type results, and null for void methods, which are compiled
 * separately and wrapped.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SyreTor.Reflection
{
	public static class DelegateFactory
	{
		public static LateBoundMethod Create(MethodInfo method)
		{
			var target = Expression.Parameter(typeof(object), "target");
			var arguments = Expression.Parameter(typeof(object[]), "arguments");

			// Each array element is cast or unboxed to its parameter's type inside the delegate,
			// so a wrong argument type or a too-short array fails when the delegate runs, not
			// while it is built.
			MethodCallExpression call = Expression.Call(Expression.Convert(target, method.DeclaringType), method, CreateParameterExpressions(method, arguments));

			Expression<LateBoundMethod> lambda;
			// A void call cannot be converted to object, so it is compiled as a
			// LateBoundVoidMethod and wrapped in a lambda that calls it and returns null.
			if (method.ReturnType == typeof(void))
			{
				var execute = Expression.Lambda<LateBoundVoidMethod>(Expression.Convert(call, typeof(void)), target, arguments);
				var compiledVoid = execute.Compile();
				lambda = (t, args) => Invoke(compiledVoid, t, args);
			}
			else
				lambda = Expression.Lambda<LateBoundMethod>(Expression.Convert(call, typeof (object)), target, arguments);
			return lambda.Compile();
		}

		static object Invoke(LateBoundVoidMethod m, object target, object[] arguments)
		{
			m.Invoke(target, arguments);
			return null;
		}

		public static LateBoundPropertyAccess Create(PropertyInfo property)
		{
			var target = Expression.Parameter(typeof(object), "target");

			// A getter takes only the target. Value-type results are boxed.
			return Expression.Lambda<LateBoundPropertyAccess>(Expression.Convert(Expression.MakeMemberAccess(Expression.Convert(target, property.DeclaringType), property), typeof(object)), target).Compile();
		}

		private static Expression[] CreateParameterExpressions(MethodInfo method, Expression argumentsParameter)
		{
			ParameterInfo[] parameters = method.GetParameters();

			// Element i of the array feeds parameter i; extra elements beyond the parameter count
			// are never read.
			return parameters.Select((p, i) => Expression.Convert(Expression.ArrayIndex(argumentsParameter, Expression.Constant(i)), p.ParameterType)).ToArray();
		}
	}
}
