using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TunesCare.Helper
{
    /// <summary>
    /// 对象与二进制互转（注册文件）
    /// </summary>
    public static class ObjSerializer
    {
        /// <summary>
        /// BinaryFormatter throws unless obj's type, and every type it holds, is marked
        /// Serializable.
        /// </summary>
        public static byte[] Object2Binary(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static object Binary2Object(byte[] datas)
        {
            using (MemoryStream stream = new MemoryStream(datas))
            {
                // Throws on bytes that are not a BinaryFormatter stream.
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
