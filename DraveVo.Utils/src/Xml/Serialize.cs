/*
 * Writes an object as XML to a caller-supplied stream without disposing that stream.
 */
using System.Xml.Serialization;
using System.IO;

namespace DraveVo.Utils.Xml
{
  public static class Serialize
  {
    public static void ToStream<T>(Stream stream, T data)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));
      serializer.Serialize(stream, data);
    }
  }
}
