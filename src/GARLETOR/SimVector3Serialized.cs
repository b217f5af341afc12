/*
 * Holds a SimUtil.SimVector3 so XmlSerializer can write it as three string attributes, x, y and z.
 * Each property converts one component with fpInt32Serialized.FPToString on read and StringToFP on
 * write, working directly on the stored vector. Values can come from a vector, three ints or three
 * fpInt32 values, and GetVector hands back the vector once deserialization has filled it.
 */
using System;
using System.Xml.Serialization;

namespace GARLETOR
{
    [Serializable]
    public class SimVector3Serialized : CopyableType
    {
        SimUtil.SimVector3 vector;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. The vector keeps its default
        /// value until the attribute setters run.
        /// </summary>
        public SimVector3Serialized()
        {
        }

        public SimVector3Serialized(SimUtil.SimVector3 vector )
        {
            this.vector = vector;
        }

        public SimVector3Serialized( int x, int y, int z )
        {
            vector = new SimUtil.SimVector3( x, y, z );
        }

        public SimVector3Serialized( fpInt32 x, fpInt32 y, fpInt32 z )
        {
            vector = new SimUtil.SimVector3( x, y, z );
        }

        public SimUtil.SimVector3 GetVector()
        {
            return vector;
        }

        [XmlAttribute]
        public string x
        {
            get
            {
                return fpInt32Serialized.FPToString( vector.x );
            }
            set
            {
                // The setter parses text such as "1.501" back into a fixed-point component. The
                // getter writes the same three-digit form.
                vector.x = fpInt32Serialized.StringToFP( value );
            }
        }

        [XmlAttribute]
        public string y
        {
            get
            {
                return fpInt32Serialized.FPToString( vector.y );
            }
            set
            {
                vector.y = fpInt32Serialized.StringToFP( value );
            }
        }

        [XmlAttribute]
        public string z
        {
            get
            {
                return fpInt32Serialized.FPToString( vector.z );
            }
            set
            {
                vector.z = fpInt32Serialized.StringToFP( value );
            }
        }

        public static void ImplicitMeshIsApplied()
        {
        }
    }
}
