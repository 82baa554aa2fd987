// Stand-in for the Unity engine's AsyncOperation: a background load, here always complete.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone
		{
			get { return true; }
		}
	}
}
