/*
 * Checks the argument guards of Condition: every bad argument must raise the exception type named
 * in its assertion, and the matching good arguments must pass without any exception.
 */
using System;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    public class ConditionTests
    {
        [Fact]
        public void GuardsThrowOnBadArguments()
        {
            Assert.Throws<ArgumentNullException>(() => Condition.ArgumentIsNotNull((string)null, "s"));
            // The same null check is also called as an extension method on the value.
            Assert.Throws<ArgumentNullException>(() => ((object)null).ArgumentIsNotNull("o"));
            Assert.Throws<ArgumentException>(() => Condition.ArgumentIs(3, i => i > 5, "i"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Condition.ArgumentIsInRangeIf(-1, false, "i"));
            // Only the element 1 fails the predicate, so one failing element is enough to throw.
            Assert.Throws<ArgumentException>(() => Condition.ArgumentsAre(new[] { 1, 2 }, i => i > 1, "list"));
            Assert.Throws<ArgumentException>(() => Condition.ArgumentsAreNotEmpty(new int[0], "list"));
            Assert.Throws<ArgumentNullException>(() => Condition.ArgumentsAreNotNull(new[] { "a", null }, "list"));
            // A repeated value, here 1 twice, counts as not distinct.
            Assert.Throws<ArgumentException>(() => Condition.ArgumentsAreDistinct(new[] { 1, 1 }, "list"));
            Assert.Throws<InvalidOperationException>(() => Condition.IsValidOperationIf(false, "nein"));
        }

        [Fact]
        public void GuardsPassGoodArguments()
        {
            Condition.ArgumentIsNotNull("s", "s");
            Condition.ArgumentIs(6, i => i > 5, "i");
            Condition.ArgumentsAre(new[] { 2, 3 }, i => i > 1, "list");
            Condition.ArgumentsAreDistinct(new[] { 1, 2 }, "list");
            // The message argument can be left out.
            Condition.IsValidOperationIf(true);
        }
    }
}
