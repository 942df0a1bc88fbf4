using System;
namespace SpecialFunctions
{
	/// <summary>
	/// Summary description for Legendre.
	/// </summary>
	public partial class Legendre
	{
		int n0; int m0;
		double[] f;
		private void ClearCache() {
			for(int n=0; n<20; n++)
				f[n]=0;
		}
		public Legendre()
		{
			// f must be allocated before ClearCache, which writes all 20 slots.
			f=new double[20];
			ClearCache();
		}
		/// <summary>
		/// Evaluate Polynomials of Legendre
		/// </summary>
		/// <param name="n">
		/// n order
		/// </param>
		/// <param name="u">
		/// Argument of the function, must be [-1,1]
		/// </param>
		/// <returns>
		/// Legendre polynomial
		/// </returns>
		public double Polynomials(int n, double u)
		{
			// Sums Factor(n,k,0)·u^(n-2k) for k = 0..n/2. For n ≥ 0 the exponent never goes
			// negative. The break only triggers for negative n, which returns 0.
			double P=0;
			int n1;
			for(int k=0; k<=n/2; k++)
			{
				n1=n-2*k;
				if(n1>0) {
					P+=Factor(n,k,0)*Math.Pow(u,n1);
				} else if(n1==0) {
					// n1 == 0 is the constant term, reached only for even n.
					P+=Factor(n,k,0);
				} else {
					break;
				}
			}
			return(P);
		}
		/// <summary>
		/// Evaluates the associated polynomial of degree n and order m
		/// </summary>
		/// <param name="n">Legendre Degree</param>
		/// <param name="m">Associated Legendre order</param>
		/// <param name="u">
		/// Cos(theta)
		/// </param>
		/// <returns>
		/// double.
		/// Associated Legendre Polynomial
		/// </returns>
		public double AssocPolynomials(int n, int m, double u)
		{
			// Order 0 is the plain polynomial, computed without the (1-u²) factor.
			if(m==0) {
				return(Polynomials(n,u));
			}
			// The exponent uses |m|, while Factor still receives the signed m.
			int ma=Math.Abs(m);
			double P=0;
			// (1-u²)^(|m|/2) equals sin^|m|(θ) for u = cos θ. For |u| > 1 with odd |m| the base is
			// negative with a fractional power, and Math.Pow returns NaN.
			double F=Math.Pow((1-u*u), ma*0.5);
			int n1;
			for(int k=0; k<=n/2; k++)
			{
				// If |m| > n the first exponent is already negative, so the loop breaks at once
				// and the result is 0. Example: n = 2, m = 1 keeps only k = 0, giving
				// Factor(2,0,1)·u·sqrt(1-u²).
				n1=n-2*k-ma;
				if(n1>0) {
					P+=Factor(n,k,m)*Math.Pow(u,n1);
				} else if(n1==0) {
					P+=Factor(n,k,m);
				} else {
					break;
				}
			}
			return(P*F);
		}
	}
	/// <summary>
	/// Summary description for SphericalHarmonics.
	/// </summary>
	public class SphericalHarmonics : Legendre
	{
		public SphericalHarmonics()
		{
		}
		/// <summary>
		/// Function Y(n,m) of the Spherical harmonics
		/// </summary>
		/// <param name="n">
		/// Degree n ≥ 0.
		/// </param>
		/// <param name="m">
		/// Order |m| ≤ n.
		/// </param>
		/// <param name="theta">
		/// Polar angle in spherical coordinates, angle with z axis
		/// 0 ≤ theta ≤ Pi
		/// </param>
		/// <param name="phi">
		/// Azimuthal angle in spherical coordinates, angle with x axis  
		/// 0 ≤ phi ≤ 2*Pi
		/// </param>
		/// <returns>
		/// Returns Y(n,m,theta,phi), complex.
		/// </returns>
		public Complex Y(int n, int m, double theta, double phi)
		{
			Complex Y=new Complex();
			// Y = d·e^(imφ): the φ dependence is only this phase, and all θ dependence comes from
			// AssocPolynomials. For m = 0 and finite d the imaginary part is 0.
			double u=Math.Cos(theta);
			double d=AssocPolynomials(n, m, u);
			Y.R=d*Math.Cos(m*phi);
			Y.I=d*Math.Sin(m*phi);
			return(Y);
		}
	}
	/// <summary>
	/// Summary description for Vector.
	/// </summary>
	public class Vector
	{
		//Cartesian Coordinates of a vector in R3
		double x=0, y=0, z=0;
		byte flag=0;
		const double pi=Math.PI;

