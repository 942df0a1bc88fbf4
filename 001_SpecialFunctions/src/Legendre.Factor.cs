using System;
namespace SpecialFunctions
{
	/// <summary>
	/// The coefficients of the Legendre sums, kept in f for the current (n0, m0).
	/// </summary>
	public partial class Legendre
	{
		/// <summary>
		/// Coefficient of u^(n-2k-|m|) in the orthonormal associated Legendre function of
		/// degree n and order m, with the Condon-Shortley phase (-1)^m for m > 0.
		/// </summary>
		double Factor(int n, int k, int m)
		{
			if(n!=n0 || m!=m0) {
				ClearCache();
				n0=n; m0=m;
			}
			if(f[k]==0) {
				int ma=Math.Abs(m);
				double c=Math.Sqrt((2*n+1)/(4*Math.PI)*Combinatorials.FactorialDbl(n-ma)/Combinatorials.FactorialDbl(n+ma));
				c*=Combinatorials.FactorialDbl(2*n-2*k)/(Math.Pow(2, n)*Combinatorials.FactorialDbl(k)
					*Combinatorials.FactorialDbl(n-k)*Combinatorials.FactorialDbl(n-2*k-ma));
				if((k+(m>0 ? m : 0))%2==1) {
					c=-c;
				}
				f[k]=c;
			}
			return(f[k]);
		}
	}
}
