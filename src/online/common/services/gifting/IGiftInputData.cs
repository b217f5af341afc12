/*
 * Empty marker interface for gift input data; it declares no members.
 */
using System.Collections.Generic;
using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftInputData
	{
	}
}
