/*
 * Holds a grid of 3D Vectors, Dim1 rows by Dim2 columns, with an optional byte per point. sfType
 * tags the grid as points, a curve or a surface. Forms are filled by SetPoint or by the file
 * constructor, which sizes the grid through Init and then parses fixed-width values.
 * DoProximitySort ranks every point by its Rdot against a Direction, and
 * GetFirstElement/GetNextElement then walk that order through the shared cursor arrPtr, so the
 * sort must run before the walk. AddAxis builds axis curves and marker points scaled to a form,
 * and the Curve and Surface subclasses add tangents, normals and a plane fitted to the form's
 * bounding box.
 */
namespace SpecialFunctions
{
	using System;
	using System.IO;

    /// <summary>
    /// sfType is compared by order (Points 0 &lt; Curve 1 &lt; Surface 2), so in GetElement a point
    /// element gets one vertex, a curve element two and a surface element four.
    /// </summary>
    public class SpaceForm
	{
        //*****************
        //--Public Members
        //*****************
        //--Constructors
        public SpaceForm(){}
        /// <summary>
        /// Both sizing constructors defer to Init; this one passes withParams false, so paramArray
        /// stays null.
        /// </summary>
        public SpaceForm(int d1, int d2, int sftype)
        {
            Init(d1, d2, false, sftype);
        }
        public SpaceForm(int d1, int d2, bool withParams, int sftype)
        {
            Init(d1, d2, withParams, sftype);
        }

        //--Properties
        public int Alpha
        {
            get{return alpha;}
            set{alpha = value;}
        }
        public string LastException {get{return lastException;}}

        public int SfType
        {
            get{return sfType;}
            set{sfType = value;}
        }
        /// <summary>
        /// Type codes stored in sfType; the code compares them with &lt; and &gt;, so their order
        /// matters.
        /// </summary>
        public static int Points {get{return 0;}}
        public static int Curve {get{return 1;}}
        public static int Surface {get{return 2;}}

        /// <summary>
        /// Returns the grid array itself, so writes through it skip SetPoint's range check.
        /// </summary>
        public Vector[,] VectorArray{get{return vArray;}}

        /// <summary>
        /// Null unless the form was sized with withParams true.
        /// </summary>
        public byte[,] ParamArray{get{return paramArray;}}

        // Dim1 is the number of rows and Dim2 the number of columns in vArray
        public int Dim1 {get{return dim1;}}
        public int Dim2 {get{return dim2;}}

        // If closed = true, sfType > 0, and vArray = [1..x1][1..x2], then element[3] connects
        // [x1][x2] with [1][1], [x1] with [1], and [x2] with [1]
        public bool Closed
        {
            get{return closed;}
            set{closed = value;}
        }
		
        //--Methods
        public bool SetPoint(int m, int n, Vector r)
        {
            // Out-of-range indices, negative ones included, are rejected with false and nothing is
            // stored.
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) return false;
            vArray[m, n] = r;
            return true;
        }

