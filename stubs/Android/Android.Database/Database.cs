// Stand-in for Mono.Android (Xamarin.Android): Android.Database (ICursor, DataSetObserver).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database
{
	public interface ICursor : IJavaObject
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
	}

	/// <summary>A cursor over rows held in memory.</summary>
	internal sealed class ListCursor : Java.Lang.Object, ICursor
	{
		private readonly string[] columns;
		private readonly List<string[]> rows;

		public ListCursor(string[] columns, List<string[]> rows)
		{
			this.columns = columns;
			this.rows = rows;
		}

		public int Position { get; private set; } = -1;

		public bool MoveToFirst()
		{
			Position = 0;
			return rows.Count > 0;
		}

		public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

		/// <summary>
		/// Before MoveToFirst, Position is -1, so this throws ArgumentOutOfRangeException; Android
		/// throws CursorIndexOutOfBoundsException.
		/// </summary>
		public string GetString(int columnIndex) => rows[Position][columnIndex];
	}

	/// <summary>Told when an adapter's data changes.</summary>
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged()
		{
		}
	}
}
