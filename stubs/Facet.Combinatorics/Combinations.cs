// Stand-in for the Facet.Combinatorics library: Combinations<T>, every k-subset of a list once,
// in index order (lexicographic by position).
using System.Collections;
using System.Collections.Generic;

namespace Facet.Combinatorics
{
	public class Combinations<T> : IEnumerable<IList<T>>
	{
		private IList<T> values;
		private int k;

		public Combinations(IList<T> values, int lowerIndex)
		{
			this.values = values;
			k = lowerIndex;
		}

		public IEnumerator<IList<T>> GetEnumerator()
		{
			int n = values.Count;
			if (k < 0 || k > n)
				yield break;
			int[] idx = new int[k];
			for (int i = 0; i < k; i++)
				idx[i] = i;
			while (true)
			{
				List<T> comb = new List<T>(k);
				foreach (int i in idx)
					comb.Add(values[i]);
				yield return comb;
				// Advance the rightmost index that can still move, then reset the ones after it.
				int p = k - 1;
				while (p >= 0 && idx[p] == n - k + p)
					p--;
				if (p < 0)
					yield break;
				idx[p]++;
				for (int i = p + 1; i < k; i++)
					idx[i] = idx[i - 1] + 1;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
