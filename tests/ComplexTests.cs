/*
 * Exercises the Complex type's arithmetic, its equality and hashing, and its text form, comparing
 * operator forms against the named static methods.
 */
using System;
using SpecialFunctions;
using Xunit;

public class ComplexTests
{
    [Fact]
    public void Arithmetic_OperatorsAndNamedForms()
    {
        Complex a = new Complex(1, 2), b = new Complex(3, -1);
        Assert.True(a + b == new Complex(4, 1));
        Assert.True(Complex.Add(a, b) == new Complex(4, 1));
        // (1+2i)(3−i) = 3 − i + 6i − 2i² = 5 + 5i.
        Assert.True(a * b == new Complex(5, 5));
        Assert.True(Complex.Multiply(a, b) == new Complex(5, 5));
        // e^(iπ/2) is i, so the real part must be zero to 15 decimal places.
        Complex e = Complex.Exp(new Complex(0, Math.PI / 2));
        Assert.Equal(0.0, e.R, 15);
        Assert.Equal(1.0, e.I, 15);
    }

    [Fact]
    public void Equality_OperatorsAndEquals()
    {
        Complex a = new Complex(1.5, -2);
        Assert.True(a == new Complex(1.5, -2));
        Assert.False(a != new Complex(1.5, -2));
        Assert.True(a != new Complex(1.5, 2));
        Assert.True(Complex.IsNotEqual(a, new Complex(0, -2)));
        Assert.True(a.Equals(new Complex(1.5, -2)));
        // Comparing with null gives false rather than throwing.
        Assert.False(a.Equals(null));
        // Two equal values collapse to one set entry, so equal values must also hash alike.
        Assert.Single(new System.Collections.Generic.HashSet<Complex> { a, new Complex(1.5, -2) });
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // German culture uses a comma as its decimal separator, so the expected "1.5" shows that
        // ToString ignores the thread culture. The finally block restores the culture so that
        // later tests are not affected.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Assert.Equal("1.5 + -2i", a.ToString()); }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
    }
}
