/*
 * Holds a name and a GUID that identify a project object, serialized under the keys ObjectName and
 * ObjectGuid, and matches other entries or meta objects by either value. Equals, AreEqual and
 * Represents treat two entries as the same when the GUIDs match or, failing that, when the names
 * match; Represents ignores case, while Equals compares names exactly. The shared Empty instance,
 * with an empty name and GUID, stands for no selection.
 */
using System;
using System.Collections.Generic;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure {
    [TypeGuid("{EE6F40BC-E4B0-4D50-B7B4-D6063A157B4A}")]
	[StorageVersion("4.1.0.0")]
	public class NameGuidObject : GenericObject2 {
	    #region construction

        /// <summary>
        /// Starts with an empty name and GUID, so by Equals such an instance matches Empty through
        /// the GUID.
        /// </summary>
        public NameGuidObject() {
			this.Name = String.Empty;
			this.Guid = System.Guid.Empty;
		}

		/// <summary>
		/// Takes the name and GUID as they are now; later renames of the meta object are not
		/// reflected here.
		/// </summary>
		internal NameGuidObject(IMetaObject mo) {
		    this.Name = mo.Name;
			this.Guid = mo.ObjectGuid;
		}

		internal NameGuidObject(string stName, System.Guid gdObject) {
            this.Name = stName;
			this.Guid = gdObject;
		}

		internal NameGuidObject(NameGuidObject copyFrom) {
		    this.Name = copyFrom.Name;
			this.Guid = copyFrom.Guid;
		}
		
		/// <summary>
		/// The presenter sets this on the extra entry it adds for a stored symbol set that no
		/// longer matches any candidate; unlike Name and Guid it carries no serialization
		/// attribute.
		/// </summary>
		internal bool Invalid { get; set; }

        #endregion
        
        #region object properties

        [DefaultSerialization("ObjectName")]
        [StorageVersion("4.1.0.0")]
        [DefaultDuplication(DuplicationMethod.CopyReference)]
        internal string Name { get; set; }
		
		[DefaultSerialization("ObjectGuid")]
        [StorageVersion("4.1.0.0")]
        [DefaultDuplication(DuplicationMethod.CopyReference)]
        internal System.Guid Guid { get; private set; }

        #endregion

		#region methods

		/// <summary>
		/// A GUID match wins first; otherwise names are compared ignoring case, so an entry named
		/// "Set1" represents a meta object named "SET1".
		/// </summary>
		internal bool Represents(IMetaObject mo) {
			if (this.Guid == mo.ObjectGuid)
				return true;
			return this.Name.Equals(mo.Name, StringComparison.InvariantCultureIgnoreCase);
		}
		
		#endregion

        #region overrides

        public override string ToString() {
            return this.Name;
        }
        
        public override int GetHashCode() {
            return (unchecked(811263067 * -1472782376) + EqualityComparer<System.Guid>.Default.GetHashCode(Guid)) * -1472782376 + EqualityComparer<string>.Default.GetHashCode(Name);
        }
		
		/// <summary>
		/// Two entries are equal when their GUIDs match, or when the GUIDs differ but the names
		/// match exactly (case-sensitive); a null or foreign object is never equal.
		/// </summary>
		public override bool Equals(object obj) {
            NameGuidObject ngo = obj as NameGuidObject;
            if (ngo == null)
                return false;
            if (this.Guid == ngo.Guid)
                return true;
            if (this.Name == ngo.Name)
                return true;
            return false;
        }

        /// <summary>
        /// Two nulls are equal, one null is not, otherwise the result comes from Equals.
        /// </summary>
        internal static bool AreEqual(NameGuidObject ngo1, NameGuidObject ngo2) {
            if (ngo1 == null && ngo2 == null)
                return true;
            if (ngo1 != null && ngo2 == null)
                return false;
            if (ngo1 == null)
                return false;
		    return ngo1.Equals(ngo2);
		}

        #endregion
        
        #region static members

        /// <summary>
        /// One shared instance; the presenter puts it first in every list it builds, and finds it
        /// again by reference.
        /// </summary>
        internal static NameGuidObject Empty { get; } = new NameGuidObject(String.Empty, System.Guid.Empty);

        #endregion
    }
}
