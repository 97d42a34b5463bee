/*
 * Declares an empty public class with no members or behaviour.
 */
namespace Zalrivel.Sitefinity.Utils
{
    public class Resources
    {
    }
}
