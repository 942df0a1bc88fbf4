/*
 * Checks the spherical harmonics against tabulated orthonormal values and checks the normalized
 * Legendre polynomials against closed forms. One test also switches the degree and order between
 * calls, so a cached coefficient set must follow them.
 */
using System;
using SpecialFunctions;
using Xunit;

public class LegendreTests
{
    /// <summary>
    /// Y(0,0) is 1/√(4π). Each m/−m pair keeps the imaginary part for m = 1 and flips it for m = 2,
    /// as Y(n,−m) = (−1)^m·conj(Y(n,m)) requires. Degree 25 is held to a looser tolerance.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0.3, 0.2, 0.282094791773878, 0.0, 1e-9)]
    [InlineData(1, 1, 0.7, 0.4, -0.205003715659536, -0.0866741807969783, 1e-9)]
    [InlineData(1, -1, 0.7, 0.4, 0.205003715659536, -0.0866741807969783, 1e-9)]
    [InlineData(2, 0, 0.5, 0.0, 0.413305967562208, 0.0, 1e-9)]
    [InlineData(3, 2, 0.7, 0.4, 0.226012177980329, 0.232710852811476, 1e-9)]
    [InlineData(3, -2, 0.7, 0.4, 0.226012177980329, -0.232710852811476, 1e-9)]
    [InlineData(5, 3, 1.1, 2.0, -0.200262477406235, 0.0582776208272629, 1e-9)]
    [InlineData(10, 4, 0.9, 1.3, -0.177971600012604, 0.335590701992963, 1e-9)]
    [InlineData(25, 0, 0.3, 0.0, 0.493787802424156, 0.0, 1e-6)]
    public void Y_MatchesOrthonormalHarmonic(int n, int m, double theta, double phi, double re, double im, double tol)
    {
        Complex y = new SphericalHarmonics().Y(n, m, theta, phi);
        Assert.Equal(re, y.R, tol);
        Assert.Equal(im, y.I, tol);
    }

    [Fact]
    public void Y_CacheFollowsDegreeAndOrder()
    {
        SphericalHarmonics sph = new SphericalHarmonics();
        // The call with (2,1) in between changes degree and order, so a repeat of (3,2) must give
        // back exactly the first value.
        Complex first = sph.Y(3, 2, 0.7, 0.4);
        Assert.Equal(-0.350605374845993, sph.Y(2, 1, 0.7, 0.4).R, 12);
        Assert.True(first == sph.Y(3, 2, 0.7, 0.4));
    }

    [Fact]
    public void Polynomials_AreNormalized()
    {
        Legendre lg = new Legendre();
        // P2(0.5) = (3·0.25 − 1)/2 = −0.125, scaled by √(5/4π).
        Assert.Equal(Math.Sqrt(5 / (4 * Math.PI)) * (3 * 0.25 - 1) / 2, lg.Polynomials(2, 0.5), 12);
        Assert.Equal(lg.Polynomials(4, 0.3), lg.AssocPolynomials(4, 0, 0.3));
        // An order above the degree gives zero.
        Assert.Equal(0.0, lg.AssocPolynomials(2, 3, 0.5));
        // For m = 1 the Condon-Shortley sign makes the value negative; √(1 − 0.25) = √0.75 is the
        // (1 − u²)^(m/2) factor.
        Assert.Equal(-Math.Sqrt(15 / (8 * Math.PI)) * 0.5 * Math.Sqrt(0.75), lg.AssocPolynomials(2, 1, 0.5), 12);
    }
}
