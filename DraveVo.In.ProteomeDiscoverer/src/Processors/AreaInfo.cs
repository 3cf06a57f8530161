/*
 * Holds per-sample area flags: whether the value is imputed, and its detection source (MS unless
 * set otherwise).
 */
namespace DraveVo.In.ProteomeDiscoverer.Processors;

public class AreaInfo
{
    public bool IsImputed { get; set; }

    public DetectionType DetectedBy { get; set; } = DetectionType.MS;
}
