/*
 * Wraps one fpInt32 so XmlSerializer can store it as a string attribute named value, and provides
 * the text conversions that SimVector3Serialized also calls. FPToString writes the integer part, a
 * point and three thousandths digits taken from ToParts. StringToFP reads that form back through
 * the thousandths constructor, so FPToString(1.5) gives "1.501" and StringToFP turns that back
 * into raw 384. A sign on a zero integer part is handled separately in both directions.
 */
using System.Xml.Serialization;
using System;

namespace GARLETOR
{
    [Serializable]
    public class fpInt32Serialized : CopyableType
    {
        fpInt32 fixedPoint;
        
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. fixedPoint stays zero until
        /// value is set.
        /// </summary>
        public fpInt32Serialized()
        {
        }

        public fpInt32Serialized( fpInt32 fp )
        {
            fixedPoint = fp;
        }

        public fpInt32Serialized( string str )
        {
            fixedPoint = StringToFP( str );
        }

        public fpInt32Serialized( int value )
        {
            fixedPoint = new fpInt32( value );
        }

        public fpInt32Serialized( int value, int mantissa )
        {
            fixedPoint = new fpInt32( value, mantissa );
        }

        public override string ToString()
        {
            return FPToString( fixedPoint );
        }

        public fpInt32 GetFP()
        {
            return fixedPoint;
        }

        [XmlAttribute]
        public string value
        {
            set
            {
                fixedPoint = StringToFP( value );
            }
            get
            {
                return FPToString( fixedPoint );
            }
        }

        public static string FPToString( fpInt32 fp )
        {
            bool neg = false;
            // For values between -1 and 0, ToParts returns integer 0, which has no sign, so the
            // sign is recorded here.
            if( fp < (fpInt32)0 )
                neg = true;

            int integer;
            int mantissa;

            fp.ToParts( out integer, out mantissa );

            string mantissaStr = mantissa.ToString();

            // Pads to three digits, so a mantissa of 51 becomes "051".
            while( mantissaStr.Length < 3 )
                mantissaStr = "0" + mantissaStr;


            string intStr = integer.ToString();

            // For example, -0.25 (raw -64) becomes "-0.251". For a non-zero integer part, the
            // integer text already carries the sign.
            if( neg && integer == 0 )
                intStr = "-" + intStr;

            return intStr + separators[0] + mantissaStr;
        }

        public static fpInt32 StringToFP( string str )
        {
            /**
             * Can not just call int.Parse or float.Parse
             * have to manually control how ints and floats are handled
             *  because int.Parse("123.123") (for example) fails because of the decimal. but we don't want to loose that decimal
             */


            if( str.Contains( "." ) )
            {
                bool isNeg = false;

                //string -0.xxx loses its sign when parsing
                if( str.Contains( "0" ) && str.Length > 3 )
                {
                    if( str[0] == '-' && str[1] == '0' && str[2] == '.' )
                    {
                        isNeg = true;
                        str = str.Substring( 1 );
                    }
                }

                string[] tokens = str.Split( separators );

                //some strings don't have ints because they are fractions...
                if( tokens[0].Length == 0 || tokens[0] == "-" )
                {
                    isNeg = tokens[0] == "-";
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
                if( isNeg && tokens[0].Length == 1 && tokens[0] == "0" )
                {
                    tokens[1] = "-" + tokens[1];
                }

                // With a non-zero integer part, int.Parse carries the sign: "-1.5" becomes (-1,
                // 500), which is raw -384.
                return new fpInt32( int.Parse( tokens[0] ), int.Parse( tokens[1] ) );
            }
            else
            {
                return new fpInt32( int.Parse( str ) );
            }
        }

        static readonly char[] separators = new[] { '.' };
    }
}
