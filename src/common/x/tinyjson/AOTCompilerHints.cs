/*
 * Lists the serializer's own MakeInto instantiations for primitive numeric types, bool, decimal
 * and DateTime, plus int and long lists and arrays, inside the serializer's namespace.
 */
using System;
using common.x.tinyjson.Serialization;

namespace common.x.tinyjson
{
    internal static class AOTCompilerHints
    {
        /// <summary>
        /// As with the game-level hints, only the type arguments matter. DecodeList&lt;int&gt; and
        /// DecodeArray&lt;int&gt; are distinct instantiations, so both are listed.
        /// </summary>
        private static void DataStructureCompilerHints_DoNotCall()
        {
            short s;
            ushort u;
            int i;
            uint ui;
            long l;
            ulong ul;
            float fl;
            double d;
            decimal dc;
            bool b;
            DateTime dt;


            JSON.MakeInto(null, out s);
            JSON.MakeInto(null, out u);
            JSON.MakeInto(null, out i);
            JSON.MakeInto(null, out ui);
            JSON.MakeInto(null, out l);
            JSON.MakeInto(null, out ul);
            JSON.MakeInto(null, out fl);
            JSON.MakeInto(null, out d);
            JSON.MakeInto(null, out dc);
            JSON.MakeInto(null, out b);
            JSON.MakeInto(null, out dt);

            JSON.DecodeList<int>(null);
            JSON.DecodeList<long>(null);
            JSON.DecodeArray<int>(null);
            JSON.DecodeArray<long>(null);
        }
    }
}
