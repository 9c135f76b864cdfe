/*
 * Wraps a T[] in a serializable class, with an indexer, Length and implicit conversions both ways.
 * IntArray and Vector2Array are non-generic subclasses that fix the element type.
 */
using UnityEngine;

namespace NUtilities
{
	[System.Serializable] //necessary for Unity serialization
	public class SerializableArray<T>
	{
		//the main array
		public T[] values;
		
		//constructors
		public SerializableArray(){}
		public SerializableArray(T[] sourceArray)
		{
			this.values = sourceArray;
		}
		
		//conversion functions
		public T this[int index]
		{
			get{return this.values[index];}
			set{this.values[index] = value;}
		}
		
		public int Length
		{
			get{return this.values.Length;}
		}
		
		public void set(T[] sourceArray)
		{
			this.values = sourceArray;
		}
		/// <summary>
		/// Returns the wrapped array itself, not a copy. A null wrapper throws here.
		/// </summary>
		public static implicit operator T[](SerializableArray<T> sourceArray)
		{
			return sourceArray.values;
		}
		/// <summary>
		/// Wraps the given array without copying it. A null array gives a wrapper whose Length and
		/// indexer throw.
		/// </summary>
		public static implicit operator SerializableArray<T>(T[] sourceArray)
		{
			return new SerializableArray<T>(sourceArray);
		}
	}
	
	[System.Serializable]
	public class IntArray: SerializableArray<int>
	{
		
	}
	[System.Serializable]
	public class Vector2Array: SerializableArray<Vector2>
	{
		
	}
}
