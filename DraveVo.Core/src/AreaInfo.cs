/*
 * Holds flags for one value: by default it counts as detected by MS and not imputed.
 */
namespace DraveVo.Core
{
    public class AreaInfo
    {
        public bool IsImputed { get; set; } = false;
        public DetectionType DetectedBy { get; set; } = DetectionType.MS;
    }
}
