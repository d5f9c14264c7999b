/*
 * Moves a cursor over a fixed snapshot of one meeting's sync history entries. Index runs from 0 to
 * Count, and Count is a past-the-end position meaning the latest state, where CurrentHistory is
 * null. GoBack and GoNext step within that range, and Reset returns to the latest state.
 */
using System.Collections.Generic;
using System.Linq;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.History
{
	/// <summary>
	/// Класс для навигации по истории изменений в встрече.
	/// </summary>
	public class HistoryNavigator
	{
		/// <summary>
		/// Shared instance with no entries: Index is 0, IsLatest is true, and both navigation flags
		/// are false.
		/// </summary>
		public static HistoryNavigator Empty { get; } = new HistoryNavigator(Enumerable.Empty<SyncHistory>());

		private readonly List<SyncHistory> meetChanges;

		public HistoryNavigator(IEnumerable<SyncHistory> meetChanges)
		{
			this.meetChanges = meetChanges.ToList();
			// Starts at the latest state; for example, with 3 entries Index is 3 until GoBack
			// moves it to entry 2.
			Index = this.meetChanges.Count;
		}

		public int Index { get; private set; }
		public int Count => meetChanges.Count;
		public bool IsLatest => Index >= meetChanges.Count;
		public bool AllowBack => meetChanges.Count > 0 && Index > 0;
		/// <summary>
		/// True whenever the cursor is not at the latest state.
		/// </summary>
		public bool AllowNext => meetChanges.Count > 0 && Index < meetChanges.Count;

		public SyncHistory CurrentHistory
		{
			get
			{
				if (meetChanges.Count > 0 && meetChanges.Count > Index)
					return meetChanges[Index];

				return null;
			}
		}

		public void GoBack()
		{
			if (Index > 0)
				Index--;
		}

		public void GoNext()
		{
			if (Index < meetChanges.Count)
				Index++;
		}

		public void Reset()
		{
			Index = meetChanges.Count;
		}
	}
}
