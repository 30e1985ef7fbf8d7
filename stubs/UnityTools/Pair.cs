// Stands in for the UnityTools utility library's Pair: Pair.Make groups values into one value that
// is equal to, and hashes like, any other group of equal values.
namespace UnityTools
{
	public static class Pair
	{
		public static (T1, T2, T3) Make<T1, T2, T3>(T1 first, T2 second, T3 third)
		{
			return (first, second, third);
		}
	}
}
