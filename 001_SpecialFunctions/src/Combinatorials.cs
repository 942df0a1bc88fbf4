namespace SpecialFunctions
{
	/// <summary>
	/// This class is used as a namespace for the combinatorial functions.
	/// </summary>
	public sealed class Combinatorials
	{
		private Combinatorials()
		{
		}

		/// <param name="nMin">lower limit of the productorial</param>
		/// <param name="nMax">upper limit of the productorial</param>
		/// <returns></returns>
		static public long Productorial(int nMin, int nMax)
		{
			// An empty range (nMin > nMax) returns the empty product 1. Example:
			// Productorial(3, 5) = 3·4·5 = 60.
			if (nMin > nMax)
				return (1);
			long x = 1;
			// The long product is unchecked. 20! is the largest factorial that fits, and outside a
			// checked context larger products wrap silently.
			for (int i = nMin; i <= nMax; i++ )
				x *= i;
			return x;
		}
		/// <summary>
		/// WARNING: this function returns a {double} type, and can be used to
		/// get bigger productorials, but then only a number of 15 significant figures 
		/// are returned, the actual last figure may be diavaited in 1 unit.
		/// </summary>
		/// <param name="nMin">lower limit of the productorial</param>
		/// <param name="nMax">upper limit of the productorial</param>
		/// <returns></returns>
		static public double ProductorialDbl(int nMin, int nMax)
		{
			if (nMin > nMax)
				return (1);
			double x = 1;
			for (int i = nMin; i <= nMax; i++ )
				x *= i;
			return x;
		}
		/// <summary>
		/// Returns the division productorial Pr(mMin,mMax)/Pr(nMin,nMax) where Pr(a,b)
		/// is the productorial from a to b, and mMin∈[nMin,nMax] and mMax∈[nMin,nMax] 
		/// It does not calculates the two productorials and then divides them, 
		/// if the division terms are repeated in the upper and the lower 
		/// productorial, it removes them from both.
		/// </summary>
		/// <param name="mMin"></param>
		/// <param name="mMax"></param>
		/// <param name="nMin"></param>
		/// <param name="nMax"></param>
		/// <returns></returns>
		static public double ProductorialDivision(int mMin, int mMax, int nMin, int nMax)
		{
			double x = 1;
			int i1, i2;
			if((nMax-nMin)>(mMax-mMin))
			{
				// Each numerator term is paired with a denominator term, so partial results stay
				// near the final ratio instead of growing. The leftover terms of the longer range
				// are applied afterwards. Example: (4, 5, 1, 2) gives 4/1·5/2 = 10.
				for(i1 = mMin, i2 = nMin; i1 <= mMax; i2++, i1++)
					x *= (double)i1/(double)i2;
				for(i2=nMin+(mMax-mMin)+1; i2 <= nMax; i2++)
					x /= (double)i2;
			}
			else
			{
				for(i1 = mMin, i2 = nMin; i2 <= nMax; i2++, i1++)
					x *= (double)i1/(double)i2;
				for(i1=mMin+(nMax-nMin)+1; i1 <= mMax; i1++)
					x *= i1;
			}
			return (x);
		}
		static public long Variation(int n, int m)
		{
			if(m > n)
				return (-1);
			// V(n,m) = n!/(n-m)!, e.g. V(5,2) = 4·5 = 20. m = 0 gives the empty range (n+1, n) and
			// so 1.
			return Productorial(n-m+1, n);
		}
		static public double VariationDbl(int n, int m)
		{
			if(m > n)
				return (-1);
			return ProductorialDbl(n-m+1, n);
		}
		static public long Factorial(int n)
		{
			// Covers 0!, 1! and negative n, all of which return 1.
			if(n < 2)
				return 1;
			return Variation(n, n);
		}
		static public double FactorialDbl(int n)
		{
			if(n < 2)
				return 1;
			return VariationDbl(n, n);
		}
		/// <summary>
		/// Returns the number of differnt subsets of m elements from a group of n elements: Vn,m/m! 
		/// ("the order of the elements of the subset doesn't matter")
		/// WARNING: This function only returns correct values for small enough combinations whose
		/// results don't exceed the range of a <see cref="long"/>
		/// The function does not check which one is bigger
		/// </summary>
		/// <param name="n">Number of elements in the whole group</param>
		/// <param name="m">Number of elements in the subset</param>
		/// <returns>long</returns>
		static public long Combination(int n, int m)
		{
			// Each step turns C(n-m+i-1, i-1) into C(n-m+i, i): the product is divided at once, and
			// exactly, so the long holds numbers near the result instead of Vn,m. For m > n a zero
			// factor gives 0.
			long x = 1;
			for(int i = 1; i <= m; i++)
				x = x*(n-m+i)/i;  //long division 
			return(x);
		}
		/// <summary>
		/// Returns the number of differnt subsets of m elements from a group of n elements: Vn,m/m! 
		/// ("the order of the elements of the subset doesn't matter")
		/// WARNING: Although this function calculates the combination as a double using
		/// ProductorialDivision, it only returns correct values for small enough combinations whose
		/// results don't exceed the range of a <see cref="double"/>.
		/// </summary>
		/// <param name="n">Number of elements in the whole group</param>
		/// <param name="m">Number of elements in the subset</param>
		/// <returns>double</returns>
		static public double CombinationDbl(int n, int m)
		{
			// C(n,m) = Pr(n-m+1, n) / Pr(1, m). Both ranges have m terms, so only the paired loop
			// runs.
			return ProductorialDivision(n-m+1, n, 1, m); 
		}
	}

}
