/*
 * Implements signed fixed-point numbers held in one int with 8 fractional bits, so a raw value of
 * 256 means 1.0. Arithmetic, comparison, rounding, square root, parsing and text output all work
 * on that raw value. Trigonometry goes through quarter-turn lookup tables that the static
 * constructor builds once. Angles are scaled so 256 steps cover 90 degrees, SinLookup folds any
 * step into the first quadrant by symmetry, and cosine, tangent and arcsine are derived from sine
 * and arccosine. Constants come from Fraction, which divides two scaled integers. Text is
 * converted through an (integer, thousandths) pair, with Parse and the two-int constructor reading
 * it and ToParts writing it.
 */
using System.Text;
using System;

namespace GARLETOR
{
	public struct fpInt32 
	{
		/// <summary>
		/// This is the real number times 256 (1 &lt;&lt; kPrecision). Serialize and Deserialize
		/// expose it unchanged.
		/// </summary>
		public int value;

		public const int kPrecision = 8;
		private const int kLookupTableBitPrecision = 8;

		/// <summary>
		/// Holds the low kPrecision bits, which is 255. The static constructor builds it, and
		/// MantissaToBits uses it to extract the fractional part.
		/// </summary>
		public static readonly int kMantissaBitmask;

		private static readonly int[] sinLookupInt;
		private static readonly int[] arccosLookupInt;

		private static fpInt32[] sinLookupFixed; // min fractional unit down to .005 
		/// <summary>
		/// Indexed by the positive fractional part of a cosine, in 256ths. Entries are in degrees
		/// because the static constructor multiplies each one by 90.
		/// </summary>
		private static fpInt32[] arccosLookupFixed;

		/// <summary>
		/// One quarter turn is 256 lookup steps, so a full turn is 1024. SinLookup folds its index
		/// against these bounds.
		/// </summary>
		private const    int kLookup90 = 0x100; //256
		private const    int kLookup180 = 0x200; //512
		private const    int kLookup270 = 0x300; //768
		private const    int kLookup360 = 0x400; //1024

		/// <summary>
		/// Equals 1 &lt;&lt; kPrecision, so it serves both as raw 1.0 and as the number of steps in
		/// a quarter turn.
		/// </summary>
		private static readonly int kOneInternal = kLookup90;
		public static readonly fpInt32 kZero = new fpInt32(0);

		public static readonly fpInt32 kOne = new fpInt32(1);
		public static readonly fpInt32 kHalf = Fraction(1, 2);
		public static readonly fpInt32 kOneOver100 = Fraction(1, 100);

		/// <summary>
		/// Fraction(22, 7) gives a raw value of 804, which is 3.140625.
		/// </summary>
		public static readonly fpInt32 kPi = Fraction(22, 7);             // very rough PI, will work for time being
		public static readonly fpInt32 kTwoPi = Fraction(44, 7);
		public static readonly fpInt32 kPiOverTwo = Fraction(11, 7);
		public static readonly fpInt32 kPiOverFour = Fraction(11, 14);
		public static readonly fpInt32 kDegToRad = Fraction(11, 630);
		public static readonly fpInt32 kRadToDeg = Fraction(630, 11);

		/// <summary>
		/// Fraction(256, 90) gives a raw value of 728, about 2.84 lookup steps per degree.
		/// </summary>
		private static readonly fpInt32 kDegToLookup = Fraction(kLookup90, 90);
		/// <summary>
		/// The raw value 65536 divided by kPiOverTwo (raw 402) gives a raw value of 41734, about
		/// 163 lookup steps per radian.
		/// </summary>
		private static readonly fpInt32 kRadToLookup = new fpInt32(kLookup90) / kPiOverTwo;

		private static readonly char[] separators = new [] { '.' };

