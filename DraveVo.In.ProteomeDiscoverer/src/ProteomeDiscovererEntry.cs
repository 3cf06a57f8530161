/*
 * Declares an empty class with no members or behaviour.
 */
namespace DraveVo.In.ProteomeDiscoverer
{
    public class ProteomeDiscovererEntry
    {
    }
}
