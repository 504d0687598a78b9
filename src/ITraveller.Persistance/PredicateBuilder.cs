/*
 * Builds boolean expression trees over T. True and False are seeds, for example True for a chain
 * of And calls and False for a chain of Or calls. And and Or then join two lambdas into one lambda
 * that uses the first lambda's parameter.
 */
using System;
using System.Linq.Expressions;
using System.Linq;

namespace ITraveller.Persistance
{
        public static class PredicateBuilder
        {
            public static Expression<Func<T, bool>> True<T>() { return f => true; }
            public static Expression<Func<T, bool>> False<T>() { return f => false; }

            public static Expression<Func<T, bool>> Or<T>
            (this Expression<Func<T, bool>> expr1,
             Expression<Func<T, bool>> expr2)
            {
                // expr2 has its own parameter, so it is invoked with expr1's parameters to bind
                // both bodies to the same input.
                var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
                // OrElse short-circuits, so the second predicate runs only when the first is
                // false.
                return Expression.Lambda<Func<T, bool>>
                      (Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
            }

            public static Expression<Func<T, bool>> And<T>
            (this Expression<Func<T, bool>> expr1,
             Expression<Func<T, bool>> expr2)
            {
                var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());

                return Expression.Lambda<Func<T, bool>>
                      (Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
            }
        }
}
