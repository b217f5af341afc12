/*
 * Computes 64-bit xxHash values (XXH64) for strings and byte ranges through string extension
 * methods and byte array overloads. Every overload passes into the four-argument byte version,
 * using seed zero when none is given and encoding strings as UTF-8 first. That method runs the
 * stripe, tail and avalanche stages with the private helpers. It reads words in little-endian
 * order on any platform, so the same input gives the same hash everywhere.
 */
namespace blackcomb.common.services.hash {
    using System;

    public static class BlackcombXxHashEx {
        #region Constants / static Data

        // <remarks>Constants for XXHash, must not modify</remarks>
        private const ulong
                            PRIME64_1 = 11400714785074694791UL;

        private const ulong PRIME64_2 = 14029467366897019727UL;
        private const ulong PRIME64_3 = 1609587929392839161UL;
        private const ulong PRIME64_4 = 9650029242287828579UL;
        private const ulong PRIME64_5 = 2870177450012600261UL;

        #endregion

        private static readonly bool IsLittle = BitConverter.IsLittleEndian;

        public static ulong Hash( this string text ) {
            return Hash( text, 0UL );
        }

        public static ulong Hash( this string text, ulong seed ) {
            // A null string hashes like an empty one, so null text does not throw.
            var bytes = System.Text.Encoding.UTF8.GetBytes( text ?? string.Empty );
            return Hash( bytes, 0, bytes.Length, seed );
        }

        public static ulong Hash( byte[] buffer, int offset, int count ) {
            return Hash( buffer, offset, count, 0UL );
        }

        /// <summary>
        ///     XXH64 of buffer[offset .. offset + count).
        /// </summary>
        public static ulong Hash( byte[] buffer, int offset, int count, ulong seed ) {
            unchecked {
                var p = offset;
                // No range check is made. The buffer must hold offset + count bytes, or the reads
                // throw.
                var end = offset + count;
                ulong h64;

                // Inputs of 32 bytes or more run four accumulators over 32-byte stripes. For 45
                // bytes, one stripe covers bytes 0 to 31, then p is 32 and limit is 13, so the
                // loop stops.
                if ( count >= 32 ) {
                    var limit = end - 32;
                    var v1 = seed + PRIME64_1 + PRIME64_2;
                    var v2 = seed + PRIME64_2;
                    var v3 = seed;
                    var v4 = seed - PRIME64_1;
                    do {
                        v1 = Round( v1, Read64( buffer, p ) );
                        v2 = Round( v2, Read64( buffer, p + 8 ) );
                        v3 = Round( v3, Read64( buffer, p + 16 ) );
                        v4 = Round( v4, Read64( buffer, p + 24 ) );
                        p += 32;
                    } while ( p <= limit );

                    h64 = RotateLeft( v1, 1 ) + RotateLeft( v2, 7 ) + RotateLeft( v3, 12 ) + RotateLeft( v4, 18 );
                    h64 = MergeRound( h64, v1 );
                    h64 = MergeRound( h64, v2 );
                    h64 = MergeRound( h64, v3 );
                    h64 = MergeRound( h64, v4 );
                }
                else {
                    h64 = seed + PRIME64_5;
                }

                // The total length is mixed in before the tail for both short and long inputs.
                h64 += (ulong)count;

                // The tail is used up in 8-byte steps, then at most one 4-byte step, then single
                // bytes. Continuing the 45-byte case, bytes 32 to 39 take one 8-byte step, 40 to
                // 43 the 4-byte step and byte 44 the byte loop.
                while ( p + 8 <= end ) {
                    h64 ^= Round( 0, Read64( buffer, p ) );
                    h64 = RotateLeft( h64, 27 ) * PRIME64_1 + PRIME64_4;
                    p += 8;
                }

                if ( p + 4 <= end ) {
                    h64 ^= Read32( buffer, p ) * PRIME64_1;
                    h64 = RotateLeft( h64, 23 ) * PRIME64_2 + PRIME64_3;
                    p += 4;
                }

                while ( p < end ) {
                    h64 ^= buffer[p] * PRIME64_5;
                    h64 = RotateLeft( h64, 11 ) * PRIME64_1;
                    p++;
                }

                // Final avalanche: alternating shifts and multiplies spread every input bit across
                // the whole 64-bit value.
                h64 ^= h64 >> 33;
                h64 *= PRIME64_2;
                h64 ^= h64 >> 29;
                h64 *= PRIME64_3;
                h64 ^= h64 >> 32;
                return h64;
            }
        }

        private static ulong Round( ulong acc, ulong input ) {
            unchecked {
                acc += input * PRIME64_2;
                acc = RotateLeft( acc, 31 );
                return acc * PRIME64_1;
            }
        }

        private static ulong MergeRound( ulong acc, ulong val ) {
            unchecked {
                acc ^= Round( 0, val );
                return acc * PRIME64_1 + PRIME64_4;
            }
        }

        /// <summary>
        /// Called only with shift counts from 1 to 31, so the right shift by 64 - bits never
        /// reaches 64.
        /// </summary>
        private static ulong RotateLeft( ulong value, int bits ) {
            return ( value << bits ) | ( value >> ( 64 - bits ) );
        }

        private static ulong Read64( byte[] buffer, int index ) {
            if ( IsLittle ) {
                return BitConverter.ToUInt64( buffer, index );
            }

            ulong value = 0;
            for ( var i = 7; i >= 0; i-- ) {
                value = ( value << 8 ) | buffer[index + i];
            }

            return value;
        }

        private static ulong Read32( byte[] buffer, int index ) {
            if ( IsLittle ) {
                return BitConverter.ToUInt32( buffer, index );
            }

            ulong value = 0;
            for ( var i = 3; i >= 0; i-- ) {
                value = ( value << 8 ) | buffer[index + i];
            }

            return value;
        }
    }
}