        /// <summary>
        /// Also writes paramArray, which exists only when Init ran with withParams true.
        /// </summary>
        public bool SetPoint(int m, int n, Vector r, byte param)
        {
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) return false;
            vArray[m, n] = r;
            paramArray[m, n] = param;
            return true;
        }

        public bool SetPoint(int m, int n, double x, double y, double z)
        {
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) return false;
            vArray[m, n] = new Vector(x, y, z);
            return true;
        }
        
        public bool SetPoint(int m, int n, double x, double y, double z, byte param)
        {
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) return false;
            vArray[m, n] = new Vector(x, y, z);
            paramArray[m, n] = param;
            return true;
        }
        
        public Vector GetPoint(int m, int n)
        {
            // Out of range yields a default-constructed Vector instead of an exception.
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) 
            {
                Vector r0 = new Vector();
                return r0;
            }
            return vArray[m, n];
        }

        /// <summary>
        /// Sorts all points ascending by sight.Rdot. The return value is the number of bubble-sort
        /// passes that swapped anything: 0 for input already in order, and Dim1 * Dim2 if no pass
        /// came out clean.
        /// </summary>
        public int DoProximitySort(Direction sight)
        {
            proximity = new double[Dim1 * Dim2];

            proximitySort = new int[Dim1 * Dim2];

            for (int m = 0; m < Dim1; m++)
            {
                for (int n = 0; n < Dim2; n++)
                {
                    // The flat index is column-major, n * Dim1 + m, and GetNextElement decodes it
                    // with z % Dim1 and z / Dim1; with Dim1 = 4, point [1, 2] gets index 9.
                    proximity[n * Dim1 + m] = sight.Rdot(VectorArray[m, n]);
                    // proximitySort starts as the identity and is swapped in step with proximity,
                    // so after sorting, entry i names the point whose value sits in proximity[i].
                    proximitySort[n * Dim1 + m] = n * Dim1 + m;
                }
            }

            int si, k;
            double pmax;
            bool swapped = false;
            // Each pass moves the largest remaining value to the end; a pass with no swap means
            // the order is final, so the loop stops early.
            for (k = 0; k < Dim1 * Dim2; k++)
            {
                swapped = false;
                for (int n = 1; n < Dim1 * Dim2; n++)
                {
                    if (proximity[n - 1] > proximity[n])
                    {
                        pmax = proximity[n - 1];
                        proximity[n - 1] = proximity[n];
                        proximity[n] = pmax;
                        si = proximitySort[n - 1];
                        proximitySort[n - 1] = proximitySort[n];
                        proximitySort[n] = si;
                        swapped = true;
                    }
                }
                if (!swapped) break;
            }
            return k;
        }

        /// <summary>
        /// element[0] gets point [m, n]. Depending on the type, element[1] gets the next-row point,
        /// and element[2] and element[3] get the diagonal and next-column points. element must
        /// therefore hold at least 1, 2 or 4 slots for Points, Curve or Surface, and slots beyond
        /// the type are left untouched.
        /// </summary>
        public bool GetElement(int m, int n, ref Vector[] element)
        {
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0 || element == null) return false;
            // Closed forms wrap with modulo: with Dim1 = 4 and m = 3, the next row is (3 + 1) % 4
            // = 0.
            if (closed)
            {
                element[0] = VectorArray[m, n];
                if (sfType > Points) element[1] = VectorArray[(m + 1) % Dim1, n];
                if (sfType > Curve)
                {
                    element[2] = VectorArray[(m + 1) % Dim1, (n + 1) % Dim2];
                    element[3] = VectorArray[m, (n + 1) % Dim2];
                }
            }
            else
            {
                // Open forms clamp at the last row or column instead, so edge elements repeat a
                // vertex and collapse: with Dim1 = 4 and m = 3, element[1] is [3, n] again.
                element[0] = VectorArray[m, n];
                if (sfType > Points) element[1] = VectorArray[(m + 1 >= Dim1 ? m : m + 1), n];
                if (sfType > Curve)
                {
                    element[2] = VectorArray[(m + 1 >= Dim1 ? m : m + 1), (n + 1 >= Dim2 ? n : n + 1)];
                    element[3] = VectorArray[m, (n + 1 >= Dim2 ? n : n + 1)];
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the sorted value at the cursor without moving it. After GetNextElement has run,
        /// arrPtr already points past the element just returned, so this is the value of the next
        /// one. Past the end it stays at the last, largest value.
        /// </summary>
        public double CurrentProximity(bool initialize)
        {
            if (initialize) arrPtr = 0;
            if (arrPtr >= Dim1 * Dim2)
            {
                return proximity[Dim1 * Dim2 - 1];
            }
            return proximity[arrPtr];
        }

        /// <summary>
        /// Rewinds the shared cursor and returns the first element in proximity order.
        /// </summary>
        public bool GetFirstElement(ref Vector[] element)
        {
            arrPtr = 0;
            return GetNextElement(ref element);
        }
        /// <summary>
        /// Walks the elements in sorted order, starting wherever arrPtr stands, so DoProximitySort
        /// must run first. Open forms walk all Dim1 * Dim2 elements too; GetElement collapses
        /// their open edges.
        /// </summary>
        public bool GetNextElement(ref Vector[] element)
        {
            if (arrPtr >= Dim1 * Dim2) return false;

            // Decodes the column-major index stored by DoProximitySort; with Dim1 = 4, z = 9 gives
            // m = 1, n = 2.
            int z = proximitySort[arrPtr];
            int m = z % Dim1;
            int n = z / Dim1;

            // The cursor advances before GetElement, so a refused entry is not tried again.
            arrPtr++;

            if (GetElement(m, n, ref element))
            {
                return true;
            }
            // With m and n in range, GetElement refuses only a null element array; the walk then
            // recurses through the remaining entries and ends with false.
            return GetNextElement(ref element);
        }

        /// <summary>
        /// Same walk as the single-argument pair, also handing out a param byte for each element.
        /// </summary>
        public bool GetFirstElement(ref Vector[] element, ref byte param)
        {
            arrPtr = 0;
            return GetNextElement(ref element, ref param);
        }

        public bool GetNextElement(ref Vector[] element, ref byte param)
        {
            if (arrPtr >= Dim1 * Dim2) return false;

            int z = proximitySort[arrPtr];
            int m = z % Dim1;
            int n = z / Dim1;
            // param is left as passed in when the form has no paramArray.
            if (ParamArray != null)
            {
                // The param is taken from the next row, wrapping with modulo even on open forms.
                // When it differs from the point's own byte it is complemented with 255 ^, so a
                // point holding 10 beside one holding 20 gives 20 ^ 255 = 235; equal neighbours
                // pass the value through unchanged.
                param = ParamArray[(m + 1) % Dim1, n % Dim2];
                if (param != ParamArray[m, n]) 
                {
                    param = (byte)(255 ^ param);
                }
            }

            arrPtr++;

            if (GetElement(m, n, ref element))
            {
                return true;
            }
            return GetNextElement(ref element, ref param);
        }

        /// <summary>
        /// Returns this form followed by the four axis forms; this form itself is not altered.
        /// </summary>
        public SpaceForm[] AddAxis()
        {
            return AddAxis(this);
        }

        public static SpaceForm[] AddAxis(SpaceForm sp0)
        {
            SpaceForm[] spArray = new SpaceForm[1];
            spArray[0] = sp0;
            return AddAxis(spArray);
        }

        /// <summary>
        /// Returns a new array of K + 4 forms: the K inputs, then curves for the x, y and z axes at
        /// K, K + 1 and K + 2, and at K + 3 one point form holding marker points near each axis
        /// tip. Only wsfp[0] sets the scale, so wsfp must hold at least one form.
        /// </summary>
        public static SpaceForm[] AddAxis(SpaceForm[] wsfp)
        {
            int m, n;

            int K = wsfp.Length;

            SpaceForm[] wsp = new SpaceForm[K + 4];
            for (m = 0; m < K; m++)
            {
                wsp[m] = wsfp[m];
            }

            SpaceForm sp0 = wsp[0];

            int nPts = 53;
            // 53 is exactly the number of marker points the three marker loops below add: 17, 13
            // and 23.
            wsp[K + 3] = new SpaceForm(nPts, 1, SpaceForm.Points);

            // After the loop, rMax is the largest Mod of any point in the first form and rMean is
            // the mean Mod, before it is rescaled.
            double rMax = -1.0E+10;
            double rMean = 0.0;

            for (m = 0; m < sp0.Dim1; m++)
            {
                for (n = 0; n < sp0.Dim2; n++)
                {
                    double r = sp0.vArray[m, n].Mod();
                    rMean += r;
                    if (r > rMax) rMax = r;
                }
            }
            rMean = rMean / (sp0.Dim1 * sp0.Dim2);
            // The sum is turned into a scale length: rMean = sqrt(4π * mean² / (Dim1 * Dim2)). For a
            // 10 x 10 surface with mean radius 1 this gives about 0.354.
            rMean = Math.Sqrt(4 * Math.PI * rMean * rMean / sp0.Dim1 / sp0.Dim2);
            // delta sizes the markers: for Dim1 = 10 and rMean 0.354 it is about 0.0177.
            double delta = sp0.Dim1 * rMean / 200;
            // nTicks is the step count of each arrowhead stroke and k the number of shaft points.
            // With rMax = 1 and rMean = 0.354: nTicks = (int)1.69 / 6 + 1 = 1, k = (int)3.39 = 3,
            // and nPts = 3 + 6 = 9.
            int nTicks = (int)(0.6 * rMax / rMean) / 6 + 1;
            int k = (int)(1.2 * rMax / rMean);
            // nPts equals the k shaft points plus six strokes of nTicks points written below, so
            // every slot of the axis curve is filled.
            nPts = k + 6 * nTicks;
            wsp[K] = new SpaceForm(nPts, 1, SpaceForm.Curve);
            double z0 = 0.0, y0 = 0.0, x0 = 0.0;
            double x = x0, y = y0, z = z0;
            // Shaft: k points from the origin along x, one rMean apart, which leaves x at k *
            // rMean for the tip.
            for (m = 0; m < k; m++)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                x = x + rMean;
            }
            // Six strokes of nTicks points draw two arrowhead fins at the tip, one in the xy plane
            // and one in the xz plane. Each stroke records the current point before moving, so
            // with nTicks = 1 the fin corners lie at x = (k - 1) * rMean, ±rMean / 4 off the axis.
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                x = x - rMean;
                y = y + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                y = y - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                x = x + rMean;
                y = y + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                x = x - rMean;
                z = z + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                z = z - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K].SetPoint(m, 0, x, y, z);
                m++;
                x = x + rMean;
                z = z + rMean / 4;
            }

            // The x marker sits just short of the tip, below the axis at z = -8 * delta.
            x = x - 7 * delta;

            z = -8 * delta;
            int ix = 0;
            // Seven columns plus a vertical pair at each end draw two crossing diagonals 6 * delta
            // wide and tall. At m = 3 the diagonals meet, so only one point is added there, giving
            // 17 points.
            for (m = 0; m < 7; m++)
            {
                if (m == 0) 
                {
                    wsp[K + 3].SetPoint(ix, 0, x, 0.0, z + 3 * delta); ix++;
                    wsp[K + 3].SetPoint(ix, 0, x, 0.0, z - 3 * delta); ix++;
                    x = x + delta;
                }
                wsp[K + 3].SetPoint(ix, 0, x + m * delta, 0.0, z + (3 - m) * delta); ix++;
                if (m != 3) { wsp[K + 3].SetPoint(ix, 0, x + m * delta, 0.0, z + (m - 3) * delta); ix++; }
                if (m == 6) 
                {
                    x = x + delta;
                    wsp[K + 3].SetPoint(ix, 0, x + m * delta, 0.0, z + 3 * delta); ix++;
                    wsp[K + 3].SetPoint(ix, 0, x + m * delta, 0.0, z + -3 * delta); ix++;
                }
            }

            // The y-axis curve is built the same way along y, with fins in the yz and xy planes;
            // ix keeps counting, so its marker points follow the x ones.
            wsp[K + 1] = new SpaceForm(nPts, 1, SpaceForm.Curve);
            x0 = 0.0; y0 = 0.0; z0 = 0.0;
            x = x0; y = y0; z = z0;
            for (m = 0; m < k; m++)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                y = y + rMean;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                y = y - rMean;
                z = z + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                z = z - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                y = y + rMean;
                z = z + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                y = y - rMean;
                x = x + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                x = x - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 1].SetPoint(m, 0, x, y, z);
                m++;
                y = y + rMean;
                x = x + rMean / 4;
            }

            y = y - 7 * delta;

            z = -8 * delta;
            // The y marker has a full diagonal rising from z - 3 * delta to z + 3 * delta and a
            // half diagonal from the top left that stops at m = 2, plus end points: 13 points in
            // all.
            for (m = 0; m < 7; m++)
            {
                if (m == 0)
                {
                    wsp[K + 3].SetPoint(ix, 0, 0.0, y, z + 3 * delta); ix++;
                    wsp[K + 3].SetPoint(ix, 0, 0.0, y, z - 3 * delta); ix++;
                    y = y + delta;
                }
                if (m < 3) { wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + (3 - m) * delta); ix++; }
                wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + (m - 3) * delta); ix++;
                if (m == 6) 
                {
                    y = y + delta;
                    wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + 3 * delta); ix++;
                }
            }

            wsp[K + 2] = new SpaceForm(nPts, 1, SpaceForm.Curve);
            x0 = 0.0; y0 = 0.0; z0 = 0.0;
            x = x0; y = y0; z = z0;
            for (m = 0; m < k; m++)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                z = z + rMean;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                z = z - rMean;
                x = x + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                x = x - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                z = z + rMean;
                x = x + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                z = z - rMean;
                y = y + rMean / 4;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                y = y - rMean / 2;
            }
            for (n = m; m < n + nTicks;)
            {
                wsp[K + 2].SetPoint(m, 0, x, y, z);
                m++;
                z = z + rMean;
                y = y + rMean / 4;
            }

            // The z marker sits beside the z tip at y = 4 * delta. Each of seven columns adds a
            // top, a diagonal and a bottom point, with one extra point at each end: 23 points.
            z = z - 7 * delta;

            y = 4 * delta;
            z = z + delta;
            for (m = 0; m < 7; m++)
            {
                if (m == 0) { wsp[K + 3].SetPoint(ix, 0, 0.0, y, z + 5 * delta); ix++; }
                wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + 6 * delta); ix++;
                wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + m * delta); ix++;
                wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z); ix++;
                if (m == 6) { wsp[K + 3].SetPoint(ix, 0, 0.0, y + m * delta, z + 1 * delta); ix++; }
            }

            // The axis and marker forms are marked open so GetElement clamps instead of joining
            // the last point back to the first.
            for (m = K; m < K + 4; m++) wsp[m].Closed = false;
            return wsp;
        }

        //*******************
        //--Private Members
        //*******************
        private string lastException;
        /// <summary>
        /// Sorted point indices from DoProximitySort, in the column-major n * Dim1 + m form.
        /// </summary>
        private int[] proximitySort;
        private int alpha = 255;
        private int dim1 = 0;
        private int dim2 = 0;
        private int sfType = 0;
        private Vector[,] vArray;
        private byte[,] paramArray;
        /// <summary>
        /// Defaults to true, so GetElement wraps the grid unless Closed is set false.
        /// </summary>
        private bool closed = true;
        /// <summary>
        /// Cursor shared by the element walk and CurrentProximity.
        /// </summary>
        private int arrPtr = 0;
        /// <summary>
        /// Rdot values sorted ascending and index-aligned with proximitySort.
        /// </summary>
        private double[] proximity;
		
        //--Constructors
        public SpaceForm(string filePath, bool Spherical, int sftype)
        {
            // Any failure while reading or parsing is caught and its message kept in
            // LastException; the form keeps whatever Init and SetPoint had done up to that point.
            try
            {
                StreamReader sr = new StreamReader(filePath);
                string s = sr.ReadToEnd();
                sr.Close();

                int nCols = 0;
                int nVector_data = 0;
                int m = 0;
                char[] tripChars = {',', '\r'};
                // Counts the commas on the first line, up to its first '\r', so nCols is that
                // count plus one. A text with no '\r' makes IndexOfAny return -1, Substring
                // throws, and the message lands in lastException.
                do
                {
                    m = s.IndexOfAny(tripChars, m + 1);
                    if (s.Substring(m, 1).Equals(",")) { nCols++; }
                }
                while (!(s.Substring(m, 1).Equals("\r")));

                nCols++;

                // Every ',' and '\r' after the first character ends one value, so (separators + 1)
                // / nCols is the row count. For "a,b,c\r\nd,e,f" that is (5 + 1) / 3 = 2; a
                // trailing "\r\n" makes it 7 / 3, still 2 after integer division.
                m = 0;
                while ((m = s.IndexOfAny(tripChars, m+1)) >= 0) nVector_data++;
                nVector_data++;
                nVector_data = nVector_data / nCols;
                int dim = nVector_data;

                // Points and curves take one row per line. A surface assumes a square grid, so 100
                // lines give 10 x 10, and lines past the largest square are not read.
                if (sftype < SpaceForm.Surface) Init(dim, 1, (nCols > 3), sftype);
                else
                {
                    dim = (int)Math.Sqrt(dim);
                    Init(dim, dim, (nCols > 3), sftype);
                }

                m = 0;
                // Lines fill the grid row by row, with ix2 changing fastest.
                for (int ix1 = 0; ix1 < Dim1; ix1++)
                {
                    for (int ix2 = 0; ix2 < Dim2; ix2++)
                    {
                        double[] v0 = new double[nCols];
                        int mx = 0;
                        for (; ;)
                        {
                            // Each value is read as exactly 7 characters from its start, in
                            // invariant number format, so values must be fixed width; the scan
                            // then jumps past the next comma.
                            v0[mx] = double.Parse(s.Substring(m, 7), System.Globalization.NumberFormatInfo.InvariantInfo);

                            if (mx >= nCols - 1) break;
                            m++;
                            m = s.IndexOf(',', m) + 1;
                            mx++;
                        }
                        // Skips the '\r' and the one character after it, so lines must end with a
                        // two-character break.
                        m = s.IndexOf('\r', m) + 2;
                        // With Spherical set, the three numbers go to Vector's four-argument
                        // constructor with true; otherwise they are used directly as x, y and z.
                        if (Spherical)
                        {
                            Vector v1 = new Vector(v0[0], v0[1], v0[2], true);
                            SetPoint(ix1, ix2, v1);
                        }
                        else
                        {
                            SetPoint(ix1, ix2, v0[0], v0[1], v0[2]);
                        }
                        // When there are more than three columns, the param comes from the fourth
                        // column, v0[3].
                        if (nCols > 3) ParamArray[ix1, ix2] = (byte)v0[3];
                    }
                }
            }
            catch (Exception e)
            {
                lastException = e.Message;
            }
        }

		// Used from within constructors to set array dimensions
		public void Init(int d1, int d2, bool withParams, int sftype)
        {
            sfType = sftype;
            // Surface here is the static property, 2, so points and curves always get one column
            // whatever d2 says.
            if (sfType < Surface)
            {
                dim2 = 1;
            }
            else
            {
                dim2 = Math.Abs(d2);
            }
            // Negative sizes are taken as their absolute value. When withParams is false,
            // paramArray is left as it was, which is null on a new form.
            vArray = new Vector[(dim1 = Math.Abs(d1)), dim2];
            if (withParams) paramArray = new byte[dim1, dim2];
        }
    }
    /// <summary>
    /// Thin wrapper that only fixes sftype to Points.
    /// </summary>
    public class PointArray : SpaceForm
    {
        public PointArray(int d1) : base(d1, 1, SpaceForm.Points){}
        public PointArray(int d1, bool withParams) : base(d1, 1, withParams, SpaceForm.Points){}
        public PointArray(string filePath, bool spherical) : base (filePath, spherical, SpaceForm.Points){}
	}

    /// <summary>
    /// Fixes sftype to Curve and adds a tangent along its single column.
    /// </summary>
    public class Curve : SpaceForm
    {
        public Curve(int d1) : base(d1, 1, SpaceForm.Curve){}
        public Curve(int d1, bool withParams) : base(d1, 1, withParams, SpaceForm.Curve){}
        public Curve(string filePath, bool spherical) : base (filePath, spherical, SpaceForm.Curve){}

        /// <summary>
        /// Takes the forward difference to the next point, wrapping so the last point uses point 0
        /// even on an open curve. A zero-length difference is returned as is; otherwise it is made
        /// unit length by GoUnit. An out-of-range m gives a default Vector.
        /// </summary>
        public Vector GetTangent(int m)
        {
            Vector r = new Vector();
            if (m >= Dim1 || m < 0) return r;
            r = new Vector(VectorArray[(m + 1) % Dim1, 0] - VectorArray[m, 0]);
            if (r.Mod() == 0.0) return r;
            r.GoUnit();
            return r;
        }
    }

    /// <summary>
    /// Fixes sftype to Surface and adds normals and a fitted plane.
    /// </summary>
    public class Surface : SpaceForm
    {
        public Surface(int d1, int d2): base(d1, d2, SpaceForm.Surface){}
        public Surface(int d1, int d2, bool withParams): base(d1, d2, withParams, SpaceForm.Surface){}
        public Surface(string filePath, bool spherical) : base (filePath, spherical, SpaceForm.Surface){}

        /// <summary>
        /// Takes the forward differences along rows (R1) and columns (R2), wrapping with modulo,
        /// and returns Rx of the two made unit length by GoUnit.
        /// </summary>
        public Vector GetNormal(int m, int n)
        {
            Vector r = new Vector();
            if (m >= Dim1 || n >= Dim2 || m < 0 || n < 0) return r;
            Vector R1 = new Vector(VectorArray[(m + 1) % Dim1, n] - VectorArray[m, n]);
            Vector R2 = new Vector(VectorArray[m, (n + 1) % Dim2] - VectorArray[m, n]);
            // If either difference equals a default Vector, the point's own position vector stands
            // in for the normal. A zero-length result is returned without GoUnit.
            if (R1.Equals(r) || R2.Equals(r))
            {
                R1 = new Vector(VectorArray[m, n]);
            }
            else
            {
                R1 = R1.Rx(R2);
            }
            if (R1.Mod() == 0.0) return r;
            R1.GoUnit();
            return R1;
        }

        /// <summary>
        /// Appends a new open Surface of this form's size to spArray and fills it with points on
        /// the plane Cos1 * x + Cos2 * y + Cos3 * z = parameter, spread over this form's bounding
        /// box. A null spArray becomes { this, plane }; otherwise this form is not added.
        /// Exceptions are swallowed, so spArray may already hold a partly filled plane.
        /// </summary>
        public void AddPlane(ref SpaceForm[] spArray, Direction pNormal, double parameter)
        {
            try
            {
                int nSurface = 1;
                if (spArray == null)
                {
                    spArray = new SpaceForm[2];
                    spArray[0] = this;
                    spArray[1] = new Surface(this.Dim1, this.Dim2);
                }
                else
                {
                    nSurface = spArray.Length;
                    SpaceForm[] wsfp = new SpaceForm[nSurface + 1];
                    for (int m = 0; m < nSurface; m++)
                    {
                        wsfp[m] = spArray[m];
                    }
                    wsfp[nSurface] = new Surface(this.Dim1, this.Dim2);
                    spArray = wsfp;
                }

                spArray[nSurface].Closed = false;

                // An empty form still gets its empty plane appended before the method returns.
                if (Dim1 * Dim2 == 0) return;

                double rMaxX = -1.0E+10;
                double rMaxY = -1.0E+10;
                double rMaxZ = -1.0E+10;

                double rMinX = 1.0E+10;
                double rMinY = 1.0E+10;
                double rMinZ = 1.0E+10;

                for (int m = 0; m < Dim1; m++)
                {
                    for (int n = 0; n < Dim2; n++)
                    {
                        if (rMaxX < VectorArray[m, n].X) rMaxX = VectorArray[m, n].X;
                        if (rMaxY < VectorArray[m, n].Y) rMaxY = VectorArray[m, n].Y;
                        if (rMaxZ < VectorArray[m, n].Z) rMaxZ = VectorArray[m, n].Z;
                        if (rMinX > VectorArray[m, n].X) rMinX = VectorArray[m, n].X;
                        if (rMinY > VectorArray[m, n].Y) rMinY = VectorArray[m, n].Y;
                        if (rMinZ > VectorArray[m, n].Z) rMinZ = VectorArray[m, n].Z;
                    }
                }

                double x, y, z;

                // The plane is solved for the coordinate whose cosine is largest in size, so the
                // division uses the biggest available divisor. Ties fall through to the last
                // branch, which solves for x.
                if (Math.Abs(pNormal.Cos3) > Math.Abs(pNormal.Cos2) &&
                    Math.Abs(pNormal.Cos3) > Math.Abs(pNormal.Cos1))
                {
                    for (int m = 0; m < Dim1; m++)
                    {
                        // Each step divides the range by the point count, so the grid runs from
                        // the minimum to one step short of the maximum: a range of 0 to 10 over
                        // Dim1 = 5 gives x = 0, 2, 4, 6, 8.
                        double dx = (rMaxX - rMinX) / Dim1;
                        double dy = (rMaxY - rMinY) / Dim2;
                        for (int n = 0; n < Dim2; n++)
                        {
                            x = rMinX + m * dx;
                            y = rMinY + n * dy;
                            z = (parameter - (x * pNormal.Cos1 + y * pNormal.Cos2)) / pNormal.Cos3;
                            spArray[nSurface].SetPoint(m, n, x, y, z);
                        }
                    }
                }
                else if (Math.Abs(pNormal.Cos2) > Math.Abs(pNormal.Cos3) &&
                    Math.Abs(pNormal.Cos2) > Math.Abs(pNormal.Cos1))
                {
                    for (int m = 0; m < Dim1; m++)
                    {
                        double dx = (rMaxX - rMinX) / Dim1;
                        double dz = (rMaxZ - rMinZ) / Dim2;
                        for (int n = 0; n < Dim2; n++)
                        {
                            x = rMinX + m * dx;
                            z = rMinZ + n * dz;
                            y = (parameter - (x * pNormal.Cos1 + z * pNormal.Cos3)) / pNormal.Cos2;
                            spArray[nSurface].SetPoint(m, n, x, y, z);
                        }
                    }
                }
                else
                {
                    // Here Dim1 runs along z and Dim2 along y, unlike the other two branches.
                    for (int m = 0; m < Dim1; m++)
                    {
                        double dz = (rMaxZ - rMinZ) / Dim1;
                        double dy = (rMaxY - rMinY) / Dim2;
                        for (int n = 0; n < Dim2; n++)
                        {
                            z = rMinZ + m * dz;
                            y = rMinY + n * dy;
                            x = (parameter - (z * pNormal.Cos3 + y * pNormal.Cos2)) / pNormal.Cos1;
                            spArray[nSurface].SetPoint(m, n, x, y, z);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
