/*
 * Checks Vector products, unit vectors and spherical angles, Direction cosines and azimuth from
 * angles or Cartesian input, and Projection screen mapping and tile shading. The results are
 * compared with worked values to 12 decimals.
 */
using System;
using SpecialFunctions;
using Xunit;

public class VectorTests
{
    static void Near(double x, double y, double z, Vector v)
    {
        // Near compares each component to 12 decimal places.
        Assert.Equal(x, v.X, 12);
        Assert.Equal(y, v.Y, 12);
        Assert.Equal(z, v.Z, 12);
    }

    [Fact]
    public void Products_AndUnitVectors()
    {
        // x̂ × ŷ = ẑ.
        Near(0, 0, 1, new Vector(1, 0, 0).Rx(new Vector(0, 1, 0)));
        // 1·3 + 2·1 + 3·2 = 11.
        Assert.Equal(11.0, new Vector(1, 2, 3).Rdot(new Vector(3, 1, 2)));
        // |(3,0,4)| = 5, so the unit vector is (0.6, 0, 0.8).
        Near(0.6, 0, 0.8, new Vector(3, 0, 4).Unit());
        Vector zero = new Vector();
        // Making a zero vector unit leaves it at zero instead of dividing by a zero length.
        zero.GoUnit();
        Near(0, 0, 0, zero);
        // The spherical form takes (θ, φ, r): θ = π/2 and φ = π/2 with r = 2 give (0, 2, 0).
        Vector sph = new Vector(Math.PI / 2, Math.PI / 2, 2, true);
        Near(0, 2, 0, sph);
        // (1,0,1) sits 45° from the z axis.
        Assert.Equal(Math.PI / 4, new Vector(1, 0, 1).Theta, 12);
    }

    [Theory]
    [InlineData(1, 1, 0.25)]
    [InlineData(-1, 1, 0.75)]
    [InlineData(-1, -1, 1.25)]
    [InlineData(1, -1, 1.75)]
    [InlineData(0, -1, 1.5)]
    public void Phi_ByQuadrant(double x, double y, double phiOverPi)
    {
        // Phi runs over [0, 2π) by quadrant: (−1,−1) gives 5π/4, and (0,−1) gives 3π/2 rather than
        // −π/2. The z value plays no part.
        Assert.Equal(phiOverPi * Math.PI, new Vector(x, y, 0.5).Phi, 12);
    }

    [Fact]
    public void GetNormal_CrossFallbackAndCollinear()
    {
        Vector b = new Vector(0, 0, 2);
        // With b at the origin, x̂ × ŷ gives +z.
        Near(0, 0, 1, Vector.GetNormal(new Vector(1, 0, 0), new Vector(), new Vector(0, 1, 0)));
        // The first point coincides with b, and the result is still ẑ; b itself is left unchanged.
        Near(0, 0, 1, Vector.GetNormal(new Vector(0, 0, 2), b, new Vector(1, 1, 1)));
        Assert.Equal(2.0, b.Z);
        // Collinear points have no normal, so the zero vector comes back.
        Near(0, 0, 0, Vector.GetNormal(new Vector(1, 1, 1), new Vector(), new Vector(2, 2, 2)));
    }

    [Fact]
    public void Direction_CosinesFromAngles()
    {
        // Direction(azimuth, polar) gives cosines (cos a·sin p, sin a·sin p, cos p).
        Direction d = new Direction(Math.PI / 3, Math.PI / 4);
        Assert.Equal(Math.Cos(Math.PI / 3) * Math.Sin(Math.PI / 4), d.Cos1, 12);
        Assert.Equal(Math.Sin(Math.PI / 3) * Math.Sin(Math.PI / 4), d.Cos2, 12);
        Assert.Equal(Math.Cos(Math.PI / 4), d.Cos3, 12);
        // Update normalizes (0,3,4) to (0, 0.6, 0.8), and the polar angle becomes acos(0.8).
        d.Update(0, 3, 4);
        Near(0, 0.6, 0.8, d);
        Assert.Equal(Math.Acos(0.8), d.Polar, 12);
    }

    [Theory]
    [InlineData(0, -1, 0, 1.5)]
    [InlineData(1, -1, 0, 1.75)]
    public void Direction_AzimuthFromCartesianKeepsSignOfY(double x, double y, double z, double azOverPi)
    {
        // Every way of building a Direction, including Update on an existing one, must keep the
        // sign of y, so (1,−1) gives 7π/4.
        Direction u = new Direction(1, 0, 0);
        u.Update(x, y, z);
        Assert.Equal(azOverPi * Math.PI, new Direction(new Vector(x, y, z)).Azimuth, 12);
        Assert.Equal(azOverPi * Math.PI, new Direction(x, y, z).Azimuth, 12);
        Assert.Equal(azOverPi * Math.PI, u.Azimuth, 12);
        // Going from angles to cosines and back returns the same azimuth.
        Direction back = new Direction(azOverPi * Math.PI, 1.0);
        Assert.Equal(azOverPi * Math.PI, new Direction(back.Cos1, back.Cos2, back.Cos3).Azimuth, 12);
    }

    [Fact]
    public void Projection_ViewAlongX()
    {
        Projection p = new Projection(0, Math.PI / 2);
        // Viewing along x, screen x is 10 + 2·7 = 24 (from y) and screen y is 20 + 3·11 = 53 (from
        // z).
        p.OriginX = 10; p.OriginY = 20; p.ScaleX = 2; p.ScaleY = 3;
        Vector r = new Vector(5, 7, 11);
        Assert.Equal(24.0, p.ProjectionX(r), 12);
        Assert.Equal(53.0, p.ProjectionY(r), 12);
        Assert.Equal(24.0, p.ProjectionX(5, 7, 11), 12);
        Assert.Equal(53.0, p.ProjectionY(5, 7, 11), 12);
        Projection q = new Projection(0.7, 1.1);
        // XY takes (r, θ, φ) and must agree with projecting the same point built as a spherical
        // Vector.
        Complex a = q.XY(2, 0.4, 1.3), b = q.XY(new Vector(0.4, 1.3, 2, true));
        Assert.Equal(b.R, a.R, 12);
        Assert.Equal(b.I, a.I, 12);
    }

    [Fact]
    public void TileProyection_LuminanceAndDegenerateTile()
    {
        Projection p = new Projection(0, Math.PI / 2);
        double s = Math.Sqrt(3) / 2, lum = -1;
        // The tile lies in a vertical plane through the z axis and the direction (√3/2, −0.5, 0),
        // so its normal makes a cosine of 0.5 with the x view axis; at a scale of 256 that gives
        // luminance 64.
        Vector[] tile = { new Vector(), new Vector(0, 0, 1), new Vector(s, -0.5, 1), new Vector(s, -0.5, 0) };
        Complex[] xy = new Complex[4];
        Assert.True(p.TileProyection(256, ref lum, tile, ref xy));
        Assert.Equal(64.0, lum, 9);
        Assert.Equal(p.ProjectionX(tile[2]), xy[2].R);
        Assert.Equal(p.ProjectionY(tile[2]), xy[2].I);
        // All four points lie on the x axis, so the tile has no area: the call returns false and
        // leaves lum and the output array as they were.
        Vector[] flat = { new Vector(), new Vector(1, 0, 0), new Vector(), new Vector(2, 0, 0) };
        Complex[] untouched = new Complex[4];
        lum = -1;
        Assert.False(p.TileProyection(256, ref lum, flat, ref untouched));
        Assert.Equal(-1.0, lum);
        Assert.Null(untouched[0]);
    }
}