		static fpInt32()
		{
			//values between 0 and 90 because we can generate the rest with symetry
			sinLookupInt = new[]  // sin of angle between zero and ninety
			{
				0, 13176711, 26352927, 39528151, 52701886, 65873638, 79042909, 92209204, 105372028, 118530884, 131685278, 144834714, 157978697, 171116732, 184248325, 197372981, 210490205, 223599506, 236700387, 249792357,
				262874923, 275947591, 289009870, 302061268, 315101294, 328129456, 341145265, 354148229, 367137860, 380113668, 393075166, 406021864, 418953276, 431868914, 444768293, 457650927, 470516330,
				483364018, 496193509, 509004317, 521795962, 534567962, 547319836, 560051103, 572761285, 585449902, 598116478, 610760535, 623381597, 635979189, 648552837, 661102067, 673626407, 686125386,
				698598532, 711045377, 723465451, 735858286, 748223418, 760560379, 772868705, 785147933, 797397601, 809617248, 821806412, 833964637, 846091463, 858186434, 870249094, 882278991, 894275670,
				906238680, 918167571, 930061893, 941921199, 953745042, 965532977, 977284561, 988999350, 1000676904, 1012316783, 1023918549, 1035481765, 1047005996, 1058490807, 1069935767, 1081340444,
				1092704410, 1104027236, 1115308495, 1126547764, 1137744620, 1148898639, 1160009404, 1171076494, 1182099495, 1193077990, 1204011566, 1214899812, 1225742317, 1236538674, 1247288476,
				1257991319, 1268646799, 1279254514, 1289814067, 1300325059, 1310787094, 1321199779, 1331562722, 1341875532, 1352137821, 1362349203, 1372509293, 1382617709, 1392674071, 1402677998,
				1412629116, 1422527049, 1432371425, 1442161873, 1451898024, 1461579512, 1471205973, 1480777043, 1490292363, 1499751575, 1509154321, 1518500249, 1527789006, 1537020242, 1546193611,
				1555308767, 1564365365, 1573363067, 1582301532, 1591180424, 1599999410, 1608758156, 1617456334, 1626093615, 1634669674, 1643184190, 1651636840, 1660027307, 1668355275, 1676620430,
				1684822462, 1692961061, 1701035921, 1709046738, 1716993210, 1724875039, 1732691926, 1740443579, 1748129706, 1755750016, 1763304223, 1770792043, 1778213193, 1785567395, 1792854371,
				1800073847, 1807225552, 1814309215, 1821324571, 1828271354, 1835149305, 1841958163, 1848697672, 1855367579, 1861967633, 1868497584, 1874957188, 1881346200, 1887664381, 1893911493,
				1900087299, 1906191569, 1912224071, 1918184579, 1924072869, 1929888719, 1935631909, 1941302224, 1946899449, 1952423376, 1957873794, 1963250500, 1968553290, 1973781966, 1978936329,
				1984016187, 1989021348, 1993951623, 1998806828, 2003586778, 2008291294, 2012920199, 2017473319, 2021950482, 2026351520, 2030676267, 2034924560, 2039096240, 2043191148, 2047209132,
				2051150039, 2055013722, 2058800034, 2062508834, 2066139982, 2069693340, 2073168776, 2076566158, 2079885359, 2083126253, 2086288718, 2089372636, 2092377891, 2095304368, 2098151959,
				2100920555, 2103610052, 2106220350, 2108751350, 2111202957, 2113575078, 2115867624, 2118080509, 2120213650, 2122266965, 2124240379, 2126133816, 2127947205, 2129680478, 2131333570,
				2132906418, 2134398964, 2135811151, 2137142926, 2138394238, 2139565041, 2140655291, 2141664947, 2142593969, 2143442325, 2144209981, 2144896908, 2145503082, 2146028478, 2146473078,
				2146836865, 2147119824, 2147321945, 2147443221
			};

			arccosLookupInt = new[]
			{
				int.MaxValue, 2142143279, 2136802830, 2131462219, 2126121362, 2120780180, 2115438590, 2110096511, 2104753860, 2099410557, 2094066519, 2088721664, 2083375910, 2078029176, 2072681377,
				2067332433, 2061982260, 2056630776, 2051277897, 2045923541, 2040567623, 2035210060, 2029850769, 2024489665, 2019126664, 2013761681, 2008394632, 2003025430, 1997653991, 1992280229,
				1986904057, 1981525390, 1976144140, 1970760220, 1965373542, 1959984019, 1954591561, 1949196081, 1943797489, 1938395695, 1932990609, 1927582141, 1922170198, 1916754691, 1911335525,
				1905912609, 1900485849, 1895055152, 1889620423, 1884181566, 1878738487, 1873291088, 1867839273, 1862382944, 1856922004, 1851456351, 1845985888, 1840510513, 1835030125, 1829544622,
				1824053901, 1818557859, 1813056390, 1807549389, 1802036750, 1796518366, 1790994128, 1785463928, 1779927654, 1774385197, 1768836443, 1763281280, 1757719593, 1752151267, 1746576186,
				1740994231, 1735405284, 1729809224, 1724205931, 1718595281, 1712977151, 1707351416, 1701717948, 1696076621, 1690427303, 1684769865, 1679104175, 1673430097, 1667747497, 1662056237,
				1656356179, 1650647182, 1644929103, 1639201800, 1633465126, 1627718933, 1621963073, 1616197392, 1610421739, 1604635956, 1598839888, 1593033373, 1587216250, 1581388355, 1575549521,
				1569699579, 1563838357, 1557965683, 1552081379, 1546185266, 1540277163, 1534356886, 1528424246, 1522479054, 1516521117, 1510550238, 1504566218, 1498568854, 1492557942, 1486533270,
				1480494627, 1474441797, 1468374559, 1462292690, 1456195961, 1450084142, 1443956997, 1437814286, 1431655764, 1425481184, 1419290291, 1413082828, 1406858532, 1400617135, 1394358365,
				1388081942, 1381787585, 1375475003, 1369143901, 1362793978, 1356424928, 1350036437, 1343628184, 1337199844, 1330751083, 1324281560, 1317790927, 1311278828, 1304744899, 1298188770,
				1291610058, 1285008377, 1278383327, 1271734502, 1265061484, 1258363848, 1251641155, 1244892959, 1238118800, 1231318209, 1224490702, 1217635786, 1210752953, 1203841684, 1196901442,
				1189931681, 1182931836, 1175901329, 1168839565, 1161745932, 1154619801, 1147460525, 1140267439, 1133039855, 1125777069, 1118478353, 1111142958, 1103770109, 1096359010, 1088908838,
				1081418743, 1073887848, 1066315248, 1058700004, 1051041147, 1043337676, 1035588553, 1027792702, 1019949009, 1012056321, 1004113438, 996119118, 988072070, 979970950, 971814366, 963600864,
				955328934, 946997000, 938603423, 930146489, 921624410, 913035319, 904377262, 895648194, 886845974, 877968358, 869012990, 859977396, 850858974, 841654987, 832362551, 822978623, 813499991,
				803923259, 794244830, 784460894, 774567405, 764560061, 754434284, 744185191, 733807565, 723295824, 712643983, 701845613, 690893792, 679781052, 668499315, 657039824, 645393056, 633548628,
				621495185, 609220265, 596710143, 583949645, 570921925, 557608193, 543987388, 530035776, 515726447, 501028687, 485907183, 470320995, 454222220, 437554211, 420249165, 402224790, 383379562,
				363585777, 342679013, 320441403, 296573627, 270644627, 241992615, 209503199, 171002772, 120877780
			};

			// 8 bits of precision
			sinLookupFixed = new fpInt32[kLookup90];
			arccosLookupFixed = new fpInt32[kLookup90];

			fpInt32 newValue;
			// Shifting each 32-bit table entry right by 23 keeps its top bits as an fpInt32 with 8
			// fractional bits.
			const int kShiftAmount = (32 - (kLookupTableBitPrecision + 1));

			// Both int tables are read with the same index, so arccosLookupInt must be at least as
			// long as sinLookupInt. Both fixed arrays must also hold every index.
			for (int i = 0;
				i < sinLookupInt.Length;
				i++)
			{
				newValue.value = sinLookupInt[i] >> kShiftAmount;
				sinLookupFixed[i] = newValue;
				newValue.value = (arccosLookupInt[i] >> kShiftAmount) * 90; // the 90 turns it into degrees
				arccosLookupFixed[i] = newValue;
			}

			// Sets bits kPrecision-1 down to 0, which gives 255 for 8 bits.
			int bitmask = 0;
			for (int bit = kPrecision - 1; bit > -1; bit--)
			{
				bitmask |= 1 << bit;
			}
			kMantissaBitmask = bitmask;
		}

