/*
 * Wraps an HtmlAgilityPack document parsed from a string and adds XPath helpers: the text of a
 * tag's first occurrence, raw node selection, and grouping of nodes under heading-like tags.
 * NodeGroup holds one such heading together with the nodes that follow it.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;

namespace TeoSchool.Code
{
    public class TeoHtmlDocument
    {
        public string Title => GetTagValue( "title" );

        public HtmlDocument Document { get; } = new HtmlDocument();

        public TeoHtmlDocument( string html )
        {
            // Null input is loaded as an empty document instead of failing.
            Document.LoadHtml( html ?? string.Empty );
        }

        public string GetTagValue( string tagName )
        {
            var htmlNode = Document.DocumentNode.SelectSingleNode( $"//{tagName}" );
            // Only the first matching tag in the document is read; with no match the result is
            // null.
            return htmlNode?.InnerText;
        }

        public HtmlNodeCollection SelectNodes( string xpath )
        {
            // HtmlAgilityPack returns null, not an empty collection, when nothing matches.
            return Document.DocumentNode.SelectNodes( xpath );
        }

        public List<NodeGroup> SelectNodesAndGroupBy( string childTagName, string groupByTagName )
        {
            // The union yields both tag kinds in document order, which the loop relies on: with
            // child "p" and group "h2", the sequence h2 A, p1, p2, h2 B, p3 gives A with p1 and
            // p2, and B with p3. Child nodes before the first group tag are dropped because no
            // group exists yet.
            var htmlNodeCollection = Document.DocumentNode.SelectNodes( $"//{childTagName} | .//{groupByTagName}" );
            if ( htmlNodeCollection == null )
            {
                return new List<NodeGroup>();
            }

            var groups = new List<NodeGroup>();
            NodeGroup currentGroup = null;

            foreach ( var htmlNode in htmlNodeCollection )
            {
                if ( htmlNode.Name.Equals( groupByTagName, StringComparison.OrdinalIgnoreCase ) )
                {
                    currentGroup = new NodeGroup( htmlNode );
                    groups.Add( currentGroup );
                }

                if ( htmlNode.Name.Equals( childTagName, StringComparison.OrdinalIgnoreCase ) )
                {
                    currentGroup?.Add( htmlNode );
                }
            }

            return groups;
        }
    }

    public class NodeGroup : List<HtmlNode>
    {
        public HtmlNode KeyNode { get; }
        public string Name => KeyNode.InnerText;

        public NodeGroup( HtmlNode keyNode )
        {
            KeyNode = keyNode ?? throw new ArgumentNullException( nameof( keyNode ) );
        }
    }
}
