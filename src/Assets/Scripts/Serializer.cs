/*
 * Saves and loads one object of type T to a file through the IFormatter passed to the constructor.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

public class Serializer<T>
{
	private IFormatter formatter;
	
	public Serializer(IFormatter aFormatter)
	{
		formatter = aFormatter;
	}
	
	public void SerializeObject(string filename, T objectToSerialize)
	{
		// FileMode.Create overwrites an existing file. In both methods, failures are logged to the
		// Unity console and not rethrown, and loading then returns default(T).
		try {
			Stream stream = File.Open(filename, FileMode.Create);
			formatter.Serialize(stream, objectToSerialize);
			stream.Close();
		} catch (Exception e) {UnityEngine.Debug.LogError(e.Message);}
	}
	
	public T DeSerializeObject(string filename)
	{
		try {
			Stream stream = File.Open(filename, FileMode.Open);
			T objectToSerialize = (T)formatter.Deserialize(stream);
			stream.Close();
			return objectToSerialize;
		} catch (Exception e) {UnityEngine.Debug.LogError(e.Message);}
		return default(T);
	}
}
