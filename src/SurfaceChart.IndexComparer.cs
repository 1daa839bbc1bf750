/*
 * Compares two indexes by the m_values entries they select.
 */
namespace ChartDirector
{
	public partial class SurfaceChart
	{
		private partial class IndexComparer<T>
		{
			public int Compare(int x, int y)
			{
				return m_values[x].CompareTo(m_values[y]);
			}
		}
	}
}
