/*
 * Tests the surface, curve and point-array forms: proximity-sorted walks, element lookup on closed
 * and open grids, loading from a text file, and added axes and planes. It also covers tangents and
 * normals. Walks are driven by a first/next pair of calls that refill a caller-supplied four-slot
 * array, and some tests also pass a parameter byte or a form index through ref arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SpecialFunctions;
using Xunit;

public class SpaceFormTests
{
    /// <summary>
    /// A 2×2 grid on the z = 0 plane, except that corner (1,1) is raised to z = 1, which makes it
    /// the only point at a different depth.
    /// </summary>
    static Surface Square(bool closed)
    {
        Surface s = new Surface(2, 2);
        s.SetPoint(0, 0, 0, 0, 0);
        s.SetPoint(1, 0, 1, 0, 0);
        s.SetPoint(0, 1, 0, 1, 0);
        s.SetPoint(1, 1, 1, 1, 1);
        s.Closed = closed;
        return s;
    }

    [Fact]
    public void DoProximitySort_WalksFarthestFirst()
    {
        Surface s = Square(true);
        // Direction(0,0) has cosines (0,0,1), so depth is measured along z.
        s.DoProximitySort(new Direction(0.0, 0.0));
        Assert.Equal(0.0, s.CurrentProximity(true));
        Vector[] e = new Vector[4];
        List<Vector> seen = new List<Vector>();
        // e[0] is each element's anchor point; the loop ends when the walk reports false.
        for (bool ok = s.GetFirstElement(ref e); ok; ok = s.GetNextElement(ref e))
            seen.Add(e[0]);
        Assert.Equal(4, seen.Count);
        // Elements hold the grid's own Vector objects, and the raised corner (1,1) comes last
        // because the walk goes from farthest to nearest.
        Assert.Same(s.GetPoint(1, 1), seen[3]);
        // Once the walk is done, the proximity reads 1, the z of the raised corner.
        Assert.Equal(1.0, s.CurrentProximity(false));
    }

    [Fact]
    public void OpenSurface_WalksEveryElementUpToTheNearest()
    {
        Surface s = Square(false);
        s.DoProximitySort(new Direction(0.0, 0.0));
        Vector[] e = new Vector[4];
        byte param = 0;
        int count = 0;
        for (bool ok = s.GetFirstElement(ref e); ok; ok = s.GetNextElement(ref e))
            count++;
        Assert.Equal(4, count);
        // After the loop, e still holds the last element, which is the nearest corner.
        Assert.Same(s.GetPoint(1, 1), e[0]);
        count = 0;
        // The overload that passes a parameter byte walks the same four elements.
        for (bool ok = s.GetFirstElement(ref e, ref param); ok; ok = s.GetNextElement(ref e, ref param))
            count++;
        Assert.Equal(4, count);
    }

    [Fact]
    public void GetElement_ClosedWrapsOpenCollapses()
    {
        Vector[] e = new Vector[4];
        Surface closed = Square(true);
        // On a closed grid, indices past the last row or column wrap to 0: e[1] = (0,1), e[2] =
        // (0,0) and e[3] = (1,0).
        Assert.True(closed.GetElement(1, 1, ref e));
        Assert.Same(closed.GetPoint(0, 1), e[1]);
        Assert.Same(closed.GetPoint(0, 0), e[2]);
        Assert.Same(closed.GetPoint(1, 0), e[3]);
        Surface open = Square(false);
        // On an open grid, the missing neighbours all collapse onto the anchor point itself.
        Assert.True(open.GetElement(1, 1, ref e));
        Assert.Same(open.GetPoint(1, 1), e[1]);
        Assert.Same(open.GetPoint(1, 1), e[2]);
        Assert.Same(open.GetPoint(1, 1), e[3]);
        // A row index outside the grid makes the call return false.
        Assert.False(open.GetElement(2, 0, ref e));
    }

    [Fact]
    public void WorldWalk_MergesFormsFarthestFirst()
    {
        PointArray a = new PointArray(2), b = new PointArray(2);
        a.SetPoint(0, 0, 0, 0, 0); a.SetPoint(1, 0, 2, 0, 0);
        b.SetPoint(0, 0, 3, 0, 0); b.SetPoint(1, 0, 1, 0, 0);
        // Projection(0, π/2) views along x, so a larger x is nearer and the merged walk goes in
        // rising x.
        Projection p = new Projection(0, Math.PI / 2);
        SpaceForm[] world = { a, b };
        Vector[] e = new Vector[4];
        int idx = 0;
        List<double> xs = new List<double>();
        // idx reports which form supplied the element; xs keeps the order in which each x first
        // appears, across both forms.
        for (bool ok = p.GetFirstWorldPoint(world, ref e, ref idx); ok; ok = p.GetNextWorldPoint(world, ref e, ref idx))
            if (!xs.Contains(e[0].X)) xs.Add(e[0].X);
        Assert.Equal(new double[] { 0, 1, 2, 3 }, xs);
    }

    [Fact]
    public void WorldWalk_ParamBoundaryIsInverted()
    {
        // A closed three-point curve: the first two points carry param 1 and the last carries
        // param 2.
        Curve c = new Curve(3, true);
        c.SetPoint(0, 0, 0, 0, 0, 1);
        c.SetPoint(1, 0, 1, 0, 0, 1);
        c.SetPoint(2, 0, 2, 0, 0, 2);
        Projection p = new Projection(0, Math.PI / 2);
        SpaceForm[] world = { c };
        Vector[] e = new Vector[4];
        byte param = 0;
        int idx = 0;
        List<byte> got = new List<byte>();
        for (bool ok = p.GetFirstWorldPoint(world, ref e, ref param, ref idx); ok; ok = p.GetNextWorldPoint(world, ref e, ref param, ref idx))
            got.Add(param);
        // The walk reports 1, then 253 (255^2) and 254 (255^1); the bitwise-inverted values mark
        // the elements that span a change of param.
        Assert.Equal(new byte[] { 1, 255 ^ 2, 255 ^ 1 }, got);
    }

    [Fact]
    public void Init_WithParamsKeepsOneColumnForCurves()
    {
        // A curve keeps a single column whatever second size is requested, and its param array has
        // that one column too.
        SpaceForm f = new SpaceForm(3, 2, true, SpaceForm.Curve);
        Assert.Equal(1, f.Dim2);
        Assert.Equal(1, f.ParamArray.GetLength(1));
        // Column 1 does not exist for a curve, so SetPoint refuses it; row 2 of column 0 is
        // accepted with param 4.
        Assert.False(f.SetPoint(0, 1, 1, 2, 3, 4));
        Assert.True(f.SetPoint(2, 0, 1, 2, 3, 4));
    }

    [Fact]
    public void FileConstructor_ReadsColumnsAndParam()
    {
        string path = Path.GetTempFileName();
        try
        {
            // Rows are signed fixed-point values separated by commas and ended by CRLF; three
            // columns give x, y, z, and these four rows load as a grid with Dim1 of 2.
            File.WriteAllText(path, "+0.0000,+0.0000,+0.0000\r\n+1.0000,+0.0000,+0.0000\r\n+0.0000,+1.0000,+0.0000\r\n+1.0000,+1.0000,+0.5000\r\n");
            Surface s = new Surface(path, false);
            Assert.Null(s.LastException);
            Assert.Equal(2, s.Dim1);
            Assert.Equal(0.5, s.GetPoint(1, 1).Z);
            Assert.Null(s.ParamArray);
            // A fourth column is read as a byte param, so 3 and 7 end up in the param array.
            File.WriteAllText(path, "+0.0000,+0.0000,+0.0000,+3.0000\r\n+1.0000,-2.5000,+0.0000,+7.0000\r\n");
            Curve c = new Curve(path, false);
            Assert.Null(c.LastException);
            Assert.Equal(-2.5, c.GetPoint(1, 0).Y);
            Assert.Equal(new byte[,] { { 3 }, { 7 } }, c.ParamArray);
        }
        finally { File.Delete(path); }
        // Once the file is gone, construction still returns a form and stores the failure in
        // LastException.
        Assert.NotNull(new Surface(path, false).LastException);
    }

    [Fact]
    public void AddAxis_AppendsThreeOpenAxesAndLabels()
    {
        Surface s = Square(true);
        // The result is a new array: the surface stays at index 0, followed by three open axis
        // curves and a 53-point set of labels.
        SpaceForm[] w = s.AddAxis();
        Assert.Equal(5, w.Length);
        Assert.Same(s, w[0]);
        Assert.Equal(SpaceForm.Curve, w[1].SfType);
        Assert.Equal(SpaceForm.Points, w[4].SfType);
        Assert.Equal(53, w[4].Dim1);
        for (int i = 1; i < 5; i++)
        {
            Assert.False(w[i].Closed);
            for (int m = 0; m < w[i].Dim1; m++)
                Assert.NotNull(w[i].GetPoint(m, 0));
        }
    }

    [Fact]
    public void AddPlane_AppendsPointsOnThePlane()
    {
        Surface s = Square(true);
        SpaceForm[] w = null;
        Direction d = new Direction(0.4, 0.3);
        // Passing a null array makes AddPlane create one; the second call appends, so the array
        // holds the surface plus two planes.
        s.AddPlane(ref w, d, 0.5);
        s.AddPlane(ref w, new Direction(0.1, 1.5), 0.2);
        Assert.Equal(3, w.Length);
        Assert.False(w[1].Closed);
        for (int m = 0; m < 2; m++)
            for (int n = 0; n < 2; n++)
            {
                Vector v = w[1].GetPoint(m, n);
                // Each point of the first plane satisfies x·cos1 + y·cos2 + z·cos3 = 0.5, the
                // plane offset that was passed.
                Assert.Equal(0.5, v.X * d.Cos1 + v.Y * d.Cos2 + v.Z * d.Cos3, 12);
            }
    }

    [Fact]
    public void TangentAndNormal()
    {
        Curve c = new Curve(3);
        c.SetPoint(0, 0, 0, 0, 0);
        c.SetPoint(1, 0, 2, 0, 0);
        c.SetPoint(2, 0, 2, 3, 0);
        // From (0,0,0) toward (2,0,0), the unit tangent is (1,0,0).
        Assert.Equal(1.0, c.GetTangent(0).X);
        // At the last point, the tangent runs back to the first point: (0,0,0) − (2,3,0) =
        // (−2,−3,0), whose x is −2/√13 once normalized.
        Assert.Equal(-2 / Math.Sqrt(13), c.GetTangent(2).X, 12);
        Surface s = new Surface(2, 2);
        s.SetPoint(0, 0, 0, 0, 1);
        s.SetPoint(1, 0, 1, 0, 1);
        s.SetPoint(0, 1, 0, 1, 1);
        s.SetPoint(1, 1, 0, 1, 1);
        // All four points lie on z = 1, so the normal at (0,0) is +z; point (1,1) repeats (0,1),
        // which tilts the normal there to a y of 1/√2.
        Assert.Equal(1.0, s.GetNormal(0, 0).Z, 12);
        Assert.Equal(1 / Math.Sqrt(2), s.GetNormal(1, 1).Y, 12);
    }
}
