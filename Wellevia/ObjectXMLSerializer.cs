using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Wellevia
{
	/// <summary>
	/// Loads and saves objects of type T to files, as XML (Document) or binary.
	/// </summary>
	public static class ObjectXMLSerializer<T> where T : class
	{
		public static T Load (string path)
		{
			return Load (path, SerializedFormat.Document);
		}

		public static T Load (string path, SerializedFormat serializedFormat)
		{
			// FileMode.Open throws FileNotFoundException for a missing path. A file must be read
			// back in the same format it was written in.
			using (var stream = new FileStream (path, FileMode.Open, FileAccess.Read)) {
				if (serializedFormat == SerializedFormat.Binary)
					return (T)new BinaryFormatter ().Deserialize (stream);
				return (T)new XmlSerializer (typeof(T)).Deserialize (stream);
			}
		}

		public static void Save (T serializableObject, string path)
		{
			Save (serializableObject, path, SerializedFormat.Document);
		}

		public static void Save (T serializableObject, string path, SerializedFormat serializedFormat)
		{
			// FileMode.Create truncates an existing file before writing. If serialization fails,
			// the file is left partly written.
			using (var stream = new FileStream (path, FileMode.Create, FileAccess.Write)) {
				if (serializedFormat == SerializedFormat.Binary)
					new BinaryFormatter ().Serialize (stream, serializableObject);
				else
					new XmlSerializer (typeof(T)).Serialize (stream, serializableObject);
			}
		}
	}
}
