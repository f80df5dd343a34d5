/*
 * Writes an object to a file with BinaryFormatter and reads it back, limiting which types may be
 * rebuilt. Save creates or replaces the file and logs instead of writing when given null. Load
 * returns null when the file is missing or deserialization throws a SerializationException,
 * logging the cause. The nested binder rejects every type except primitives, strings, arrays of
 * those and types from this assembly.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class BinarySaver {

	
	public static void Save(System.Object obj, string path) {

		if (obj != null)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			// FileMode.Create replaces any existing file at path.
			FileStream file = new FileStream(path, FileMode.Create);
			
			try
			{
				formatter.Serialize(file, obj);
			}
			catch (SerializationException e)
			{
				Debug.Log("Serialisation error: " + e.Message);
			}
			finally
			{
				file.Close();
			}
		}
		else Debug.Log ("Объект пуст");
		
	}


	public static System.Object Load(string path) {
		
		System.Object obj = null;
		
		if (File.Exists(path))
		{
			FileStream file = new FileStream(path, FileMode.Open);
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// The binder must be set before Deserialize so every type named in the stream
				// passes through the check.
				formatter.Binder = new SaveTypeBinder();
				obj = formatter.Deserialize(file);
			}
			catch (SerializationException e)
			{
				Debug.Log("Desirialization error: " + e.Message);
			}
			finally
			{
				file.Close();
			}
		
		}
		else
		{
			Debug.Log("File not exists " + path);
			return null;
		}

		return obj;
	}

	// Only lets the game's own types, primitives, strings and arrays of them be read back.
	private sealed class SaveTypeBinder : SerializationBinder {

		public override Type BindToType(string assemblyName, string typeName) {

			Type type = null;
			try
			{
				type = Type.GetType(typeName + ", " + assemblyName);
			}
			catch (Exception)
			{
				type = null;
			}

			// The exception is caught in Load, which then returns null.
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Type not allowed: " + typeName);

			return type;
		}

		private static bool IsAllowed(Type type) {

			// Nested arrays are unwrapped, so int[][] is judged as int.
			while (type.IsArray)
				type = type.GetElementType();

			return type.IsPrimitive
				|| type == typeof(string)
				|| type.Assembly == typeof(BinarySaver).Assembly;
		}
	}
}
