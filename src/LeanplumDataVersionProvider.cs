/*
 * Supplies data versions from Leanplum variables. Each short data-version key is translated to its
 * Leanplum name, and the variable's string value is parsed as an integer. Version 1 is used
 * whenever the value is not a number. GetAllVersions does this for every const string in
 * DataVersionKeys.
 */
using System;
using System.Collections.Generic;
using TalviNia.Analytics;

public class LeanplumDataVersionProvider : blackcomb.common.versioning.IDataVersionProvider
{
	private readonly LeanplumManager _leanplumManager;

	public LeanplumDataVersionProvider(LeanplumManager leanplumManager)
	{
		_leanplumManager = leanplumManager;
	}

	int blackcomb.common.versioning.IDataVersionProvider.GetVersionForData(string dataType)
	{
		string dataKey = LeanplumDataVersionKeyConverter.DataVersionKeyToLeanplumKey(dataType);
		// Null, empty or non-numeric values fail TryParse, so they yield version 1; "7" yields 7.
		if (!int.TryParse(_leanplumManager.GetVariable(dataKey).valueString, out var result))
		{
			result = 1;
		}
		return result;
	}

	void blackcomb.common.versioning.IDataVersionProvider.UpdateVersions(IDictionary<string, int> versions)
	{
	}

	private int GetVersionIntForDataVersionKey(string dataVersionKey)
	{
		string dataKey = LeanplumDataVersionKeyConverter.DataVersionKeyToLeanplumKey(dataVersionKey);
		string valueString = _leanplumManager.GetVariable(dataKey).valueString;
		if (string.IsNullOrEmpty(valueString))
		{
			return 1;
		}
		int result;
		if (!int.TryParse(valueString, out result))
		{
			return 1;
		}
		return result;
	}

	public Dictionary<string, int> GetAllVersions()
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>(18, StringComparer.Ordinal);
		IDictionary<string, string> dataVersionKeysByVariableName = LeanplumDataVersionKeyConverter.GetDataVersionKeysByVariableName();
		// Result keys are the constants' values, not their field names, so two constants with
		// equal values produce a single entry.
		foreach (string value in dataVersionKeysByVariableName.Values)
		{
			dictionary[value] = GetVersionIntForDataVersionKey(value);
		}
		return dictionary;
	}
}
