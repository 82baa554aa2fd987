namespace Cyrotor.Threading
{
	/// <summary>
	/// A thread-safe queue with a Dequeue that answers the default value when it is empty.
	/// </summary>
	public class ConcurrentQueue<T> : System.Collections.Concurrent.ConcurrentQueue<T>
	{
		public T Dequeue()
		{
			T item;
			this.TryDequeue(out item);
			return item;
		}
	}
}
