/*
 * Returns an int version for each data type and bulk-updates the versions from a map.
 */
using System.Collections.Generic;

namespace blackcomb.common.versioning
{
	public interface IDataVersionProvider
	{
		int GetVersionForData(string dataType);

		void UpdateVersions(IDictionary<string, int> versions);
	}
}
