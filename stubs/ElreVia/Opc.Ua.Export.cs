// Stand-in for `Opc.Ua.Export`, declared from the plug-in's calls.
using System;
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

    // NodeSet2 XML document.
    public class UANodeSet
    {
        public string[] NamespaceUris { get; set; }

        public ModelTableEntry[] Models { get; set; }

        public static UANodeSet Read(Stream istrm)
        {
            throw new NotSupportedException();
        }

        public void Write(Stream ostrm)
        {
            throw new NotSupportedException();
        }

        public void Import(SystemContext context, NodeStateCollection nodes)
        {
            throw new NotSupportedException();
        }

        public void Export(SystemContext context, NodeState node, bool outputRedundantNames)
        {
            throw new NotSupportedException();
        }
    }
}
