/*
 * Serializes objects to and from bytes, files and streams with BinaryFormatter, and to and from
 * XML files and strings with XmlSerializer. The binary methods that take a path open a file stream
 * and pass it to the Stream overloads. FullCloneObject chains a binary write and read through
 * memory to make a deep copy. The XML file methods subscribe empty handlers for unknown content
 * and apply an Encoding only when one is given.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Core.Util
{
    /// <summary>
    /// 用于XML的Format化。
    /// </summary>
    public class XmlUtil
    {
        #region Method

        #region Binary

        /// <summary>
        /// 完整克隆一个对象。
        /// </summary>
        /// <typeparam name="TObject">对象的类型。</typeparam>
        /// <param name="obj">待完整克隆的对象实例。</param>
        /// <returns>对象的完整拷贝。</returns>
        public static TObject FullCloneObject<TObject>(object obj) where TObject : class
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Every object in the graph must be serializable for BinaryFormatter, or Serialize
                // throws.
                BinSerializeObject(ms, obj);
                // The stream must be rewound after writing, or the read would start at the end of
                // the data.
                ms.Seek(0, SeekOrigin.Begin);
                return BinDeserializeObject<TObject>(ms);
            }
        }

        /// <summary>
        /// 从一个二进制文件反序列化导入到一个对象中去。
        /// </summary>
        /// <typeparam name="TObject">要反序列化对象的类型。</typeparam>
        /// <param name="binFile">要导入的二进制文件路径。</param>
        /// <returns>新的对象。</returns>
        public static TObject BinDeserializeObject<TObject>(string binFile) where TObject : class
        {
            // The file is opened read-only with FileShare.Read, so other readers can open it at
            // the same time.
            using (FileStream stream = new FileStream(binFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return BinDeserializeObject<TObject>(stream);
            }
        }

        /// <summary>
        /// 从一个stream中反序列化导入到一个对象中去。
        /// </summary>
        /// <typeparam name="TObject">要反序列化对象的类型。</typeparam>
        /// <param name="stream">要读取的stream。</param>
        /// <returns>新的对象。</returns>
        public static TObject BinDeserializeObject<TObject>(Stream stream) where TObject : class
        {
            BinaryFormatter serializer = new BinaryFormatter();
            // The cast throws InvalidCastException when the stream holds a different type.
            return (TObject)(serializer.Deserialize(stream));
        }

        /// <summary>
        /// 把一个对象序列化到二进制文件中去。
        /// </summary>
        /// <param name="binFile">要序列化对象到的二进制文件路径。</param>
        /// <param name="obj">进行序列化的对象。</param>
        public static void BinSerializeObject(string binFile, object obj)
        {
            // FileMode.Create replaces any existing file, and FileShare.None keeps other openers
            // out until writing ends.
            using (FileStream stream = new FileStream(binFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                BinSerializeObject(stream, obj);
            }
        }

        /// <summary>
        /// 把一个对象序列一个流中去。
        /// </summary>
        /// <param name="stream">要序列化到的流对象。</param>
        /// <param name="obj">进行序列化的对象。</param>
        public static void BinSerializeObject(Stream stream, object obj)
        {
            BinaryFormatter serializer = new BinaryFormatter();
            serializer.Serialize(stream, obj);
        }

        /// <summary>
        /// 把对象序列化为字节数组。
        /// </summary>
        /// <param name="obj">要序列化的对象。</param>
        /// <returns>序列化后的字节数组。</returns>
        public static byte[] BinSerializeObject(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(ms, obj);
                // ToArray copies all written bytes, whatever the current stream position is.
                return ms.ToArray();
            }
        }

        #endregion 序列化到Binary

        #region 序列化到XML和解析XML

        /// <summary>
        /// 把Xml文件反序列化为Xsd数据类型。
        /// </summary>
        /// <typeparam name="TXsdObject">要反序列化的Xsd数据类型。</typeparam>
        /// <param name="xmlFile">要反序列化的文件名，一个Xml的File。</param>
        /// <returns>反序列化后的Xsd数据类。</returns>
        public static TXsdObject DeserializeSchemaObjectFromFile<TXsdObject>(string xmlFile) where TXsdObject : class
        {
            //直接默认。
            return DeserializeSchemaObjectFromFile<TXsdObject>(xmlFile, null);
        }

        /// <summary>
        /// 把Xml文件反序列化为Xsd数据类型。
        /// </summary>
        /// <typeparam name="TXsdObject">要反序列化的Xsd数据类型。</typeparam>
        /// <param name="xmlFile">要反序列化的文件名，一个Xml的File。</param>
        /// <param name="encoding">要反序列化时加载的字符集编码。</param>
        /// <returns>反序列化后的Xsd数据类。</returns>
        public static TXsdObject DeserializeSchemaObjectFromFile<TXsdObject>(string xmlFile, Encoding encoding) where TXsdObject : class
        {
            // FileShare.ReadWrite lets others keep the file open for reading or writing while it
            // is read here.
            using (FileStream stream =
                new FileStream(xmlFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                XmlSerializer xs = new XmlSerializer(typeof(TXsdObject));
                // All three handlers are empty, so unknown elements, attributes and nodes raise
                // events that do nothing, and deserialization continues.
                xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
                xs.UnknownAttribute += new XmlAttributeEventHandler(xs_UnknownAttribute);
                xs.UnknownNode += new XmlNodeEventHandler(xs_UnknownNode);

                // Without an encoding, the serializer reads the raw bytes and takes the encoding
                // from the XML itself. With an encoding, a StreamReader decodes the bytes first.
                if (encoding == null)
                {
                    // as gives null instead of throwing if the result is not a TXsdObject.
                    return xs.Deserialize(stream) as TXsdObject;
                }

                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    return xs.Deserialize(reader) as TXsdObject;
                }
            }
        }

        private static void xs_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        private static void xs_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }

        private static void xs_UnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        /// <summary>
        /// 把Xml文件反序列化为Xsd数据类型。
        /// </summary>
        /// <typeparam name="TXsdObject">要反序列化的Xsd数据类型。</typeparam>
        /// <param name="xmlText">要反序列化的Xml文本内容。</param>
        /// <returns>反序列化后的Xsd数据类。</returns>
        public static TXsdObject DeserializeSchemaObjectFromString<TXsdObject>(string xmlText)
        {
            // This method has no class constraint, so a direct cast is used, and it throws on a
            // type mismatch.
            XmlSerializer xs = new XmlSerializer(typeof(TXsdObject));

            using (StringReader reader = new StringReader(xmlText))
            {
                return (TXsdObject)xs.Deserialize(reader);
            }
        }

        /// <summary>
        /// 把Xsd数据类序列化到Xml文件中去。
        /// </summary>
        /// <param name="xmlFile">要序列化到的文件名，一个Xml的File。</param>
        /// <param name="schemaObject">要序列化的Xsd数据类。</param>
        public static void SerializeSchemaObjectToFile(string xmlFile, object schemaObject)
        {
            // Delegates with a null encoding, so the serializer writes to the stream with its
            // default UTF-8.
            SerializeSchemaObjectToFile(xmlFile, schemaObject, null);
        }

        /// <summary>
        /// 把Xsd数据类序列化到Xml文件中去。
        /// </summary>
        /// <param name="xmlFile">要序列化到的文件名，一个Xml的File。</param>
        /// <param name="schemaObject">要序列化的Xsd数据类。</param>
        /// <param name="encoding">序列化时使用的字符集编码。</param>
        public static void SerializeSchemaObjectToFile(string xmlFile, object schemaObject, Encoding encoding)
        {
            using (FileStream stream = new FileStream(xmlFile, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // The serializer is built from the object's runtime type, so a derived object is
                // written with its own members.
                XmlSerializer xs = new XmlSerializer(schemaObject.GetType());
                xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
                xs.UnknownAttribute += new XmlAttributeEventHandler(xs_UnknownAttribute);
                xs.UnknownNode += new XmlNodeEventHandler(xs_UnknownNode);

                if (encoding == null)
                {
                    xs.Serialize(stream, schemaObject);
                }
                else
                {
                    // Disposing the writer also flushes it and closes the file stream underneath.
                    using (StreamWriter writer = new StreamWriter(stream, encoding))
                    {
                        xs.Serialize(writer, schemaObject);
                    }
                }
            }
        }

        /// <summary>
        /// 把Xsd数据类序列化为Xml字符串。
        /// </summary>
        /// <param name="schemaObject">要序列化的Xsd数据类。</param>
        /// <returns>解析后的Xml字符内容。</returns>
        public static string SerializeSchemaObjectToString(object schemaObject)
        {
            StringBuilder sb = new StringBuilder();
            XmlSerializer xs = new XmlSerializer(schemaObject.GetType());

            // A StringWriter reports UTF-16, so the XML declaration in the returned string names
            // utf-16.
            using (TextWriter writer = new StringWriter(sb))
            {
                xs.Serialize(writer, schemaObject);

                // Flushing inside the using block makes all output reach sb before it is read.
                writer.Flush();
            }

            return sb.ToString();
        }
        #endregion 序列化到XML和解析XML
        #endregion Method

    }
}
