/*
 * Which shape a targeter's bounds take: a box or a sphere.
 */
namespace CALDEZO
{
    public enum TargeterBoundsType
    {
        Box,
        Sphere
    }
}
