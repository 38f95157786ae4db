/*
 * Checks Calculator.EvaluateExpression on precedence, parentheses, unary minus, prefix functions,
 * comparisons, logic and a conditional, and that a seeded RND matches System.Random seeded the
 * same way.
 */
using System;
using InfiniteCave.GameData;
using Xunit;

namespace InfiniteCave.Tests
{
    public class CalculatorTests
    {
        /// <summary>
        /// Worked cases: "10 _ 4 _ 3" gives 3, as left-to-right subtraction 10 − 4 − 3 would; "EXP
        /// 2 3 + 1" gives 9, 2 to the 3rd plus 1; in the "?" cases the first value follows a true
        /// condition and the second a false one.
        /// </summary>
        [Theory]
        [InlineData("2 + 3 * 4", 14)]
        [InlineData("2 * 3 + 4", 10)]
        [InlineData("10 _ 4 _ 3", 3)]
        [InlineData("-3 + 5", 2)]
        [InlineData("( 2 + 3 ) * 4", 20)]
        [InlineData("12 / ( 1 + 2 ) _ 1", 3)]
        [InlineData("EXP 2 3 + 1", 9)]
        [InlineData("MAX 2 5 * 2", 10)]
        [InlineData("3 < 4 and 2 > 1", 1)]
        [InlineData("3 == 4 or 2 != 2", 0)]
        [InlineData("2 > 1 ? 5 7", 5)]
        [InlineData("2 < 1 ? 5 7", 7)]
        public void OperatorsApplyInPriorityOrder(string expression, double expected)
        {
            Assert.Equal(expected, Calculator.EvaluateExpression(expression));
        }

        [Fact]
        public void RandomIsRepeatableWithASeed()
        {
            // The expected value is the first NextDouble of a Random seeded with 42, times 10;
            // evaluating twice with seed 42 must give it both times, to 12 decimal places.
            double expected = new Random(42).NextDouble() * 10;

            Assert.Equal(expected, Calculator.EvaluateExpression("RND * 10", null, 42), 12);
            Assert.Equal(expected, Calculator.EvaluateExpression("RND * 10", null, 42), 12);
        }
    }
}
