// Class: StringConstants
//
// Localisation keys shared by popups and screens; each key is its own value.
//
public static class StringConstants
{
	public const string LOC_OK = "OK";
}
