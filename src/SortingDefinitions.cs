/*
 * Declares a three-state value for sort buttons and a generic SortingParameter. Each parameter
 * pairs an integer value and a display name with separate ascending and descending comparison
 * delegates over two items of type T.
 */
using System;

using Lornetro;

public class SortingDefinitions {
	public enum SortingButtonState { DISABLED, ACTIVE_ASC, ACTIVE_DESC }
	
	public static void GetTypeNameFromItemDefId() {
	}
}

public class SortingParameter<T> {
	public int sortingValue;	// value you are filtering
	public string displayName;

	public Func<T, T, int> ascSortFunc;
	public Func<T, T, int> descSortFunc;

	/// <summary>
	/// The filterValue argument is stored as sortingValue.
	/// </summary>
	public SortingParameter(int filterValue, string displayName, Func<T, T, int> ascFunc, Func<T, T, int> descFunc) {
		sortingValue = filterValue;
		this.displayName = displayName;
		ascSortFunc = ascFunc;
		descSortFunc = descFunc;
	}
}
