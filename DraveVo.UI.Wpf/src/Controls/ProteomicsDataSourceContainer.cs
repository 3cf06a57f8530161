using System.IO;
using System.Linq;
using DraveVo.Core;

namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// A data source with the layouts in Resources that fit it, found by their file name prefix
	/// (e.g. "pd" finds pd.layout.xml).
	/// </summary>
	public class ProteomicsDataSourceContainer
	{
		public ProteomicsDataSourceContainer(ProteomicsDataSource dataSource, string layoutPrefix)
		{
			DataSource = dataSource;
			Layouts = Directory.GetFiles("Resources", layoutPrefix + "*.layout.xml").Order().Select(p => new LayoutDefinition(p)).ToArray();
		}

		public ProteomicsDataSource DataSource { get; }

		public LayoutDefinition[] Layouts { get; }
	}

	public class LayoutDefinition(string path)
	{
		public string Path { get; } = path;

		public string Name => System.IO.Path.GetFileName(Path);
	}
}