		public fpInt32( int _value )
		{
			// Scales a whole number, so 3 becomes raw 768.
			value = _value << kPrecision;
		}

		/// <summary>
		/// _mantissa is in thousandths. For example, (1, 500) gives 256 | (500 &lt;&lt; 8) / 1000 =
		/// 256 | 128 = 384, which is 1.5. A mantissa from 0 to 999 keeps the fractional bits below
		/// 256, so the OR never touches the integer bits.
		/// </summary>
		public fpInt32( int _value, int _mantissa )
		{
			bool negative = false;
			// A zero integer part cannot carry a sign, so a negative mantissa makes the whole
			// value negative: (0, -250) gives raw -64, which is -0.25. With a non-zero integer
			// part, a negative mantissa only loses its sign.
			if (_mantissa < 0)
			{
				_mantissa = -_mantissa;
				if (_value == 0)
				{
					negative = true;
				}
			}
			if (_value < 0 || negative)
			{
				// The magnitude is built positive and then negated: (-2, 500) gives -(512 | 128) =
				// -640, which is -2.5.
				value = -(((-_value) << kPrecision) | (((_mantissa) << kPrecision) / 1000));
			}
			else
			{
				value = (_value << kPrecision) | (((_mantissa) << kPrecision) / 1000);
			}
		}

