/*
 * Checks the integer and floating forms of the factorial, variation, combination and productorial
 * helpers against hand-worked values. Each helper is called directly with small arguments, along
 * with its edge cases: an empty range, m equal to zero or to n, and m larger than n.
 */
using SpecialFunctions;
using Xunit;

public class CombinatorialsTests
{
    [Theory]
    [InlineData(0, 1L)]
    [InlineData(5, 120L)]
    [InlineData(20, 2432902008176640000L)]
    public void Factorial_LongAndDouble(int n, long expected)
    {
        Assert.Equal(expected, Combinatorials.Factorial(n));
        // The tolerance scales with the expected value: at n = 20 it is about 2.4, while at n = 0
        // it shrinks to 1e-15.
        Assert.Equal(expected, Combinatorials.FactorialDbl(n), 1e-15 * expected);
    }

    [Theory]
    [InlineData(5, 2, 20L, 10L)]
    [InlineData(5, 0, 1L, 1L)]
    [InlineData(6, 6, 720L, 1L)]
    public void VariationAndCombination_AllForms(int n, int m, long v, long c)
    {
        Assert.Equal(v, Combinatorials.Variation(n, m));
        Assert.Equal(v, Combinatorials.VariationDbl(n, m));
        Assert.Equal(c, Combinatorials.Combination(n, m));
        Assert.Equal(c, Combinatorials.CombinationDbl(n, m), 12);
    }

    [Fact]
    public void Combination_PastTheLongVariation()
    {
        // 30!/15! is about 2.0e20, past the long range, yet the combination must still come out
        // exact.
        Assert.Equal(155117520L, Combinatorials.Combination(30, 15));
    }

    [Fact]
    public void Variation_MLargerThanN_GivesSentinel()
    {
        // When m exceeds n, both forms return -1 instead of throwing.
        Assert.Equal(-1L, Combinatorials.Variation(2, 3));
        Assert.Equal(-1.0, Combinatorials.VariationDbl(2, 3));
    }

    [Fact]
    public void Productorials_EmptyRangeIsOne()
    {
        // 3·4·5 = 60; a range whose lower bound passes its upper bound is an empty product, so it
        // gives 1.
        Assert.Equal(60L, Combinatorials.Productorial(3, 5));
        Assert.Equal(1L, Combinatorials.Productorial(6, 5));
        Assert.Equal(1.0, Combinatorials.ProductorialDbl(6, 5));
    }

    [Theory]
    [InlineData(4, 5, 1, 2, 10.0)]
    [InlineData(4, 5, 1, 4, 20.0 / 24.0)]
    [InlineData(2, 5, 3, 4, 10.0)]
    public void ProductorialDivision_PairsAndLeftovers(int mMin, int mMax, int nMin, int nMax, double expected)
    {
        // Worked cases: (4·5)/(1·2) = 10; (4·5)/(1·2·3·4) = 20/24; (2·3·4·5)/(3·4) = 10, where the
        // numerator has extra factors left over.
        Assert.Equal(expected, Combinatorials.ProductorialDivision(mMin, mMax, nMin, nMax), 12);
    }
}
