using System.IO;

namespace DordaLia
{
    /// <summary>
    /// A type that writes itself to, and reads itself from, the game's binary format.
    /// </summary>
    public interface ICustomSerializer<T>
    {
        void Serialize(BinaryWriter s);

        void Deserialize(BinaryReader s);
    }
}