		public fpInt32(float _value)
		{
			// Rounds to the nearest 256th: 0.1f becomes 25.6, which rounds to raw 26.
			value = (int)Math.Round( _value * kOneInternal );
		}

		private static fpInt32 ArccosLookup(fpInt32 index)
		{
			// Inputs outside [-1, 1] throw. The exact values 0, -1 and 1 return fixed angles
			// before any table is read.
			if( index > kOne || index < -kOne )
			{
				throw( new Exception( "Value not between -1 and 1!" ) );
			}
			else if (index == fpInt32.kZero)
			{
				return new fpInt32( 90 );
			}
			else if( index == -fpInt32.kOne )
			{
				return new fpInt32(180);
			}
			else if (index == fpInt32.kOne)
			{
				return new fpInt32(0);
			}
			else
			{
				// For a positive x, the low 8 bits are the fraction in 256ths. For a negative x,
				// the two's-complement bits give 256 minus that fraction. For example, -0.25 (raw
				// -64) yields 192, so kLookup90 - 192 = 64 recovers the index for +0.25, and the
				// result is 180 minus acos(0.25).
				int ind = ( index.MantissaToBits() >> 0 );

				if( index > kZero )
				{
					return arccosLookupFixed[ind];
				}
				else
				{
					return new fpInt32(180) - arccosLookupFixed[kLookup90 - ind];
				}
			}
		}

		/// <summary>
		/// Takes an index in lookup steps (1024 per turn) and returns the sine using only the
		/// first-quadrant table.
		/// </summary>
		private static fpInt32 SinLookup(int index) //index is in kPrecision bits
		{
			// % keeps the sign of the dividend, so a negative remainder is moved up one turn: -100
			// becomes 924.
			index %= kLookup360;
			if( index < 0 )
			{
				index += kLookup360;
			}

			if( index == 0 )
			{
				return kZero;
			}
			else if( index < kLookup90 )
			{
				return sinLookupFixed[index];
			}
			else if( index == kLookup90 )
			{
				return kOne;
			}
			else if( index < kLookup180 )
			{
				// The second quadrant mirrors the first: index 300 reads table entry 256 - 44 =
				// 212.
				return sinLookupFixed[( kLookup90 - ( index - kLookup90 ) )];
			}
			else if( index == kLookup180 )
			{
				return kZero;
			}
			else if( index < kLookup270 )
			{
				// The third quadrant negates the first: index 600 gives -table[88].
				return -sinLookupFixed[index - kLookup180];
			}
			else if( index == kLookup270 )
			{
				return -kOne;
			}
			else
			{
				// The fourth quadrant mirrors and negates: index 900 gives -table[124].
				return -sinLookupFixed[( kLookup90 - ( index - kLookup270 ) )];
			}
		}

		public static fpInt32 SinDeg( fpInt32 deg )
		{
			// For 30 degrees: raw 7680 times 728, shifted right by 8, gives 21840. The int cast
			// then shifts again, so the lookup step is 85.
			return SinLookup( (int)( deg * kDegToLookup ) ); // lookup with 1 int bit of accuracy (90/256deg per bit)
		}

