// Class: GARLETORConstants
//
// Separators of the lists written in tunable data.
//
public static class GARLETORConstants
{
    public const string COMMA = ",";
}
