/*
 * Ways a file name can mark its type; only a suffix exists.
 */
namespace DraveVo.In.Spectronaut;

internal enum SourceFileIndicatorType
{
    Suffix,
}
