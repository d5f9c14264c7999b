using System;
using HtmlAgilityPack;

namespace TeoSchool.Code.Extensions
{
	public static class HtmlNodeExtensions
	{
		/// <summary>
		/// The first following sibling with this tag name, or null.
		/// </summary>
		public static HtmlNode FindNext(this HtmlNode node, string tagName)
		{
			for (var next = node.NextSibling; next != null; next = next.NextSibling)
			{
				if (next.Name.Equals(tagName, StringComparison.OrdinalIgnoreCase))
					return next;
			}
			return null;
		}

		/// <summary>
		/// The nearest ancestor with this tag name, or null.
		/// </summary>
		public static HtmlNode FindParent(this HtmlNode node, string tagName)
		{
			for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
			{
				if (parent.Name.Equals(tagName, StringComparison.OrdinalIgnoreCase))
					return parent;
			}
			return null;
		}
	}
}
