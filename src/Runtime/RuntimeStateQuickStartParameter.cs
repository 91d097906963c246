/*
 * Marker parameter without data; only its type distinguishes it.
 */
namespace Cyrotor.Mercury.Runtime
{
    public class RuntimeStateQuickStartParameter : RuntimeStateParameter
    {
    }
}
