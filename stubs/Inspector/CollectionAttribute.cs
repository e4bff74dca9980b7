// Stand-in for AdvancedInspector's Collection attribute (inspector layout only; does nothing here).
using System;

namespace AdvancedInspector
{
	public class CollectionAttribute : Attribute
	{
		public bool ExpandElements { get; set; }
		public Type EnumType { get; set; }
		public bool Sortable { get; set; }
	}
}
