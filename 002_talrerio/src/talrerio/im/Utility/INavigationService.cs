/*
 * Async contract for trimming the navigation back stack, either its last page or all of it.
 */
using System.Threading.Tasks;

namespace talrerio.im.Utility
{
    public interface INavigationService
    {
        Task RemoveLastFromBackStackAsync();
        Task RemoveBackStackAsync();
    }
}
