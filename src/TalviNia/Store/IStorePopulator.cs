using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	// Fills a store container with one tile per purchase item.
	public interface IStorePopulator
	{
	}
}