		public static fpInt32 SinRad( fpInt32 rad )
		{
			// Works like SinDeg, but scales by kRadToLookup instead of kDegToLookup.
			return SinLookup( (int)( rad * kRadToLookup ) );
		}

		public static fpInt32 CosDeg( fpInt32 deg )
		{
			// Cosine is sine shifted a quarter turn ahead.
			return SinDeg( deg + new fpInt32( 90 ) );
		}

		public static fpInt32 CosRad( fpInt32 rad )
		{
			return SinRad( rad + kPiOverTwo );
		}

		public static fpInt32 ArccosDeg( fpInt32 x) //assumes x is between -1 and 1  (0-1 indexed)
		{
			//lookup
			return ArccosLookup( x );
		}

		public static fpInt32 ArcsinDeg( fpInt32 x ) //assumes x is between -1 and 1  (0-1 indexed)
		{
			// Computes 90 minus acos(x), and keeps the same range check and special cases.
			return -(ArccosLookup( x ) - new fpInt32(90) );
		}

		public static fpInt32 TanDeg( fpInt32 deg )
		{
			// If the cosine comes back as raw 0, the 64-bit division throws DivideByZeroException.
			return SinDeg( deg )/CosDeg( deg );
		}

		public static fpInt32 TanRad( fpInt32 rad )
		{
			return SinRad( rad )/CosRad( rad );
		}

		public int ToInt()
		{
			// The arithmetic shift floors toward negative infinity, so -1.25 (raw -320) gives -2.
			return value >> kPrecision;
		}

		public double ToDouble()
		{
			return value / (double)kOneInternal;
		}

		public float ToFloat()
		{
			return value / (float)kOneInternal;
		}

		/// <summary>
		/// The shift floors, so the remainder is always 0 to 255, and half or more rounds up. For
		/// example, 2.5 gives 3, -1.25 gives whole -2 with remainder 192 and so returns -1, and
		/// -2.5 gives -3 with remainder 128 and so returns -2.
		/// </summary>
		public static int Round( fpInt32 input )
		{
			int whole = input.value >> kPrecision;
			int mantissa = input.value - whole * kOneInternal;

			if( mantissa >= kOneInternal / 2 )
			{
				return whole + 1;
			}
			else
			{
				return whole;
			}
		}

		public static int Ceiling( fpInt32 input )
		{
			// C# % keeps the sign, so -1.25 (raw -320) leaves -64. That is non-zero, so the result
			// is floor -2 plus 1, which is -1.
			if (input.value % kOneInternal == 0)
			{
				return input.value >> kPrecision;
			}
			else
			{
				int whole = input.value >> kPrecision;
				return whole + 1;
			}
		}

		public static fpInt32 Abs( fpInt32 input )
		{
			// The literal 0 converts implicitly to a raw 0 fpInt32.
			if( input < 0 )
			{
				return -input;
			}
			return input;
		}

		public static explicit operator int( fpInt32 input )
		{
			// Floors the same way ToInt does.
			return input.value >> kPrecision;
		}

		public static explicit operator float( fpInt32 input )
		{
			return input.value / (float)kOneInternal;
		}

		/// <summary>
		/// Because this conversion is implicit, plain int operands in comparisons and arithmetic
		/// are scaled by 256 first.
		/// </summary>
		public static implicit operator fpInt32( int input )
		{
			return new fpInt32( input );
		}

		public static fpInt32 operator +( fpInt32 lhs, fpInt32 rhs )
		{
			fpInt32 returnValue;
			returnValue.value = lhs.value + rhs.value;
			return returnValue;
		}

		public static fpInt32 operator -( fpInt32 lhs, fpInt32 rhs )
		{
			fpInt32 returnValue;
			returnValue.value = lhs.value - rhs.value;
			return returnValue;
		}

		public static fpInt32 operator -( fpInt32 lhs )
		{
			fpInt32 returnValue;
			returnValue.value = -lhs.value;
			return returnValue;
		}

		public static fpInt32 operator *( fpInt32 lhs, fpInt32 rhs )
		{
			fpInt32 returnValue;
			// fpInt32 is too precise to use normal int as backing
			long temporary = ( (long)lhs.value * (long)rhs.value ) >> fpInt32.kPrecision;
			returnValue.value = (int)( temporary );
			return returnValue;
		}

