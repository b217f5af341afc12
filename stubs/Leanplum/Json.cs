// Stand-in for the Leanplum SDK's LeanplumSDK.MiniJSON.Json, writing through Newtonsoft.Json.
using Newtonsoft.Json;

namespace LeanplumSDK.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
