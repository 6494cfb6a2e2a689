// Stands in for Unity.Collections and Unity.Jobs: a NativeArray is a struct over a managed array
// (copies share it), and Schedule runs the job on the calling thread before it returns.
using System;

namespace Unity.Collections
{
	public enum Allocator
	{
		TempJob = 3,
		Persistent = 4
	}

	public struct NativeArray<T> : IDisposable where T : struct
	{
		private readonly T[] items;

		public NativeArray(int length, Allocator allocator)
		{
			items = new T[length];
		}

		public T this[int index]
		{
			get => items[index];
			set => items[index] = value;
		}

		public int Length => items.Length;

		public T[] ToArray() => (T[])items.Clone();

		// The garbage collector frees the managed array.
		public void Dispose()
		{
		}
	}

	public struct NativeSlice<T> where T : struct
	{
		private readonly NativeArray<T> array;
		private readonly int start;
		private readonly int length;

		public NativeSlice(NativeArray<T> array, int start, int length)
		{
			this.array = array;
			this.start = start;
			this.length = length;
		}

		public T[] ToArray()
		{
			T[] result = new T[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = array[start + i];
			}
			return result;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class NativeDisableParallelForRestrictionAttribute : Attribute
	{
	}
}

namespace Unity.Jobs
{
	public interface IJobParallelFor
	{
		void Execute(int index);
	}

	public struct JobHandle
	{
		public bool IsCompleted => true;

		public void Complete()
		{
		}
	}

	public static class IJobParallelForExtensions
	{
		public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
		{
			for (int index = 0; index < arrayLength; index++)
			{
				jobData.Execute(index);
			}
			return new JobHandle();
		}
	}
}
