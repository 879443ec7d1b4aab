// Stand-in for `Opc.Ua.Export`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Opc.Ua.Export
{
    public class ModelTableEntry
    {
        public string ModelUri { get; set; }

        public string Version { get; set; }

        public DateTime PublicationDate { get; set; }

        public bool PublicationDateSpecified { get; set; }

        public ModelTableEntry[] RequiredModel { get; set; }
    }

    // NodeSet2 XML document; its nodes, their reading, writing and conversion are in StandIn/NodeSet*.cs.
    public class UANodeSet
    {
        public string[] NamespaceUris { get; set; }

        public ModelTableEntry[] Models { get; set; }

        /// <summary>
        /// The library's UANodeSet exposes its nodes as the public Items array of UANode; this stub
        /// keeps them instead in an internal list of its own node type.
        /// </summary>
        internal List<_3S.ElreVia.StandIn.NodeSetNode> Nodes { get; } = new List<_3S.ElreVia.StandIn.NodeSetNode>();

        public static UANodeSet Read(Stream istrm)
        {
            return _3S.ElreVia.StandIn.NodeSetXml.Read(istrm);
        }

        public void Write(Stream ostrm)
        {
            _3S.ElreVia.StandIn.NodeSetXml.Write(this, ostrm);
        }

        public void Import(SystemContext context, NodeStateCollection nodes)
        {
            _3S.ElreVia.StandIn.NodeSetConversion.Import(this, context, nodes);
        }

        public void Export(SystemContext context, NodeState node, bool outputRedundantNames)
        {
            _3S.ElreVia.StandIn.NodeSetConversion.Export(this, context, node, outputRedundantNames);
        }
    }
}
