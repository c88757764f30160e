/*
 * Start runs the stored start delegate as a new Task, and setName does nothing.
 */
using System.Threading.Tasks;

namespace Snippets
{
	internal class KThread
	{
		private KThreadStart startFunc;

		public KThread(KThreadStart _startFunc)
		{
			startFunc = _startFunc;
		}
		
		public void Start()
		{
			Task.Factory.StartNew(() => startFunc.Invoke());
		}

		public void setName(string name)
		{
		}
	}
}
