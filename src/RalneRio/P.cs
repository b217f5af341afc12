/*
 * Gathers string constants whose values equal their own names, so P.abcd and the literal "abcd"
 * are the same string.
 */
namespace RalneRio
{
	/// <summary>
	/// The hidden shader property and message strings of the shader tools, by key; nothing is decoded: each stands
	/// for itself.
	/// </summary>
	public static class P
	{
		/// <summary>
		/// Each value is used wherever its constant is referenced, so editing a value changes that
		/// string at every use, while renaming a constant changes only the code.
		/// </summary>
		public const string abcd = "abcd";
		public const string abcde = "abcde";
		public const string bcdef = "bcdef";
		public const string cdefg = "cdefg";
		public const string defg = "defg";
		public const string efghi = "efghi";
		public const string fghij = "fghij";
		public const string fghijk = "fghijk";
		public const string ghijk = "ghijk";
		public const string hijk = "hijk";
		public const string hijkl = "hijkl";
		public const string ijkl = "ijkl";
		public const string jklmn = "jklmn";
		public const string klmno = "klmno";
		public const string lmnop = "lmnop";
		public const string lmnopq = "lmnopq";
		public const string mnopq = "mnopq";
		public const string opqrs = "opqrs";
		public const string pqrst = "pqrst";
		public const string qrstu = "qrstu";
		public const string rstuv = "rstuv";
		public const string rstuvw = "rstuvw";
		public const string tuvwx = "tuvwx";
		public const string uvwxy = "uvwxy";
		public const string vwxyz = "vwxyz";
		public const string wxyz = "wxyz";
		public const string wxyza = "wxyza";
		public const string xyzab = "xyzab";
		public const string zabcd = "zabcd";
		public const string zbcde = "zbcde";
	}
}
