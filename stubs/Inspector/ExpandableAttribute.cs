// Stand-in for AdvancedInspector's Expandable attribute (inspector layout only; does nothing here).
using System;

namespace AdvancedInspector
{
	public class ExpandableAttribute : Attribute
	{
	}
}