		public static fpInt32 operator *( fpInt32 lhs, int rhs )
		{
			fpInt32 returnValue;
			// The int factor is not scaled, so the product needs no shift.
			returnValue.value = lhs.value * rhs;
			return returnValue;
		}

		public static fpInt32 operator /( fpInt32 lhs, fpInt32 rhs )
		{
			//don't forget to divide out the precision!
			long temporarylhsValue = (long)lhs.value << fpInt32.kPrecision;

			// Shifting the dividend first keeps 8 fractional bits: 3 / 2 is (768 << 8) / 512 =
			// 384, which is 1.5. A raw zero divisor throws DivideByZeroException.
			long temporaryValue = temporarylhsValue / (long)rhs.value;

			fpInt32 returnValue;
			returnValue.value = (int)( temporaryValue );
			return returnValue;
		}

		public static fpInt32 operator %( fpInt32 lhs, fpInt32 rhs )
		{
			fpInt32 returnValue;
			// Both operands share the same scale, so the remainder is already scaled. Its sign
			// follows lhs.
			returnValue.value = lhs.value % rhs.value;
			return returnValue;
		}

		public static bool operator ==( fpInt32 lhs, fpInt32 rhs )
		{
			return ( lhs.value == rhs.value );
		}

		public static bool operator !=( fpInt32 lhs, fpInt32 rhs )
		{
			return !( lhs.value == rhs.value );
		}

		public static bool operator >( fpInt32 lhs, fpInt32 rhs )
		{
			return ( lhs.value > rhs.value );
		}

		public static bool operator <( fpInt32 lhs, fpInt32 rhs )
		{
			return ( lhs.value < rhs.value );
		}

		public static bool operator >=( fpInt32 lhs, fpInt32 rhs )
		{
			return ( lhs.value >= rhs.value );
		}

		public static bool operator <=( fpInt32 lhs, fpInt32 rhs )
		{
			return ( lhs.value <= rhs.value );
		}

		public static fpInt32 Max( fpInt32 one, fpInt32 two )
		{
			// On a tie the second argument is returned. Min does the same.
			if( one > two )
			{
				return one;
			}
			return two;
		}

		public static fpInt32 Min( fpInt32 one, fpInt32 two )
		{
			if( one < two )
			{
				return one;
			}
			return two;
		}

		public static fpInt32 Clamp( fpInt32 value, fpInt32 min, fpInt32 max )
		{
			// When max is greater than min, this is an ordinary clamp. Otherwise the checks swap
			// roles: a value below max returns max, and a value above min returns min.
			if( max > min )
			{
				if( value < min ) return min;
				if( value > max ) return max;
				return value;
			}
				
			if( value < max ) return max;
			if( value > min ) return min;

			return value;
		}

		public static fpInt32 Fraction( int numerator, int denominator )
		{
			// Both operands are scaled, and the division removes one scale factor: Fraction(1, 2)
			// is (256 << 8) / 512 = 128.
			return new fpInt32( numerator )/new fpInt32( denominator );
		}

		public override bool Equals( object o )
		{
			// Unboxing throws InvalidCastException for an object of another type and
			// NullReferenceException for null.
			fpInt32 other = (fpInt32)o;
            return this == other;

		}

		public override int GetHashCode()
		{
			int hash = 17;
			// The hash depends only on value, so values that compare equal with == always hash
			// alike.
			hash = hash*23 + value.GetHashCode();
			return hash;
		}

		public override string ToString()
		{
            StringBuilder ret = new StringBuilder();
			int val = value;
			if (value < 0)
			{
				val = Math.Abs(value);
                ret.Append("-");
			}
			// The integer part comes from the magnitude. The fraction is the low 8 bits divided by
			// 256, printed as a float, and only the digits after its point are appended: raw 384
			// becomes "1" + "." + "5".
			ret.Append((val >> 8).ToString());
			ret.Append(".");
			int mantissa = 0x000000ff;
			mantissa = (val & mantissa);
			float frac = mantissa/(256f);
			string fracString = frac.ToString();
			// A zero fraction prints as "0" with no point, so IndexOf returns -1 and Substring(0)
			// appends "0": raw 512 becomes "2.0".
			int offset = fracString.IndexOf('.');
			ret.Append(fracString.Substring(offset + 1));
			return ret.ToString();
		}

