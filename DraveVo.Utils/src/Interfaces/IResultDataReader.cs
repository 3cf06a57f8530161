/*
 * Declares a contract for components that load their data from a DataProvider.
 */
using DraveVo.Data.Providers;

namespace DraveVo.Utils.Interfaces
{
  public interface IResultDataReader
  {
    void Load(DataProvider dataProvider);
  }
}
