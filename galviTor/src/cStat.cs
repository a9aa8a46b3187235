/*
 * Saves an object graph to a file and reads it back with BinaryFormatter. Every type in the graph
 * must be marked serializable, and the caller casts the returned object to its type.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using sybeTec_Classes;

namespace galviTor
{
    /// <summary>
    /// среда взаимодействия
    /// </summary>
    public static class cStat
    {
        /// <summary>
        /// сериализация
        /// </summary>
        public static void Serialize(object obj, string filename)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create overwrites an existing file, and the using block closes the stream even
            // if Serialize throws.
            using(FileStream fs = File.Create(filename))
            {
                bf.Serialize(fs, obj);
            }
        }

        /// <summary>
        /// десериализация
        /// </summary>
        public static object DeSerialize(object obj, string filename)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using(FileStream fs = File.OpenRead(filename))
            {
                // The object is returned from inside the using block, so the stream is closed
                // after reading.
                return bf.Deserialize(fs);
            }
        }
    }
}
