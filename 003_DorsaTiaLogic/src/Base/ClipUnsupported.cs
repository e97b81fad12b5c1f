using System.Runtime.InteropServices;

namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// A placeholder for clipboard content in a format that cannot be read. It is an empty clip
    /// of its own type: no content and no clip type.
    /// </summary>
    [ComVisible(false)]
    public class ClipUnsupported : ClipEmpty
	{
		public ClipUnsupported()
			: base(null)
		{
		}
	}
}
