/*
 * Finds a type argument in a chain of method calls by visiting each call and descending through
 * its first argument.
 */
using System;
using System.Linq.Expressions;

namespace LinqToTwitter.Common
{
    internal class MethodCallExpressionTypeFinder : ExpressionVisitor
    {
        /// <summary>
        /// Starts null and is kept between GetGenericType calls, so an expression with no method
        /// call returns the earlier result.
        /// </summary>
        private Type genericType;

        public Type GetGenericType(Expression exp)
        {
            Visit(exp);

            return genericType;
        }

        /// <summary>
        /// Reads index 0 of GetGenericArguments, so each visited method must be generic; for
        /// source.Where(p).Select(s) the Select call sets the field, then Where overwrites it, so
        /// the innermost call wins.
        /// </summary>
        protected override Expression VisitMethodCall(MethodCallExpression expression)
        {
            if (expression.Arguments.Count > 0)
            {
                genericType = expression.Method.GetGenericArguments()[0];
            }

            Visit(expression.Arguments[0]);

            return expression;
        }
    }
}
