// Stand-in for NGUI's ByteReader (reads text assets line by line); only its static reset is used.
public class ByteReader
{
	public static void ResetStaticVariables()
	{
	}
}
