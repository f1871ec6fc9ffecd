/*
 * Gets a member's name from a lambda such as x => x.Name, so the name is checked when compiled.
 * Any body that is not a plain member access throws.
 */
using System;
using System.Linq.Expressions;
using Flux.Torrerix.Fluspeed.Shared.Properties;

namespace Flux.Torrerix.Fluspeed.Shared
{
    public static class Helpers
    {
        public static string GetPropertyName<T, TReturn>(Expression<Func<T, TReturn>> expression)
        {
            // A body wrapped in a conversion, such as an int property with TReturn as object, is a
            // UnaryExpression and fails this check.
            var body = expression.Body as MemberExpression;

            if (body == null)
            {
                throw new ArgumentException(Resources.ErrorInvalidExpression);
            }

            return body.Member.Name;
        }
    }
}
