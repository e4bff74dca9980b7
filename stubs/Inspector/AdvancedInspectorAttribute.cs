// Stand-in for AdvancedInspector's AdvancedInspector attribute (inspector layout only; does nothing here).
using System;

namespace AdvancedInspector
{
	public class AdvancedInspectorAttribute : Attribute
	{
		public bool inherit { get; set; }
		public bool direct { get; set; }
	}
}
