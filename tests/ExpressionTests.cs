/*
 * Checks that predicate objects compose into LINQ expression trees. Or joins two predicates,
 * NotExpression negates one, and StringExpression tests a string with StartsWith, Contains or
 * EndsWith, case-sensitive unless IgnoreCase is set. Each ToExpression result is used both
 * compiled, for in-memory filtering, and as an expression tree through AsQueryable.
 */
using System;
using System.Linq;
using Peltara.Framework.Expressions.Binary;
using Xunit;
using static Peltara.Framework.Expressions.Binary.StringExpression;

namespace Peltara.Framework.Tests
{
    public class ExpressionTests
    {
        private static readonly string[] Fruits = { "apple", "banana", "cherry", "mango", "Avocado" };

        private static bool[] Apply(StringExpression expression, params string[] values)
        {
            var predicate = expression.ToExpression().Compile();
            return values.Select(predicate).ToArray();
        }

        [Fact]
        public void Or_ComposesPredicatesIntoOneLambda()
        {
            var or = new Or<string>
            {
                Left = new StringExpression { Operation = StringOperation.StartsWith, Value = "a" },
                Right = new NotExpression<string>(new StringExpression { Operation = StringOperation.Contains, Value = "an" })
            };
            var expression = or.ToExpression();

            // apple starts with "a" and cherry has no "an". banana and mango contain "an" and fail
            // both sides. Avocado's upper-case A fails StartsWith, but it has no "an", so it
            // passes.
            Assert.Equal(new[] { "apple", "cherry", "Avocado" }, Fruits.Where(expression.Compile()));
            Assert.Equal(new[] { "apple", "cherry", "Avocado" }, Fruits.AsQueryable().Where(expression));
            // Both sides share one parameter, so the result is a single-parameter lambda that
            // Queryable.Where accepts.
            Assert.Single(expression.Parameters);
        }

        [Fact]
        public void Or_WithoutRight_ReturnsLeftResult()
        {
            var or = new Or<string> { Left = new StringExpression { Operation = StringOperation.EndsWith, Value = "a" } };

            // With Right unset, only Left decides: banana is the one fruit ending in "a".
            Assert.Equal(new[] { "banana" }, Fruits.Where(or.ToExpression().Compile()));
        }

        [Fact]
        public void StringExpression_HonoursOperationAndIgnoreCase()
        {
            // Contains is case-sensitive by default, so BANANA fails until IgnoreCase is set.
            Assert.Equal(new[] { true, false }, Apply(new StringExpression { Operation = StringOperation.Contains, Value = "an" }, "banana", "BANANA"));
            Assert.Equal(new[] { true, true }, Apply(new StringExpression { Operation = StringOperation.Contains, Value = "an", IgnoreCase = true }, "banana", "BANANA"));
            Assert.Equal(new[] { true, false }, Apply(new StringExpression { Operation = StringOperation.StartsWith, Value = "AP", IgnoreCase = true }, "apple", "grape"));
            Assert.Equal(new[] { true, false }, Apply(new StringExpression { Operation = StringOperation.EndsWith, Value = "PE", IgnoreCase = true }, "grape", "apple"));
            // An operation value outside the enum is refused when the expression is built.
            Assert.Throws<ArgumentOutOfRangeException>(() => new StringExpression { Operation = (StringOperation)42 }.ToExpression());
        }
    }
}
