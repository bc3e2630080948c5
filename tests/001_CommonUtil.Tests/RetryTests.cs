/*
 * Checks Retry.Do with a wait of 1 ms between tries.
 */
using System;
using Xunit;

namespace CommonUtil.Tests
{
    public class RetryTests
    {
        [Fact]
        public void RetriesUntilTheCallSucceeds()
        {
            int calls = 0;

            // Calls 1 and 2 throw, and call 3 returns 3, within the limit of 5 tries.
            int result = Retry.Do(() => ++calls < 3 ? throw new InvalidOperationException() : calls, TimeSpan.FromMilliseconds(1), 5);

            Assert.Equal(3, result);
        }

        [Fact]
        public void EveryFailureIsThrownWhenNoTrySucceeds()
        {
            int calls = 0;

            // With a limit of 2 both tries fail, and both exceptions come back inside one
            // AggregateException.
            AggregateException ex = Assert.Throws<AggregateException>(() => Retry.Do(() => { calls++; throw new InvalidOperationException(); }, TimeSpan.FromMilliseconds(1), 2));

            Assert.Equal(2, calls);
            Assert.Equal(2, ex.InnerExceptions.Count);
        }
    }
}