		public string ToString( string formatString )
		{
			// Formatting goes through the float value, so it inherits float rounding.
			return ( ( (float)this ).ToString( formatString ) );
		}

		public static fpInt32 Parse( string str )
		{
			if( str.Contains( "." ) )
			{
				// The fraction is cut or padded to exactly three digits and read as thousandths:
				// "1.25" becomes (1, 250), which is raw 320.
				string[] tokens = str.Split( separators );

				//some strings don't have ints because they are fractions...
				if( tokens[0].Length == 0 )
				{
					tokens[0] = "0";
				}

				if( tokens[1].Length > 3 )
				{
					tokens[1] = tokens[1].Substring( 0, 3 );
				}
				else
				{
					while( tokens[1].Length < 3 )
					{
						tokens[1] += "0";
					}
				}

				//check if this is a negative number
				if( tokens[0] == "-" || tokens[0].Length == 2 && tokens[0][0] == '-' && tokens[0][1] == '0' )
				{
					tokens[0] = "0";
					tokens[1] = "-" + tokens[1];
				}

				return new fpInt32( int.Parse( tokens[0] ), int.Parse( tokens[1] ) );
			}
			else
			{
				return new fpInt32( int.Parse( str ) );
			}
		}

		public void ToParts( out int returnedInteger, out int returnedMantissa )
		{
			// Integer division truncates toward zero, unlike >>, so -1.5 (raw -384) gives -1 and a
			// remainder of -128.
			returnedInteger = value / kOneInternal;
			// Converts the remainder into thousandths: 128 * 1000 >> 8 = 500.
			returnedMantissa = ( value - kOneInternal * returnedInteger ) * 1000 >> kPrecision;

			if( returnedMantissa < 0 )
				returnedMantissa = -returnedMantissa;

			// Adding 1 makes the thousandths constructor return the same raw fraction. For
			// example, raw 26 gives 101, which becomes 102, and (102 << 8) / 1000 = 26; 101 would
			// give 25.
			if (returnedMantissa > 0)
			{	// if the remainder is non-zero, assume it's at least 1
				returnedMantissa = returnedMantissa + 1;
			}

			if (returnedMantissa >= 1000)
			{
				returnedMantissa = 999;
			}
		}

		public int MantissaToBits()
		{
			// For negative values these are two's-complement bits, not the magnitude of the
			// fraction. ArccosLookup relies on this.
			return value & kMantissaBitmask;
		}

		public static fpInt32 Sqrt( fpInt32 input )
		{
			// Takes the integer square root of the raw magnitude by the bit-by-bit method over
			// powers of four. A negative input gives the root of its absolute value.
			int num = input.value;

			if( num < 0 )
				num = -num;

			int res = 0;
			int bit = 1 << 30; // The second-to-top bit is set

			// "bit" starts at the highest power of four <= the argument.
			while( bit > num ) // The bit is even bigger than the number, clean it up
				bit >>= 2;

			while( bit != 0 )
			{
				if( num >= res + bit )
				{
					num -= res + bit;
					res = ( res >> 1 ) + bit;
				}
				else
					res >>= 1;

				bit >>= 2;
			}

			fpInt32 returnValue = new fpInt32( 0 );
			// The square root of the raw value is sqrt(x * 256) = 16 * sqrt(x), so multiplying by
			// 16 restores the scale. For example, 4.0 (raw 1024) gives 32, which becomes 512, or
			// 2.0.
			returnValue.value = res << 4; // we have to shift by 4 so that we are still precice 

			return returnValue;
		}

		/// <summary>
		/// Returns the raw scaled value, which Deserialize restores unchanged.
		/// </summary>
		public int Serialize()
		{
			return value;
		}

		public void Deserialize( int value )
		{
			this.value = value;
		}

		public static void Tests()
		{
			fpInt32 one = new fpInt32( 50, 0 );
			fpInt32 two = new fpInt32( 50, 0 );

			fpInt32 aOld = new fpInt32( 10, 0);

			fpInt32 newPos = new fpInt32( 50, 0 );

			fpInt32 lRes = new fpInt32( 3025,0 );
			fpInt32 rRes = new fpInt32( 60, 0 );
		}
	}
}
