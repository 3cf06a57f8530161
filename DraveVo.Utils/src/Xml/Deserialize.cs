/*
 * Generic XML deserialization helpers read an object of a given type from a stream, file or
 * string, each building an XmlSerializer for that type.
 */
using System.Xml.Serialization;
using System.IO;

namespace DraveVo.Utils.Xml
{
  public static class Deserialize
  {
    public static T FromStream<T>(Stream stream)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      return (T)serializer.Deserialize(stream);
    }
    public static T FromFile<T>(string filename)
    {
      // The file stream is disposed once deserialization returns or throws.
      using (FileStream stream = File.OpenRead(filename))
      {
        return FromStream<T>(stream);
      }
    }
    public static T FromText<T>(string text)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      using (StringReader stringReader = new StringReader(text))
      {
        return (T)serializer.Deserialize(stringReader);
      }
    }
  }
}
