/*
 * Pairs a ClipType with an on/off flag. The type is fixed at construction, On can be set or
 * flipped by Switch, and CloneAsync returns a completed task holding a copy.
 */
using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
	public class ClipTypeFilter : IDorsaTiaCloneable, IClipTypeFilter
	{
		private ClipType clipType;
		private bool on;

		public ClipTypeFilter(ClipType clipType, bool on = false)
		{
			ClipType = clipType;
			On = on;
		}

		public ClipType ClipType
		{
			get { return clipType; }
			private set { clipType = value; }
		}

		public bool On
		{
			get { return on; }
			set { on = value; }
		}

		public Task<object> CloneAsync()
		{
			return Task.FromResult((object)new ClipTypeFilter(ClipType, On));
		}

		public void Switch()
		{
			On = !On;
		}
	}
}
