using System.Threading.Tasks;

namespace DorsaTia.Logic.Base
{
    public interface IDorsaTiaCloneable
    {
        /// <summary>
        /// Returns a deep copy of the object.
        /// </summary>
        Task<object> CloneAsync();
    }
}