		#region Constructors
		/// <summary>
		/// Constructor of a cartesian vector
		/// </summary>
		/// <param name="xx">x component of vector</param>
		/// <param name="yy">y component of vector</param>
		/// <param name="zz">z component of vector</param>
		public Vector(double xx,double yy,double zz)
		{
			x=xx;
			y=yy;
			z=zz;
		}
		/// <summary>
		/// Constructor of the vector using polar or cartesian coordinates
		/// </summary>
		/// <param name="theta">Polar angle or x</param>
		/// <param name="phi">Azimuth or y</param>
		/// <param name="r">Radius or z</param>
		/// <param name="spherical">If true then coordinates are given in polar coordinates, otherwise parameters are cartesian</param>
		public Vector(double theta, double phi, double r, bool spherical)
		{
			// Argument order is (theta, phi, r), unlike Projection.XY, which takes (r, theta,
			// phi). Example: (π/2, 0, 2, true) gives (2, 0, about 1.2e-16).
			if(spherical) {
				double temp=r*Math.Sin(theta);
				x=temp*Math.Cos(phi);
				y=temp*Math.Sin(phi);
				z=r*Math.Cos(theta);
			} else {
				x=theta;y=phi;z=r;
			}
		}
		/// <summary>
		/// Copy-Constructor of a vector by copy
		/// </summary>
		/// <param name="r">Vector to be copied</param>
		public Vector(Vector r)
		{
			// Copies only the coordinates, so Flag starts at 0 in the copy, as in every vector
			// built by the operators and methods here.
			x=r.x;y=r.y;z=r.z;
		}
		/// <summary>
		/// Constructor of the zero vector
		/// </summary>
		public Vector()
		{
			x=y=z=0;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get/Set the x value
		/// </summary>
		public double X
		{
			get {
				return(x);
			}
			set {
				x=value;
			}
		}
		/// <summary>
		/// Get/Set the y value
		/// </summary>
		public double Y
		{
			get {
				return(y);
			}
			set {
				y=value;
			}
		}
		/// <summary>
		/// Get/Set the z value
		/// </summary>
		public double Z
		{
			get {
				return(z);
			}
			set {
				z=value;
			}
		}
		/// <summary>
		/// Get/Set the flag value
		/// </summary>
		public byte Flag
		{
			get {
				return(flag);
			}
			set {
				flag=value;
			}
		}
		/// <summary>
		/// Get the computed Theta value (inclination)
		/// </summary>
		public double Theta
		{
			get {
				// The zero vector gives 0/0, so Theta is NaN.
				return(Math.Acos(z/Mod()));
			}
		}
		/// <summary>
		/// Get the computed value of Phi (Azimuth)
		/// </summary>
		public double Phi
		{
			get {
				double phi;
				// Maps to [0, 2π) by quadrant. Examples: (-1, 1) gives π - π/4 = 3π/4, (1, -1)
				// gives 2π - π/4 = 7π/4, and (0, -1) gives 3π/2. When x = y = 0 the ratio is 0/0
				// and Phi is NaN.
				if(x>=0 && y>=0) {
					phi=Math.Asin(y/Math.Sqrt(x*x+y*y));
				} else if(x<0  && y>=0) {
					phi=pi-Math.Asin(y/Math.Sqrt(x*x+y*y));
				} else if(x<=0 && y <0) {
					phi=pi-Math.Asin(y/Math.Sqrt(x*x+y*y));
				} else {
					phi=2*pi+Math.Asin(y/Math.Sqrt(x*x+y*y));
				}
				return(phi);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Computes the square of the Module or the vector
		/// </summary>
		/// <returns>Module² of the vector</returns>
		public double R2()
		{
			return(x*x+y*y+z*z);
		}
		/// <summary>
		/// Computes the module of the vector
		/// </summary>
		/// <returns>Module of the vector</returns>
		public double Mod()
		{
			return(Math.Sqrt(R2()));
		}
		/// <summary>
		/// Computes the cross vector product
		/// </summary>
		/// <param name="r">Vector to be used</param>
		/// <returns>Returns the vectorial product of the Object Vector with the Vector r, this*r</returns>
		public Vector Rx(Vector r)
		{
			// Right-handed order this × r; swapping the operands flips the sign. Example: (1,0,0)
			// × (0,1,0) = (0,0,1).
			Vector rp=new Vector(
				y*r.z-z*r.y, z*r.x-x*r.z, x*r.y-y*r.x);
			return(rp);
		}
		/// <summary>
		/// Computes the dot product between two vectors
		/// </summary>
		/// <param name="r">Vector to be used</param>
		/// <returns>Returns the scalar product of the Object Vector with the Vector r, this*r</returns>
		public double Rdot(Vector r)
		{
			return(x*r.x+y*r.y+z*r.z);
		}
		/// <summary>
		/// Returns the unitary vector of the given vector
		/// </summary>
		/// <returns>Returns the unitary vector of the given vector</returns>
		public Vector Unit()
		{
			double mod=Mod();
			// There is no zero check: the zero vector yields NaN components, unlike GoUnit.
			Vector r=new Vector( x/mod, y/mod, z/mod );
			return(r);
		}
		/// <summary>
		/// Transforms the vector into its unitary vector
		/// </summary>
		public void GoUnit()
		{
			double mod=Mod();
			// The zero vector is left as zero instead of becoming NaN.
			if(mod!=0) {
				x/=mod; y/=mod; z/=mod;
			}
		}
		#endregion

		#region Operators
		/// <summary>
		/// Addition of two vectors
		/// </summary>
		/// <param name="a">first vector</param>
		/// <param name="b">second vector</param>
		/// <returns>Returns the vector addition: a+b</returns>
		public static Vector operator+(Vector a, Vector b)
		{
			Vector r=new Vector(
				a.x+b.x, a.y+b.y, a.z+b.z);
			return(r);
		}
		/// <summary>
		/// Subtraction of two vectors
		/// </summary>
		/// <param name="a">first vector</param>
		/// <param name="b">second vector</param>
		/// <returns>Returns the vector Subtraction: a-b</returns>
		public static Vector operator-(Vector a, Vector b)
		{
			Vector r=new Vector(
				a.x-b.x, a.y-b.y, a.z-b.z);
			return(r);
		}
		/// <summary>
		/// Addition of two vectors
		/// </summary>
		/// <param name="a">first vector</param>
		/// <param name="b">second vector</param>
		/// <returns>Returns the vector addition: a+b</returns>
		public static Vector Add(Vector a, Vector b)
		{
			Vector r=new Vector(
				a.x+b.x, a.y+b.y, a.z+b.z);
			return(r);
		}
		/// <summary>
		/// Subtraction of two vectors
		/// </summary>
		/// <param name="a">first vector</param>
		/// <param name="b">second vector</param>
		/// <returns>Returns the vector Subtraction: a-b</returns>
		public static Vector Subtract(Vector a, Vector b)
		{
			Vector r=new Vector(
				a.x-b.x, a.y-b.y, a.z-b.z);
			return(r);
		}
		/// <summary>
		/// Scale a vector by a factor
		/// </summary>
		/// <param name="factor">Scale Factor</param>
		public void Scale(double factor)
		{
			x*=factor; y*=factor; z*=factor;
		}
		/// <summary>
		/// Tests the equality between two vectors
		/// </summary>
		/// <param name="r">Vector to compare</param>
		/// <returns>True if equal</returns>
		public bool Equals(Vector r)
		{
			// This overload does not override object.Equals, so object-typed comparisons and
			// collections still use reference equality. The comparison is exact, and a null r
			// throws.
			return(x==r.x && y==r.y && z==r.z);
		}
		#endregion

		#region Functions
		/// <summary>
		/// Gets the Normal vector between three points given their vectors
		/// </summary>
		/// <param name="a">Vector to point A</param>
		/// <param name="b">Vector to point B</param>
		/// <param name="c">Vector to point C</param>
		/// <returns>Vector normal to plane ABC going from C to the positive part of the plane</returns>
		public static Vector GetNormal(Vector a, Vector b, Vector c)
		{
			Vector z=new Vector();
			// Both edges start at b, so the normal is (a-b) × (c-b), and swapping a and c flips
			// it. Example: a = (1,0,0), b = 0, c = (0,1,0) gives (0,0,1).
			Vector v1=new Vector(a-b);
			Vector v2=new Vector(c-b);
			if(v1.Equals(z) || v2.Equals(z)) {
				// A point coinciding with b leaves no edge, so the direction of b itself is used.
				// Copying b keeps the GoUnit below from altering the caller's vector.
				v1=new Vector(b);
			} else {
				v1=v1.Rx(v2);
			}
			// Collinear points, or b at the origin in the fallback, give a zero vector, which is
			// returned as is. TileProyection tests Mod() == 0 for this case.
			if(v1.Mod()==0)
				return(z);
			else 
				v1.GoUnit();
			return(v1);
		}
		#endregion
	}
	/// <summary>
	/// Summary description for direction.
	/// </summary>
	public class Direction : Vector
	{
		/// <summary>
		/// az and po are set only by the constructors and Update. Assigning X, Y or Z through the
		/// inherited setters leaves them unchanged.
		/// </summary>
		double az=0, po=0;
		public Direction()
		{
		}
		/// <summary>
		/// Create a Direction in space, using its spherical coordinates.
		/// </summary>
		/// <param name="azimuth">The azimuth angle</param>
		/// <param name="polar">The polar angle</param>
		public Direction(double azimuth, double polar)
		{
			po=polar;
			az=azimuth;
			Z=Math.Cos(polar);
			X=Math.Cos(azimuth)*Math.Sin(polar);
			Y=Math.Sin(azimuth)*Math.Sin(polar);
		}
		/// <summary>
		/// Create a Direction in space using a cartesian vector information.
		/// </summary>
		/// <param name="v">
		/// The vector containing the cartesian information.
		/// </param>
		public Direction(Vector v)
		{
			// az is taken by Vector.Phi's quadrant rule, in [0, 2π): (0,1,0) gives π/2 and (0,-1,0)
			// 3π/2. A vector on the z axis makes az NaN; the zero vector makes every component NaN.
			Vector u=v.Unit();
			X=u.X;
			Y=u.Y;
			Z=u.Z;
			po=Math.Acos(Z);
			az=Phi;
		}
		/// <summary>
		/// Create a Direction in space using a cartesian information
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		public Direction(double worldX, double worldY, double worldZ)
		{
			// Same rules as the Vector overload: az is in [0, 2π), and it is NaN on the z axis or
			// for the zero vector.
			double mod=Math.Sqrt(worldX*worldX+worldY*worldY+worldZ*worldZ);
			X=worldX/mod;
			Y=worldY/mod;
			Z=worldZ/mod;
			po=Math.Acos(Z);
			az=Phi;
		}
		/// <summary>
		/// Get Cos1 value of the director field. This is the director cosine on the X
		/// axis on the 123 coordinate system.
		/// </summary>
		public double Cos1 {
			get {
				return(X);
			}
		}
		/// <summary>
		/// Get Cos2 value of the director field. This is the director cosine on the Y
		/// axis on the 123 coordinate system.
		/// </summary>
		public double Cos2 {
			get {
				return(Y);
			}
		}
		/// <summary>
		/// Get Cos3 value of the director field. This is the director cosine on the Z
		/// axis on the 123 coordinate system.
		/// </summary>
		public double Cos3 {
			get {
				return(Z);
			}
		}
		/// <summary>
		/// Updates a Direction using its spherical coordinates.
		/// </summary>
		/// <param name="azimuth"></param>
		/// <param name="polar"></param>
		public virtual void Update(double azimuth, double polar)
		{
			po=polar;
			az=azimuth;
			Z=Math.Cos(polar);
			X=Math.Cos(azimuth)*Math.Sin(polar);
			Y=Math.Sin(azimuth)*Math.Sin(polar);
		}
		/// <summary>
		/// Updates the values of a Direction in space using a cartesian information
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		public virtual void Update(double worldX, double worldY, double worldZ)
		{
			// Keep this in step with the matching constructor; Projection overrides it and reads
			// the results.
			double mod=Math.Sqrt(worldX*worldX+worldY*worldY+worldZ*worldZ);
			X=worldX/mod;
			Y=worldY/mod;
			Z=worldZ/mod;
			po=Math.Acos(Z);
			az=Phi;
		}
		/// <summary>
		/// Gets the azimuth of the direction
		/// </summary>
		public double Azimuth
		{
			get {
				return(az);
			}
		}
		/// <summary>
		/// Gets the polar angle of the direction
		/// </summary>
		public double Polar
		{
			get {
				return(po);
			}
		}
	}
	/// <summary>
	/// Summary description for Projection.
	/// </summary>
	public class Projection : Direction
	{
		double sx=1, sy=1;
		double x0=0, y0=0;
		double s3;
		double c1c3, c2c3, c1_s3, c2_s3;
		bool[] retVal;
		/// <summary>
		/// Privacy of the no parameters constructor
		/// </summary>
		private Projection()
		{
		}
		/// <summary>
		/// Create a new Projection direction using its spherical coordinates.
		/// </summary>
		/// <param name="azimuth">The azimuth value</param>
		/// <param name="polar">The polar angle</param>
		public Projection(double azimuth, double polar)
		{
			Update(azimuth,polar);
		}
		/// <summary>
		/// Create a new projection direction using its cartesian coordinates
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		public Projection(double worldX, double worldY, double worldZ)
		{
			Update(worldX, worldY, worldZ);
		}
		/// <summary>
		/// Gets/Sets the x origin (center) of the screen
		/// </summary>
		public double OriginX
		{
			get {
				return(x0);
			}
			set {
				x0=value;
			}
		}
		/// <summary>
		/// Gets/Sets the y origin (center) of the screen
		/// </summary>
		public double OriginY
		{
			get {
				return(y0);
			}
			set {
				y0=value;
			}
		}
		/// <summary>
		/// Gets/Sets the x scale of the screen
		/// </summary>
		public double ScaleX
		{
			get {
				return(sx);
			}
			set {
				sx=value;
			}
		}
		/// <summary>
		/// Gets/Sets the y scale of the screen
		/// </summary>
		public double ScaleY
		{
			get {
				return(sy);
			}
			set {
				sy=value;
			}
		}
		/// <summary>
		/// Updates a Projection using its spherical coordinates.
		/// </summary>
		/// <param name="azimuth">The azimuth angle</param>
		/// <param name="polar">The polar angle</param>
		public override void Update(double azimuth, double polar)
		{
			// base.Update must run first, because the coefficients read Cos1..Cos3 from it.
			// Dividing by s3 = sin(polar) gives c1_s3 = cos(az), c2_s3 = sin(az), c1c3 =
			// cos(az)·cos(polar) and c2c3 = sin(az)·cos(polar). A polar of exactly 0 makes s3 = 0
			// and the coefficients NaN.
			base.Update(azimuth, polar);
			s3=Math.Sin(polar);
			c1c3=(Cos1*Cos3)/s3;
			c2c3=(Cos2*Cos3)/s3;
			c1_s3=Cos1/s3;
			c2_s3=Cos2/s3;
		}
		/// <summary>
		/// Updates the values of a Projection using a cartesian information
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		public override void Update(double worldX, double worldY, double worldZ)
		{
			base.Update(worldX, worldY, worldZ);
			// Polar is acos(Z), in [0, π], so s3 ≥ 0. c1_s3 and c2_s3 come out as x/ρ and y/ρ of
			// the input, the cosine and sine of Azimuth.
			s3=Math.Sin(Polar);
			c1c3=(Cos1*Cos3)/s3;
			c2c3=(Cos2*Cos3)/s3;
			c1_s3=Cos1/s3;
			c2_s3=Cos2/s3;
		}
		/// <summary>
		/// Get the x component of the projection of a cartesian point
		/// </summary>
		/// <param name="r">Vector to be project</param>
		/// <returns>Returns the x coordinate of the projection of the vector r</returns>
		public double ProjectionX(Vector r)
		{
			// Orthographic: screen x is the component along (-sin az, cos az, 0), perpendicular to
			// the view direction. Depth is dropped and Z has no term. Example: az = 0, polar = π/2
			// (view along +x) gives x0 + sx·Y.
			double x=x0+sx*(
				c1_s3*r.Y-
				c2_s3*r.X);
			return(x);
		}
		/// <summary>
		/// Get the y component of the projection of a cartesian point
		/// </summary>
		/// <param name="r">Vector to be project</param>
		/// <returns>Returns the y coordinate of the projection of the vector r</returns>
		public double ProjectionY(Vector r)
		{
			// Screen y is the component along (-cos p·cos az, -cos p·sin az, sin p), the second
			// axis perpendicular to the view. With a positive sy, world +Z increases screen y. The
			// same example gives y0 + sy·Z, to rounding.
			double y=y0+sy*(
				s3*r.Z-c1c3*r.X-
				c2c3*r.Y);
			return(y);
		}
		/// <summary>
		/// Projects a point of the Word Space into the Screen
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		/// <returns>Returns x axis of the projection</returns>
		public double ProjectionX(double worldX, double worldY, double worldZ)
		{
			// Same formula as ProjectionX(Vector). worldZ takes no part because this screen axis
			// has no z component.
			double x=x0+sx*(
				c1_s3*worldY-
				c2_s3*worldX);
			return(x);
		}
		/// <summary>
		/// Projects a direction into the screen
		/// </summary>
		/// <param name="worldX">x value of the vector</param>
		/// <param name="worldY">y value of the vector</param>
		/// <param name="worldZ">z value of the vector</param>
		/// <returns>Returns y axis of the projection</returns>
		public double ProjectionY(double worldX, double worldY, double worldZ)
		{
			double y=y0+sy*(
				s3*worldZ-c1c3*worldX-
				c2c3*worldY);
			return(y);
		}
		/// <summary>
		/// Retrieves the x-y pair corresponding to the vector
		/// </summary>
		/// <param name="r">Vector to be projected</param>
		/// <returns>x-y pair projected from r</returns>
		public Complex XY(Vector r)
		{
			Complex xy=new Complex(
				ProjectionX(r),
				ProjectionY(r));
			return(xy);
		}
		/// <summary>
		/// Retrive the X-Y coordinates of a point in space given its spherical coordinates
		/// </summary>
		/// <param name="r">Radius of the point</param>
		/// <param name="theta">Polar Angle of the point</param>
		/// <param name="phi">Azimuth of the point</param>
		/// <returns>Projection of the point on the plane</returns>
		public Complex XY(double r, double theta, double phi)
		{
			double x, y;
			// Parameter order is (r, theta, phi). temp is the z coordinate and l the distance from
			// the z axis.
			double temp=r*Math.Cos(theta);
			double l= r*Math.Sin(theta);
			x=l*Math.Cos(phi);
			y=l*Math.Sin(phi);
			Complex xy=new Complex(
				ProjectionX(x, y, temp),
				ProjectionY(x, y, temp));
			return(xy);
		}
		/// <summary>
		/// Use only if this class is used to project a surface with visibility criteria
		/// </summary>
		/// <param name="maxLuminance">Maximum possible luminance of the tile</param>
		/// <param name="luminance">Returns the luminance of the tile</param>
		/// <param name="tile">Input, Array of points represented by <see cref="Vector"/> type</param>
		/// <param name="xy">Output, Array projection of the given points</param>
		/// <returns></returns>
		public bool TileProyection(double maxLuminance, ref double luminance, Vector[] tile, ref Complex[] xy)
		{
			// Get vectors needed to calculate normals
			Vector n=Vector.GetNormal(tile[1], tile[0], tile[3]);
			// tile needs at least four points and xy at least four slots. The normal uses the
			// edges tile[1]-tile[0] and tile[3]-tile[0], so tile[2] is only projected. A
			// degenerate tile returns false with luminance and xy untouched.
			if(n.Mod()==0)
				return(false);
			//***** Determine Visibility
			double visibility=Rdot(n);
			// Squaring lights front and back faces equally. With both vectors of unit length, it
			// keeps the factor in [0, 1]. Example: 60° between normal and view gives
			// 0.25·maxLuminance.
			visibility*=visibility;
			luminance=maxLuminance*visibility;
			//***** Calculate Projections
			for(int i=0; i<4; i++)
				xy[i]=XY(tile[i]);
			return(true);
		}
		/// <summary>
		/// Looks among the elements of the list, and returns the first from the cloasest (Painter's Algorithm).
		/// </summary>
		/// <param name="spaceForms">
		/// A <see cref="SpaceForm"/> list of objects ({shere, shell, etc...}) to evaluate.
		/// </param>
		/// <param name="element">
		/// The first cloasest element in the list, until its proximity is not the first
		/// </param>
		/// <param name="spIndx">
		/// The index of the object in the list of spaceForms to evaluate
		/// </param>
		/// <returns></returns>
		public bool GetFirstWorldPoint(SpaceForm[] spaceForms, ref Vector[] element, ref int spIndx)
		{
			// This must run before GetNextWorldPoint, which reads retVal and throws
			// NullReferenceException if it was never allocated. Every form is re-sorted against
			// this projection and marked as still having elements.
			retVal=new bool[spaceForms.Length];
			double maxp=1e10;
			for (int i=0; i < spaceForms.Length; i++) {
				retVal[i]=true;
				spaceForms[i].DoProximitySort(this);
				// Picks the smallest CurrentProximity(true) below 1e10, with the first index
				// winning ties. If none is below 1e10, spIndx keeps the value passed in, so that
				// value must already be a valid index.
				if(maxp > spaceForms[i].CurrentProximity(true)) {
					maxp=spaceForms[i].CurrentProximity(true);
					spIndx=i;
				}
			}
			return(spaceForms[spIndx].GetFirstElement(ref element));
		}
		/// <summary>
		/// Gets the next element of the given list
		/// </summary>
		/// <param name="spaceForms">
		/// A <see cref="SpaceForm"/> list of objects ({shere, shell, etc...}) to evaluate.
		/// </param>
		/// <param name="element">
		/// The next closeast element in the list, given its proximity to the projection.
		/// </param>
		/// <param name="spIndx">
		/// The index of the object in the list of spaceForms.
		/// </param>
		/// <returns></returns>
		public bool GetNextWorldPoint(SpaceForm[] spaceForms, ref Vector[] element, ref int spIndx)
		{
			bool res=false;
			//***** Determines Next Element point
			double maxp=1e10;
			for (int i=0; i < spaceForms.Length; i++) {
				// Forms whose GetNextElement has returned false are skipped. If every remaining
				// proximity is 1e10 or more, spIndx stays as passed.
				if(retVal[i] && maxp > spaceForms[i].CurrentProximity(false)) {
					maxp=spaceForms[i].CurrentProximity(false);
					spIndx=i;
				}
			}
			// Returns true while any form may still have elements; the bitwise | checks every
			// entry.
			retVal[spIndx]=spaceForms[spIndx].GetNextElement(ref element);
			for(int i=0; i<spaceForms.Length; i++) {
				res=res | retVal[i];
			}
			return(res);
		}
		/// <summary>
		/// Looks among the elements of the list, and returns the first from the cloasest (Painter's Algorithm).
		/// </summary>
		/// <param name="spaceForms">
		/// A <see cref="SpaceForm"/> list of objects ({shere, shell, etc...}) to evaluate.
		/// </param>
		/// <param name="element">
		/// The first cloasest element in the list, until its proximity is not the first
		/// </param>
		/// <param name="param">
		/// The value of the parameter of each element
		/// </param>
		/// <param name="spIndx">
		/// The index of the object in the list of spaceForms to evaluate
		/// </param>
		/// <returns></returns>
		public bool GetFirstWorldPoint(SpaceForm[] spaceForms, ref Vector[] element, ref byte param, ref int spIndx)
		{
			// Same selection as the overload without param, and it also resets retVal.
			retVal=new bool[spaceForms.Length];
			double maxp=1e10;
			for (int i=0; i < spaceForms.Length; i++) {
				retVal[i]=true;
				spaceForms[i].DoProximitySort(this);
				if(maxp > spaceForms[i].CurrentProximity(true)) {
					maxp=spaceForms[i].CurrentProximity(true);
					spIndx=i;
				}
			}
			return(spaceForms[spIndx].GetFirstElement(ref element, ref param));
		}
		/// <summary>
		/// Gets the next element of the given list
		/// </summary>
		/// <param name="spaceForms">
		/// A <see cref="SpaceForm"/> list of objects ({shere, shell, etc...}) to evaluate.
		/// </param>
		/// <param name="element">
		/// The next closeast element in the list, given its proximity to the projection.
		/// </param>
		/// <param name="param">
		/// The value of the extra parameter
		/// </param>
		/// <param name="spIndx">
		/// The index of the object in the list of spaceForms.
		/// </param>
		/// <returns></returns>
		public bool GetNextWorldPoint(SpaceForm[] spaceForms, ref Vector[] element, ref byte param, ref int spIndx)
		{
			bool res=false;
			//***** Determines Next Element point
			double maxp=1e10;
			for (int i=0; i < spaceForms.Length; i++) {
				if(retVal[i] && maxp > spaceForms[i].CurrentProximity(false)) {
					maxp=spaceForms[i].CurrentProximity(false);
					spIndx=i;
				}
			}
			// As in the overload without param, an exhausted form drops out of later selection.
			retVal[spIndx]=spaceForms[spIndx].GetNextElement(ref element, ref param);
			for(int i=0; i<spaceForms.Length; i++) {
				res=res | retVal[i];
			}
			return(res);
		}
	}
}
