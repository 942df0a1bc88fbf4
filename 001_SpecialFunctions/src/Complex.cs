using System;
namespace SpecialFunctions
{
	/// <summary>
	/// This class stores complex numbers and does elementary algebraic operations with
	/// them.
	/// The important members of this class are:
	/// <list type="">
	/// <item><description><see cref="Complex.Complex()"/></description>
	/// Default constructor that returns (0;0) as a complex number.
	/// </item>
	/// <item><description><see cref="Complex.Complex(Double, Double)"/></description>
	/// Constructor where the complex number is determined by its real and imaginary parts.
	/// </item>
	/// <item><description><see cref="Complex.Complex(Complex)"/></description>
	/// Copy Constructor.
	/// </item>
	/// <item><description><see cref="Complex.Modulus2()"/></description>
	/// returns the square of the modulus of the complex: r^2+i^2
	/// </item>
	/// <item><description><see cref="Complex.Modulus()"/></description>
	/// returns the modulus of the complex number r+i*i
	/// </item>
	/// <item><description><see cref="Complex.Exp(Complex)"/></description>
	/// returns the exponential of an imaginary number: e^(x+iy)
	/// </item>
	/// <item><description>Operators
	/// <code>Add(Complex, Complex)</code>,
	/// <code>Multiply(Complex, Complex)</code>,
	/// <code>IsEqual(Complex, Complex)</code>,
	/// <code>IsNotEqual(Complex, Complex)</code>
	/// </description></item>
	/// <item><description><see cref="Complex.R"/> Get/Set the real part of the complex number</description></item>
	/// <item><description><see cref="Complex.I"/> Get/Set the imaginary part of the complex number</description></item>
	/// </list>
	/// </summary>
	public class Complex
	{
		/// <summary>
		/// Complex is a mutable reference type. Every operator and Exp returns a new instance and
		/// leaves its operands unchanged.
		/// </summary>
		private double real;
		private double img;
		/// <summary>
		/// retrieves the real part of the complex number
		/// </summary>
		/// <returns>real part of the complex number</returns>
		public double R
		{
			get
			{
				return real;
			}
			set
			{
				real=value;
			}
		}
		/// <summary>
		/// retrieves the imaginary part of the complex number
		/// </summary>
		/// <returns>imaginary part of the complex number</returns>
		public double I
		{
			get
			{
				return img;
			}
			set
			{
				img=value;
			}
		}

		/// <summary>
		/// zero constructor
		/// </summary>
		/// <returns></returns>
		public Complex()
		{
			real=0.0;
			img=0.0;
		}
		/// <summary>
		/// Constructor where the complex number is set by its real and imaginary part
		/// </summary>
		/// <returns></returns>
		public Complex(double r, double i)
		{
			real=r;
			img=i;
		}
		/// <summary>
		/// Constructor by copy.
		/// </summary>
		/// <returns></returns>
		public Complex(Complex c)
		{
			real=c.real;
			img=c.img;
		}
		/// <summary>
		/// retrieves the square modulus of a complex number
		/// </summary>
		/// <returns>modulus square of the complex number</returns>
		public double Modulus2()
		{
			return(real*real+img*img);
		}
		/// <summary>
		/// retrieves the modulus of a complex number
		/// </summary>
		/// <returns>modulus of the complex number</returns>
		public double Modulus()
		{
			return(Math.Sqrt(Modulus2()));
		}
		/// <summary>
		/// Euler representation.
		/// Retrieves the exponential of an imaginary number: e^(x+iy)
		/// </summary>
		/// <param name="c">The complex whose exponential is required.</param>
		/// <returns>e raised to the complex</returns>
		public  static Complex Exp(Complex c)
		{
			// Euler's formula: e^(x+iy) = e^x(cos y + i sin y). Example: Exp(0 + πi) gives about
			// -1 + 1.2e-16i, not exactly -1.
			return(new Complex(
				Math.Exp(c.real)*Math.Cos(c.img),
				Math.Exp(c.real)*Math.Sin(c.img))
				);
		}
		/// <summary>
		/// Adds two complex numbers
		/// </summary>
		/// <returns>the addition of c1+c2</returns>
		public static Complex operator + ( Complex c1, Complex c2 )
		{
			return (new Complex( c1.real+c2.real , c1.img+c2.img));
		}
		/// <summary>
		/// Adds two complex numbers
		/// </summary>
		/// <returns>Addition of c1+c2</returns>
		public static Complex Add(Complex c1, Complex c2)
		{
			return (new Complex( c1.real+c2.real , c1.img+c2.img));
		}
		/// <summary>
		/// Multiplies two complex numbers
		/// </summary>
		/// <returns>The multiplication c1*c2</returns>
		public static Complex operator * ( Complex c1, Complex c2 )
		{
			return (new Complex( 
				c1.real*c2.real-c1.img*c2.img, 
				c1.real*c2.img+c2.real*c1.img ));
		}
		/// <summary>
		/// Multiplies two complex numbers
		/// </summary>
		/// <returns>The multiplication c1*c2</returns>
		public static Complex Multiply(Complex c1, Complex c2)
		{
			return (new Complex( 
				c1.real*c2.real-c1.img*c2.img, 
				c1.real*c2.img+c2.real*c1.img ));
		}
		/// <summary>
		/// Evaluates the equality of two complex numbers, returns TRUE if they are equal
		/// </summary>
		/// <returns>Boolean value, TRUE if c1==c2</returns>
		public static bool operator==(Complex c1, Complex c2)
		{
			// Exact double comparison with no tolerance; a NaN part makes a value unequal even to
			// itself. A null operand throws NullReferenceException.
			return(c1.real==c2.real 
				&& c1.img==c2.img);
		}
		/// <summary>
		/// Evaluates the equality of two complex numbers, returns TRUE if they are equal
		/// </summary>
		/// <returns>Boolean value, TRUE if c1==c2</returns>
		public static bool IsEqual(Complex c1, Complex c2)
		{
			return(c1.real==c2.real 
				&& c1.img==c2.img);
		}
		public override bool Equals(object o)
		{
			Complex r=o as Complex;
			// Cast to object so this is a reference test; the overloaded == would dereference
			// null.
			if((object)r==null) {
				return(false);
			} 
			return(this==r);
		}
		public override int GetHashCode() {
			// Built from the parts, as Equals is, so equal values hash alike.
			return(real.GetHashCode()^img.GetHashCode());
		}
		/// <summary>
		/// Evaluates the non-equality of two complex numbers, returns TRUE if they are not equal
		/// </summary>
		/// <returns>Boolean value, TRUE if c1!=c2</returns>
		public static bool operator !=(Complex c1, Complex c2)
		{
			// Written as the exact negation of ==, so != and == never both hold.
			if(c1.real!=c2.real || !(c1.img==c2.img))
				return true;
			else 
				return false;
		}
		/// <summary>
		/// Evaluates the non-equality of two complex numbers, returns TRUE if they are not equal
		/// </summary>
		/// <returns>Boolean value, TRUE if c1!=c2</returns>
		public static bool IsNotEqual(Complex c1, Complex c2)
		{
			if(c1.real!=c2.real || !(c1.img==c2.img))
				return true;
			else 
				return false;
		}
		public override string ToString()
		{
			// The fixed en-US culture keeps '.' as the decimal separator whatever the thread
			// culture. Example: (1.5, -2) prints "1.5 + -2i".
			return string.Format(new System.Globalization.CultureInfo("en-US"), "{0} + {1}i", real, img);
		}
	}
}
